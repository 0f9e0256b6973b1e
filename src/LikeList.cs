/*
 * Popup listing the profiles that liked the player. Awake hides the backdrop and parks the content
 * above the screen. Start fades the backdrop in, drops the content to the centre, subscribes to
 * LikeListReceived and requests page 0. HandleList stores the profiles, attaches the table and
 * shows the empty panel when none arrived, and each row can send a friend request through
 * AddFriend.
 */
using UnityEngine;
using EvleTra;
using UnityEngine.UI;
using UnityEngine.Events;
using Prinovio;

public class LikeList : TELSAREXBaseMonoBehaviour , ITableViewDataSource
{
    
    public LikeListCell CellInstance;
    public LikeListCell CellVipInstance;

    public TableView TVMain;

    public Profile[] Data;

    public CanvasGroup Bg;
    public GameObject Content;
    public GameObject Indicator;
    
    public GameObject NoLikePanel;

    public bool IsVip;

    void Awake()
    {
        base.Awake();
        Bg.alpha = 0;
        // x is half the screen width; y is the screen height plus the content height, which places
        // the content fully above the top edge.
        Content.transform.position = new Vector3(Screen.width>>1, Screen.height + Content.GetHeight(),0f);
    }
    // Use this for initialization
    void Start()
    {
        base.Start();
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup);
        LeanTween.alphaCanvas(Bg, 0.15f, 0.2f).setOnComplete(() => {
            LeanTween.moveY(Content, Screen.height>>1, 0.4f).setEaseOutBack();
        });

        GameAnalyticsManager.Instance.TrackDesignEvent("PageView:" + GetType().Name);

        subscribeToNotificationWithSelector(OKConstants.NotificationType.LikeListReceived, HandleList);

        WSAPI.Instance.GetLikeList(0);
    }

    void HandleList(Notification n)
    {
        ProfileList pl = (ProfileList)n.Data;
        Data = pl.Data;

        // The data source is set only here, so the table stays blank until the list has arrived.
        TVMain.dataSource = this;
        TVMain.ReloadData();

        Destroy(Indicator);

        NoLikePanel.SetActive(Data.Length == 0);
    }

    public void Close()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);
        // Slides the content back above the screen, then fades the backdrop, and destroys the
        // popup when both are done.
        LeanTween.moveY(Content, Screen.height + Content.GetHeight(), 0.4f).setEaseInBack().setOnComplete(()=>{
            LeanTween.alphaCanvas(Bg, 0f, 0.2f).setOnComplete(() =>
                {
                    if (this == null || gameObject == null)
                        return;
                    
                    Destroy(gameObject);
                });
        });
    }

    #region TableView Methods

    public int GetNumberOfRowsForTableView (TableView tableView)
    {
        return Data == null ? 0 : Data.Length;
    }
    
    public float GetHeightForRowInTableView (TableView tableView, int row)
    {
        return Data == null ? 0 : 150f;
    }
    
    public TableViewCell GetCellForRowInTableView (TableView tableView, int row)
    {
        // IsVip picks which template and reuse pool the rows come from. The delegate is set on
        // every call because pooled cells may come from earlier rows.
        if (!IsVip)
        {
            LikeListCell cell = TVMain.GetReusableCell(CellInstance.reuseIdentifier) as LikeListCell;
            if (cell == null)
            {
                cell = Instantiate<LikeListCell>(CellInstance);
            }
            cell.AddFriendDelegate = AddFriend;
            cell.SetData(Data[row]);
            
            return cell;
        }
        else
        {
            LikeListCell cell = TVMain.GetReusableCell(CellVipInstance.reuseIdentifier) as LikeListCell;
            if (cell == null)
            {
                cell = Instantiate<LikeListCell>(CellVipInstance);
            }
            cell.AddFriendDelegate = AddFriend;
            cell.SetData(Data[row]);
            
            return cell;

        }
    }

    void AddFriend(string friendId)
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        WSAPI.Instance.AddFriend(friendId, true);
        
        // Marks only the first profile with that id, then redraws the table so its row reflects
        // the sent request.
        for (int i = 0; i < Data.Length; i++)
        {
            if (Data[i].Id == friendId)
            {
                Data[i].HasFriendRequestSent = true;
                TVMain.ReloadData();
                break;
            }
        }
    }
				
	
	#endregion
	
	
}

/*
 * Shows a slide-in leaderboard screen with three tabs: tab 0 is the league table, tab 1 friends
 * and tab 2 the top 100, all drawn through one TableView and three podium slots. Start admits only
 * one live instance, slides it in and subscribes to the top-100 and friends notifications. SetData
 * must then supply the league data, and it also routes tab changes to HandleTabChanged. The league
 * list arrives through SetData, while the other two lists are requested on the first selection of
 * their tab, cached, and drawn when their notification arrives if that tab is still selected.
 * Update counts down to the league end each frame, and GoBack slides the screen out and destroys
 * it.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Assets.Scripts.BaseObjects;
using UnityEngine.UI;
using EvleTra;
using Prinovio;
using UnityEngine.Events;
using Facebook.Unity;

/// <summary>
/// [Summury]
/// This class will be created as a prefab to display the league, friends and top 100 leaderboards
/// [Summury]
/// </summary>                                                        
/// 

public class LeaderBoard : EvleTra.TELSAREXBaseMonoBehaviour, ITableViewDataSource
{
    public TableView TableView;
    public LeaderBoardCell CellInstance;
    public Text RemainingTimeText;
    public GameObject[] Top3;
    public Text LeagueText;
    public LeaderBoardTabPanel Tabs;
    public GameObject Indicator;
    public GameObject LeaguePanel, Top100Panel, FriendsPanel;
    public Text HeaderText;
    public UnityAction GuestRegisterWithFacebook;

    /// <summary>
    /// Unix-seconds moment the league ends, shifted in SetData by SettingsManager's timestampDelta
    /// so Update can compare it with the local clock.
    /// </summary>
    long EndsAt;
    LeaderboardData TVData;
    /// <summary>
    /// Cached top-100 and friends results; null means not fetched yet, which HandleTabChanged uses
    /// to decide whether to send a request.
    /// </summary>
    Top100Data Top100;
    FriendsLeaderboard FriendsData;
    private int sceneId;
    /// <summary>
    /// Shared across instances and holds the live leaderboard's GameObject; GoBack clears it so a
    /// new leaderboard can open.
    /// </summary>
    private static GameObject instance;

	/// <summary>
	/// Unix epoch, subtracted from the current time in Update to get whole seconds since 1970.
	/// </summary>
	private System.DateTime EPOCH_DATE = new System.DateTime(1970, 1, 1); 

    #region Unity methods

    public UnityEngine.UI.Image EndGirl , FriendsGirl , Top10Girl;

    /// <summary>
    /// [Summury]
    /// Start method of monobehaviour, it will subscribe to notifications. First it will give the ease in effect to game object. It also sets the girl sprites of the panels.
    /// Notification Subscription :- Top100Received; FriendsLeaderboardReceived
    /// [Summury]
    /// </summary>   
    /// 
    void Start()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeIn);
        
        // Only one leaderboard may exist at a time. A second instance destroys itself before
        // joining the on-screen list, base.Start and subscribing, so it never receives
        // notifications.
        if (instance == null)
            instance = gameObject;
        else
        {
            Destroy(gameObject);
            return;
        }

        sceneId = SceneManager.Instance.AddToOnScreenList();

        base.Start();

        GameAnalyticsManager.Instance.TrackDesignEvent("PageView:" + GetType().Name);

        // Starts one screen width to the right and slides to x = 0 over 0.4 seconds.
        gameObject.transform.position = new Vector2(Screen.width, 0);
        LeanTween.moveX(gameObject, 0, 0.4f).setEase(LeanTweenType.easeOutQuad);

        // Marks the underlying scene inactive while this screen is up; GoBack sets it back to
        // true.
        SceneManager.Instance.IsSceneActive = false;

        subscribeToNotificationWithSelector(OKConstants.NotificationType.Top100Received, OnTop100Received);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendsLeaderboardReceived, OnFriendsLeaderboardReceived);
        

        EndGirl.sprite = AssetBundleManager.Instance.GetSprite("leaderboard_girl");
        FriendsGirl.sprite = AssetBundleManager.Instance.GetSprite("friends_girl");
        Top10Girl.sprite = AssetBundleManager.Instance.GetSprite("top10_girl");
        
        EndGirl.gameObject.SetActive(true);
        FriendsGirl.gameObject.SetActive(true);
        Top10Girl.gameObject.SetActive(true);
    }

    /// <summary>
    /// Searches the league list in order for the entry whose profile Id matches the player's own,
    /// and returns null when the player is not in it.
    /// </summary>
    LeaderboardItem GetMyInfo()
    {
        for (int i = 0; i < TVData.LeagueData.Length; i++)
        {
            if (TVData.LeagueData[i].Profile.Id == ProfileViewModel.Instance.MyProfile.Id)
                return TVData.LeagueData[i];
        }

        return null;
    }

    /// <summary>
    /// Hides all three podium slots, then fills and shows the first min(3, length) entries. With
    /// two entries, slots 0 and 1 show and slot 2 stays hidden. On the friends tab an empty list is
    /// replaced by the player's own league entry, so the podium shows that entry instead.
    /// </summary>
    void SetTop3(LeaderboardItem[] listData)
    {
        for (int i = 0; i < 3; i++)
        {
            Top3[i].SetActive(false);
        }

        int max = listData.Length >= 3 ? 3 : listData.Length;

        if(max == 0 && Tabs.SelectedTab == 1) // friends tab
        {
            listData = new LeaderboardItem[1];
            listData[0] = GetMyInfo();
            max = 1;
        }

        for (int i = 0; i < max; i++)
        {
            Top3[i].GetComponent<LeaderBoardCell>().SetData(listData[i]);
            Top3[i].SetActive(true);
        }
    }

    /// <summary>
    /// Caches the result even when another tab is showing, so a later switch to tab 2 draws it
    /// without a new request.
    /// </summary>
    void OnTop100Received(Notification n)
    {
        Top100 = (Top100Data)n.Data;
        if (Tabs.SelectedTab == 2)
        {
            Indicator.SetActive(false);
            TableView.gameObject.SetActive(true);
            TableView.ReloadData();
            SetTop3(Top100.LeagueData);
        }
    }

    void OnFriendsLeaderboardReceived(Notification n)
    {
        FriendsData = (FriendsLeaderboard)n.Data;        

        if (Tabs.SelectedTab == 1)
        {
            Indicator.SetActive(false);
            TableView.gameObject.SetActive(true);
            TableView.ReloadData();
            SetTop3(FriendsData.LeagueData);
        }
    }

    /// <summary>
    /// Hides every tab panel first so only the chosen one stays visible. League data is present
    /// once SetData has run, so tab 0 draws at once. The other tabs draw a cached list if there is
    /// one; otherwise they show the loading indicator and request the list, leaving the drawing to
    /// the notification handler.
    /// </summary>
    void HandleTabChanged(int selectedTab)
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        LeaguePanel.SetActive(false);
        FriendsPanel.SetActive(false);
        Top100Panel.SetActive(false);

        if (selectedTab == 0)
        {
            HeaderText.text = "İLK 3'E GİR ÖDÜL KAZAN!";
            LeaguePanel.SetActive(true);
            Indicator.SetActive(false);
            TableView.gameObject.SetActive(true);
            TableView.ReloadData();
            SetTop3(TVData.LeagueData);
        }
        else if (selectedTab == 2)
        {
            HeaderText.text = "EN İYİLER ARASINDA YERİNİ AL!";
            Top100Panel.SetActive(true);
            if (Top100 != null)
            {
                Indicator.SetActive(false);
                TableView.gameObject.SetActive(true);
                TableView.ReloadData();
                SetTop3(Top100.LeagueData);
            }
            else
            {
                WSAPI.Instance.GetTop100();
                Indicator.SetActive(true);
            }
        }
        else if (selectedTab == 1)
        {
            HeaderText.text = "ARKADAŞLARINLA YARIŞ, POPÜLER OL!";
            FriendsPanel.SetActive(true);
            if (FriendsData != null)
            {
                Indicator.SetActive(false);
                TableView.gameObject.SetActive(true);
                TableView.ReloadData();
                SetTop3(FriendsData.LeagueData);
            }
            else
            {
                Indicator.SetActive(true);

                // Facebook players send their friend ids, gathered through HandleFBInit and
                // HandleFriendList; other players send an empty id array.
                if (UserManager.Instance.Credentials.LoginType == OKConstants.LoginType.Facebook)
                {
                    if (FB.IsInitialized)
                        HandleFBInit();
                    else
                        FB.Init(HandleFBInit);
                }
                else
                    WSAPI.Instance.GetFriendsLeaderboard(new JArray());
            }
        }
    }



    void HandleFBInit()
    {
        // Requests up to 500 friend ids from the Graph API; the reply goes to HandleFriendList.
        FB.API("me/friends?fields=id&limit=500", HttpMethod.GET, HandleFriendList);
    }

    void HandleFriendList(IResult result)
    {
        // The callback can arrive after this screen is destroyed, when Unity's overloaded null
        // check makes this compare equal to null.
        if (this == null || gameObject == null)
            return;

        if (result.Error == null)
        {
            // Collects the id field of each entry in the reply's data array into a new array. That
            // array is sent with the friends leaderboard request, whose answer comes back as
            // FriendsLeaderboardReceived.
            JObject res = JObject.Parse(result.RawResult.ToString());

            JArray data = res.Value<JArray>("data");

            JArray list = new JArray();

            for (int i = 0; i < data.Count; i++)
            {
                JObject item = JObject.Parse(data[i].ToString());
                list.Add(item["id"]);
            }

            WSAPI.Instance.GetFriendsLeaderboard(list);
        }
        else
        {
            Indicator.SetActive(false);
            InfoMessageManager.Instance.DisplayNegativeMessage("ARKADAŞ LİSTENE ULAŞAMADIK :(", OKConstants.InfoMessageType.FBFriendsError);

            // Clears the podium and reloads the table with a new FriendsLeaderboard in place.
            // FriendsData is then reset to null so that choosing the friends tab again repeats the
            // fetch.
            SetTop3(new LeaderboardItem[0]);
            FriendsData = new FriendsLeaderboard();
            TableView.ReloadData();
            FriendsData = null;

        }

    }

    /// <summary>
    /// Must be called before the tabs are used: it makes this the table's data source, stores the
    /// league list and end time, and routes tab changes to HandleTabChanged.
    /// </summary>
    public void SetData(LeaderboardData data)
    {
        TableView.dataSource = this;
        TVData = data;
        LeagueText.text = data.League + ".\nLİG";

        EndsAt = data.EndsAt + SettingsManager.Instance.timestampDelta;

        Tabs.OnTabChanged = HandleTabChanged;
    }

    #region TableView Methods

    /// <summary>
    /// Row count follows the selected tab and is 0 while that tab's list is still null, which keeps
    /// the table empty during loading.
    /// </summary>
    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        if (Tabs.SelectedTab == 0 && TVData != null)
            return TVData.LeagueData.Length;
        else if (Tabs.SelectedTab == 2 && Top100 != null)
            return Top100.LeagueData.Length;
        else if (Tabs.SelectedTab == 1 && FriendsData != null)
            return FriendsData.LeagueData.Length;
        else
            return 0;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        return 170;
    }

    /// <summary>
    /// Takes a pooled cell by reuse identifier or clones CellInstance, then fills it from the list
    /// of the selected tab.
    /// </summary>
    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        LeaderBoardCell cell = this.TableView.GetReusableCell(CellInstance.reuseIdentifier) as LeaderBoardCell;

        if (cell == null)
        {
            cell = Instantiate<LeaderBoardCell>(CellInstance);
        }

        if (Tabs.SelectedTab == 0)
            cell.SetData(TVData.LeagueData[row]);
        else if (Tabs.SelectedTab == 2)
            cell.SetData(Top100.LeagueData[row]);
        else if (Tabs.SelectedTab == 1)
            cell.SetData(FriendsData.LeagueData[row]);

        return cell;
    }

    public void TableViewCellVisibilityChanged(int row, bool isVisible)
    {
        if (isVisible)
        {
            LeaderBoardCell cell = (LeaderBoardCell)TableView.GetCellAtRow(row);
            cell.NotifyBecameVisible();
        }
    }

    #endregion

    /// <summary>
    /// [Summury]
    /// Monobehaviour Update method, it handles the back key and refreshes the remaining league time
    /// [Summury]
    /// </summary>
    void Update()
    {
        // Escape is also the Android back button. Once GoBack has cleared
        // instance, a further press during the slide-out is ignored.
        if (Input.GetKeyDown(KeyCode.Escape) && instance == gameObject)
            GoBack();

        // Seconds left until the league ends. For example, dt = 3725 gives 1 hour, and 3725 % 3600
        // = 125 gives 2 minutes and 5 seconds, shown as 01:02:05. At 0 or below, the rebuilding
        // message replaces the countdown.
        double dt = EndsAt - Math.Floor((System.DateTime.Now - EPOCH_DATE).TotalSeconds);
        if (dt > 0)
        {
            double hours = Math.Floor(dt / 3600);						// determine number of hours
            double minutes = Math.Floor((dt % (60d * 60d)) / 60);	// determine number of minutes
            double seconds = Math.Floor(dt % (60d * 60d) % 60);		// determine number of seconds
 
            RemainingTimeText.text = "Ligin bitmesine kalan süre\n<size=64>" + hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00")+"</size>";
        }
        else
        {
            RemainingTimeText.text = "Lig yeniden oluşturuluyor, lütfen bekleyin...";
        }

    }

    public void GoBack()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeOut);
        
        // Leaves the scene list and reactivates the scene before the slide-out, and clears
        // instance at once so a new leaderboard may open while this one animates away.
        SceneManager.Instance.RemoveFromSceneList();
        SceneManager.Instance.IsSceneActive = true;
        instance = null;

        LeanTween.moveX(gameObject, Screen.width, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
            {
                if (this == null || gameObject == null)
                    return;

                Destroy(gameObject);
            });
    }
    #endregion
}

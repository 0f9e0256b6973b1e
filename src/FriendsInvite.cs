/*
 * Runs a single popup that lets the player pick Facebook friends to invite, showing them three per
 * row in a TableView backed by FriendsInviteViewModel. Start slides the popup in, subscribes to
 * the invite-result and profile notifications, and wires the view model's callbacks, which reload
 * the table or refresh the footer counts. InviteSelectedFriends sends a Facebook app request for
 * the selected ids. The response pairs each returned recipient id with a selected id and sends
 * that list to the server through WSAPI, or holds it until a ProfileChanged notification when not
 * connected or logged in. A server result then removes the invited friends through the view model.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine.Events;
using Assets.Scripts.BaseObjects;
using Prinovio;

public class FriendsInvite : TELSAREXBaseMonoBehaviour, ITableViewDataSource
{
    // singleton instance of this class
    private static GameObject instance;

    [SerializeField]
    public TableView TVMain;

    public InputFieldExtension searchField;
    public FriendsInviteCell friendsInviteCellPrefab;

    public Image searchIcon;
    public Text selectedFriendCount;
    public Text totalGoldWillBeWonCount;
    public Image selectAllButtonIcon;

    public GameObject content;

    private FriendsInviteViewModel friendsInviteViewModel;

    private bool isInSearchMode;
    private bool isAllFriendsSelected;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// Set together with invitedFriends when the Facebook response arrives while offline or logged
    /// out; ProfileChanged sends the held list and then clears both.
    /// </summary>
    private bool isInviteSuccessful = false;
    private JArray invitedFriends;

#region MonoBehaviour Impl.

    void Awake () 
    {
        base.Awake();

        // there can be only one instance of this class
        if (instance == null)
        {
            instance = this.gameObject;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        // This canvas group drives the fade-in in Start and the fade-out in CloseFriendsInvite.
        canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    void Start () 
    {
        base.Start();

        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup);

        // The popup starts transparent and fades in over 0.2 s. After that delay, content slides
        // down from one and a half screen heights to its laid-out Y; on a 1080-pixel-high screen
        // it starts at y = 1620.
        canvasGroup.alpha = 0;
        LeanTween.alphaCanvas(canvasGroup, 1f, 0.2f);

        float originalY = content.transform.position.y;
        content.transform.position = new Vector2(content.transform.position.x, Screen.height * 1.5f);
        LeanTween.moveY(content, originalY, 0.4f).setEase (LeanTweenType.easeOutQuad).setDelay(0.2f);

        TVMain.dataSource = this;

        subscribeToNotificationWithSelector(OKConstants.NotificationType.InviteFriendsResultReceived, HandleInviteFriendsResult);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);

        // FriendsInviteViewModel init.
        friendsInviteViewModel = ScriptableObject.CreateInstance("FriendsInviteViewModel") as FriendsInviteViewModel;
        friendsInviteViewModel.ViewModelUpdated = ViewModelUpdated;
        friendsInviteViewModel.ViewModelDataError = ViewModelError;
        friendsInviteViewModel.SelectedIndexesCountChanged = SelectedIndexesCountChanged;
        friendsInviteViewModel.ViewModelUpdatedAfterInvite = ViewModelUpdatedAfterInvite;
    }

    private void ProfileChanged(Notification obj)
    {
        // Acts only when an invite was held back in InviteFacebookResponse; clearing both fields
        // afterwards keeps a later profile change from sending the same list again.
        if (isInviteSuccessful && invitedFriends != null)
        {
            WSAPI.Instance.InviteFriends(invitedFriends);
            isInviteSuccessful = false;
            invitedFriends = null;
        }
    }

    // Update is called once per frame
    void Update () 
    {
        // check whether escape key was pressed, unless the popup is already closing
        if (Input.GetKeyDown(KeyCode.Escape) && instance == gameObject)
        {
           CloseFriendsInvite();
        }
    }

    void OnDestroy()
    {
        // A duplicate destroyed in Awake never reached Start, so it has no view model.
        if (friendsInviteViewModel != null)
        {
            friendsInviteViewModel.OnDestroy();
        }
        Destroy(TVMain.gameObject);

        base.OnDestroy();
    }

    #endregion

    public void InviteSelectedFriends()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);

        // With nothing selected no request is made, although the button sound has already played.
        if (friendsInviteViewModel.GetSelectedIndexesCount() == 0)
            return;

        // The ids come from the full friend list by stored index, so friends selected before a
        // search are included even when the current filter hides them.
        List<string> selectedItems = friendsInviteViewModel.GetSelectedFriendsAsList();

        // The message, data and title are fixed strings; InviteFacebookResponse receives the
        // result.
        FB.AppRequest("OkeyKolik'e dördüncü lazım. Sen de oynasana!",
            selectedItems, null, null, null, "DATA", "OYUN DAVETİ", this.InviteFacebookResponse);
    }

    public void InviteFacebookResponse (IResult result) 
    {
        // A cancelled or failed request sends nothing to the server and leaves the selection as it
        // is.
        if (result.Cancelled || (result.Error != null))
            return;

        JObject apiResult = JObject.Parse(result.RawResult.ToString());

        JArray idArray = new JArray();

        // The 'to' field can be a JSON array or a single comma-separated string; for example,
        // "11,22" becomes ["11","22"]. Any other token type leaves idArray empty, so inviteInfo
        // has no entries.
        if (apiResult["to"].Type == JTokenType.Array)
            idArray = apiResult.Value<JArray>("to");
        else if (apiResult["to"].Type == JTokenType.String)
        {
            string[] ids = apiResult["to"].ToString().Split(',');

            foreach (string id in ids)
            {
                idArray.Add(id);
            }
        }

        // Entries are paired by position: the i-th returned id gets the i-th selected id, in
        // selection order. With returned ids [a,b] and selected [x,y], the result is
        // [{id:a,token:x},{id:b,token:y}].
        JArray tokenArray = friendsInviteViewModel.GetSelectedFriendsAsJArray();

        JArray inviteInfo = new JArray();

        for (int i = 0; i < idArray.Count(); i++)
        {
            JObject invite =new JObject();
            invite.Add("id", idArray[i]);
            invite.Add("token", tokenArray[i]);
            inviteInfo.Add(invite);
        }

        if (WSAPI.Instance.IsConnected && RegisterLoginManager.Instance.isLoggedIn)
        {
            WSAPI.Instance.InviteFriends(inviteInfo);
        }
        else
        {
            isInviteSuccessful = true;
            invitedFriends = inviteInfo;
        }
    }           

    public void SelectAll()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);

        // Select-all does nothing while a search filter is shown.
        if (isInSearchMode)
            return;

        // Turning select-all on is refused once 50 or more friends are selected, matching the view
        // model's cap. Turning it off is always allowed.
        if (!isAllFriendsSelected && friendsInviteViewModel.GetSelectedIndexesCount() >= 50)
            return;

        isAllFriendsSelected = !isAllFriendsSelected;

        if (isAllFriendsSelected)
        {
            selectAllButtonIcon.sprite = Resources.Load("new_checked", typeof(Sprite)) as Sprite;
        }
        else
        {
            selectAllButtonIcon.sprite = Resources.Load("unchecked", typeof(Sprite)) as Sprite;
        }

        // The view model selects up to 50 friends, or clears every selection, and then reloads the
        // table.
        friendsInviteViewModel.SelectAll(isAllFriendsSelected);
    }

    public void CloseFriendsInvite()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);

        // Cleared first so that Update stops reacting to Escape during the exit.
        instance = null;

        // The fade waits 0.3 s while content slides off. The object is destroyed when the slide
        // ends, unless it is already gone by then.
        LeanTween.alphaCanvas(canvasGroup, 0f, 0.2f).setDelay(0.3f);
        LeanTween.moveY(content, Screen.height * 1.5f, 0.3f).setEase (LeanTweenType.easeInBack).setOnComplete(
            ()=>
            {
                if (this == null || this.gameObject == null) return;
                UnityEngine.Object.Destroy(this.gameObject);
            }
        );
    }

    #region Search ops.

    public void DidTapToSearch()
    {
        
    }

    public void DidValueChanged()
    {
        // The search icon is shown only while the field is empty.
        if (searchField.text != string.Empty) 
        {
            searchIcon.gameObject.SetActive(false);
        }
        else
        {
            searchIcon.gameObject.SetActive(true);
        }

        var searchText = searchField.text;
        // Every text change refilters the list; empty text shows the full list and ends search
        // mode.
        friendsInviteViewModel.SearchForFriend(searchText);
    }

    public void DidEndEditing()
    {
        
    }
    #endregion

    #region Callback Methods

    public void HandleInviteFriendsResult (Notification notification)
    {
        // Removes the selected friends from the list and resets the selection before the thank-you
        // alert is shown.
        friendsInviteViewModel.InviteSuccessful ();
        AlertWindow.Instance().ShowAlertOk ("TEBRİKLER", "Arkadaş davetin için teşekkür ederiz. Ödül altınların kısa bir süre içinde hesabına işlenecektir.", null);
    }

    #endregion

    #region ITableViewDataSource implementation

    public int GetNumberOfRowsForTableView (TableView tableView) 
    {
        if (friendsInviteViewModel.isLoaded) {
            // Three friends per row, rounded up: 7 friends give 3 rows, and the last row holds one
            // friend.
            return (int)Mathf.Ceil (friendsInviteViewModel.PresentedData.Length / 3f);
        } else {
            return 0;
        }
    }
    #endregion

    public float GetHeightForRowInTableView (TableView tableView, int row) 
    {
        if (friendsInviteViewModel.isLoaded) {
            return 160f;
        } else {
            return 0;
        }
    }

    public TableViewCell GetCellForRowInTableView (TableView tableView, int row)
    {
        // A reused cell keeps the DidSelectFriend hookup it got when it was created, so only new
        // cells need it.
        var cell = TVMain.GetReusableCell(friendsInviteCellPrefab.reuseIdentifier) as FriendsInviteCell;

        if (cell == null)
        {
            cell = Instantiate(friendsInviteCellPrefab);
            cell.DidSelectFriend = DidSelectFriend;
        }

        // Slots past the end of the data stay null; for example, row 2 of 7 friends gets [friend
        // 6, null, null].
        FacebookInvitableFriend[] tempData = new FacebookInvitableFriend[3];

        for (int i = 0; i < 3; i++)
        {
            if (row * 3 + i < friendsInviteViewModel.PresentedData.Length)
            {
                tempData[i] = friendsInviteViewModel.PresentedData[row * 3 + i];
            }
            else
            {
                break;
            }
        }

        // The row is passed so the cell can turn a tapped column into the index row * 3 + column.
        cell.SetData(tempData, row);
        return cell;
    }

    /// <summary>
    /// clicked on item at index.
    /// </summary>
    /// <param name="index">Index</param>
    public void DidSelectFriend (bool isSelected, int index)
    {
        // The index refers to PresentedData, which is the filtered list during a search.
        friendsInviteViewModel.SelectFriendAtIndex (isSelected, index);
    }

    #region Visibility of Rows
    public void TableViewCellVisibilityChanged (int row, bool isVisible)
    {
        // also help from FriendsCenter
        if (isVisible)
        {
            // get the cell at row.
            var cell = (FriendsCenterCell) TVMain.GetCellAtRow(row);
            cell.NotifyBecameVisible();
        }
    }
    #endregion

    #region ViewModel Updated

    /// <summary>
    /// Change the Friends list !.
    /// Called from viewmodel changed Friends list
    /// </summary>
    public void ViewModelUpdated (bool isOnSearchMode)
    {
        // Remembered so that SelectAll can refuse to run while a filter is shown.
        isInSearchMode = isOnSearchMode;
        TVMain.ReloadData ();
    }

    /// <summary>
    /// ViewModel failed to update.
    /// </summary>
    /// <param name="str">String.</param>
    public void ViewModelError(string str)
    {
    }

    public void SelectedIndexesCountChanged(int selectedCount, int totalCount)
    {
        // change footer texts
        selectedFriendCount.text = selectedCount + " / " + totalCount + " KİŞİ";
        // The gold shown is the per-invite reward from ConfigManager multiplied by the selected
        // count.
        totalGoldWillBeWonCount.text = (ConfigManager.Instance.FBInviteReward * selectedCount).FormatTR(); 
    }

    #endregion

    public void ViewModelUpdatedAfterInvite()
    {
        isInSearchMode = false;
        // The view model has already dropped its filter, so the search text is cleared to match.
        searchField.text = string.Empty;
        TVMain.ReloadData ();
    }
}

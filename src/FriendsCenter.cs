/*
 * Runs the friends screen as a single instance. It slides in from the right edge, registers with
 * SceneManager and fills a TableView from a FriendsCenterViewModel, whose callbacks reload the
 * table in full-list or search mode. Edits in the search field are sent to the view model. A
 * go-to-table tap asks WSAPI for the friend's room and table, and the GoToTable notification then
 * closes the screen and opens the game scene with the received table. Closing slides the screen
 * off to the right, posts FriendCenterClosed and destroys it.
 */
using UnityEngine;
using Assets.Scripts.BaseObjects;
using Prinovio;
using EvleTra;
using UnityEngine.Events;
using UnityEngine.UI;
public class FriendsCenter : TELSAREXBaseMonoBehaviour, ITableViewDataSource {
    public FriendsCenterCell friendsCenterCellPrefab;
    public TableView TVMain;

    FriendsCenterViewModel friendsCenterViewModel;
    public InputFieldExtension searchField;
    bool isInSearchMode;
    FriendsInvite friendsInvite;
    public Image searchIcon;
    public Image Girls;
    int sceneId;

    int friendRoomId = 0;
    int friendTableId = 0;

    /// <summary>
    /// Static, so a second FriendsCenter destroys itself in Awake while one is open;
    /// CloseFriendsCenter clears it.
    /// </summary>
    static GameObject instance;

    void Awake()
    {
        base.Awake();

        if (instance == null)
        {
            instance = gameObject;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    // Use this for initialization
    void Start ()
	{
		base.Start ();
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeIn,0);

		sceneId = SceneManager.Instance.AddToOnScreenList ();
		// The x position the panel was placed at is the slide-in destination.
		float destPos = gameObject.transform.position.x;
		//Let it move from right to center of screen
		gameObject.transform.position = new Vector2 (Screen.width, gameObject.transform.position.y);
		LeanTween.moveX (gameObject, destPos, 0.4f).setEase (LeanTweenType.easeOutQuad);

		// Stays false until CloseFriendsCenter sets it back.
		SceneManager.Instance.IsSceneActive = false;
		TVMain.dataSource = this;

		subscribeToNotificationWithSelector (OKConstants.NotificationType.GoToTable, GoToTableReceived);
		subscribeToNotificationWithSelector (OKConstants.NotificationType.GoToTableError, GoToTableErrorReceived);

        // Created here and released in OnDestroy; its callbacks switch the display mode and reload
        // the table.
        friendsCenterViewModel = ScriptableObject.CreateInstance<FriendsCenterViewModel>();
        friendsCenterViewModel.ViewModelUpdated = ViewModelUpdated;
		friendsCenterViewModel.ViewModelSearchDidComplete = ViewModelSearchDidComplete;
		friendsCenterViewModel.ViewModelDataError = ViewModelError;

        Girls.sprite = AssetBundleManager.Instance.GetSprite("girl_friends");
        Girls.gameObject.SetActive(true);
    }

	void Update(){
		// Once closing has cleared instance, a further Escape during the slide-out is ignored.
		if (Input.GetKeyDown (KeyCode.Escape) && instance == gameObject) {
			CloseFriendsCenter ();
		}
	}

    void OnDestroy()
    {
        if (friendsCenterViewModel != null)
        {
            friendsCenterViewModel.OnDestroy();
        }
        Destroy(TVMain.gameObject);
        base.OnDestroy();
    }

	public int GetNumberOfRowsForTableView (TableView tableView)
	{
		// Zero rows until the view model is loaded; in search mode a null filtered list also gives
		// zero.
		if (friendsCenterViewModel.isLoaded) {
			if (isInSearchMode) {
				if (friendsCenterViewModel.FilteredFriendList != null) {
					return friendsCenterViewModel.FilteredFriendList.Length;
				} else {
					return 0;
				}
			} else {
				return friendsCenterViewModel.FriendsList.Friends.Length;
			}
		} else {
			return 0;
		}
	}

	public float GetHeightForRowInTableView (TableView tableView, int row)
	{
		if (friendsCenterViewModel.isLoaded) {
			return 175;
		} else {
			return 0;
		}
	}

	public TableViewCell GetCellForRowInTableView (TableView tableView, int row)
	{
		// Reused cells already hold their tap callbacks, so only new instances are wired.
		FriendsCenterCell cell = TVMain.GetReusableCell (friendsCenterCellPrefab.reuseIdentifier) as FriendsCenterCell;
		if (cell == null) {
			cell = Instantiate<FriendsCenterCell> (friendsCenterCellPrefab);
			cell.DidTapToChat = DidTapToChat;
			cell.DidTapToGoToTable = DidTapToGoToTable;
		}
		// Reads the same list that GetNumberOfRowsForTableView counted for the current mode.
		if (isInSearchMode) {
			cell.SetData (friendsCenterViewModel.FilteredFriendList [row]);
		} else {
			cell.SetData (friendsCenterViewModel.FriendsList.Friends [row]);
		}

		return cell;
	}

	public void DidTapToChat (string friendId)
	{
	}

	public void DidTapToGoToTable (string friendId)
	{
        AudioManager.Instance.PlaySound (OKConstants.AudioType.UIButton,0);
		Profile profile = friendsCenterViewModel.GetFriendWithId (friendId);

		if (profile == null) {
			return;
		}
        
        // Joins only when the room and table ids are both positive; the scene change waits for the
        // GoToTable notification.
        if (profile != null && profile.GameState != null && profile.GameState.RoomId > 0 && profile.GameState.TableId > 0)
        {
            friendRoomId = profile.GameState.RoomId;
            friendTableId = profile.GameState.TableId;
            WSAPI.Instance.GoToTable(friendRoomId, friendTableId);
        }
	}
    
	public void TableViewCellVisibilityChanged (int row, bool isVisible)
	{
		//Iterate on cell objects to see when they will be first visible
		if (isVisible) {
			FriendsCenterCell friendsCell = (FriendsCenterCell)TVMain.GetCellAtRow (row);
			friendsCell.NotifyBecameVisible ();
		}
	}

	public void ViewModelUpdated ()
	{
		isInSearchMode = false;
		TVMain.ReloadData ();
	}

	public void ViewModelSearchDidComplete ()
	{
		isInSearchMode = true;
		TVMain.ReloadData ();
	}

	public void ViewModelError (string str)
	{
	}
	//receiving the notification that we are about to be thrown to game
	public void GoToTableReceived (Notification notification)
	{
		Table table = (Table)notification.Data;
		// Closing first restores IsSceneActive and removes this screen from SceneManager's list,
		// then the game scene opens with the table as its parameter.
		CloseFriendsCenter ();
		SceneManager.Instance.SetParam (typeof(GameSceneController), "table", table);
		SceneManager.Instance.GotoGameScene ();
	}

	//called when there is error going into to new table
	public void GoToTableErrorReceived (Notification notification)
	{
	}
    
    public void DidTapToSearch()
    {
        
    }

    public void DidValueChanged()
    {
        // Every edit starts a search, including clearing the field; the icon shows only while the
        // field is empty.
        if (searchField.text != string.Empty)
        {
            searchIcon.gameObject.SetActive(false);
        }else
        {
            searchIcon.gameObject.SetActive(true);
        }
        
        string searchText = searchField.text;
		friendsCenterViewModel.SearchForFriend (searchText);
	}

	public void DidEndEditing ()
	{
		
	}
    
	public void InviteFacebookFriends ()
	{
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton, 0);
        // A profile whose FBId is the string "undefined" gets a registration prompt whose action
        // closes this screen with the redirect flag. Otherwise the invite panel is loaded from
        // Resources under the first Canvas found.
        if (ProfileViewModel.Instance.MyProfile.FBId == "undefined")
        {
            AlertWindow.Instance().ShowRegisterWithFacebook("ARKADAŞLARIM", "Facebook ile bağlanarak arkadaşlarınla oyunlar oynayabillir hem de çip kazanabilirsin.", "FACEBOOK İLE BAĞLAN", RedirectToSettings);
        }
        else
        {
            Canvas canvas = GameObject.FindObjectOfType(typeof(Canvas)) as Canvas;
            friendsInvite = Instantiate<FriendsInvite>(Resources.Load<FriendsInvite>("FriendsInvite"));
            friendsInvite.transform.SetParent(canvas.transform, false);
        }
	}

	public void RedirectToSettings ()
	{
        CloseFriendsCenter(true);
	}

	public void CloseFriendsCenter (bool isRedirectToFB = false)
	{
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeOut, 0);
        SceneManager.Instance.RemoveFromSceneList ();
		// Cleared before the slide-out so that a new FriendsCenter passes the Awake check while
		// this one is still moving.
		instance = null;
        SceneManager.Instance.IsSceneActive = true;
        LeanTween.moveX (gameObject, Screen.width, 0.3f).setEase (LeanTweenType.easeInBack).setOnComplete (() => {
            // Posted with isRedirectToFB as data before the destroy; the null checks return if the
            // object is already gone.
            NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendCenterClosed, isRedirectToFB);
			if (this == null || gameObject == null) {
				return;
			}
			Destroy (gameObject);
		});
	}

}

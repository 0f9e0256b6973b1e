/*
 * Lets the player choose friends to invite to their table. getData subscribes to the invite-list
 * and invite-ok notifications and then asks the server for the list. For a Facebook login it first
 * gathers the friends' Facebook ids through the Graph API. TableInviteListReceived rebuilds the
 * rows and the invitable map from each list that arrives. InviteFriend and InviteAll take friends
 * out of that map, disable their buttons and send the invite, so each listed friend is invited at
 * most once per list.
 */
using System.Collections.Generic;
using EvleTra;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friends picker for inviting friends to the table. The server lists the friends who can be
/// invited (for a Facebook login it is also given the Facebook friends' ids); each row invites
/// one friend and the invite-all button the rest. A row is a PlayerProfile whose object carries
/// its Button.
/// </summary>
public class FacebookFriends : TELSAREXBaseMonoBehaviour
{
    public enum calledFrom
    {
        GameScene
    }

    public Transform FriendList;
    public PlayerProfile FriendItem;
    public GameObject NoFriendsPanel;
    public Button InviteAllButton;
    public Button CloseButton;

    private readonly List<GameObject> rows = new List<GameObject>();
    /// <summary>
    /// Maps a friend's user id to their row's Button. An id stays here only while that friend can
    /// still be invited, and the map is rebuilt with each list received.
    /// </summary>
    private readonly Dictionary<string, Button> invitable = new Dictionary<string, Button>();

    protected override void Start()
    {
        base.Start();
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup);
        InviteAllButton.onClick.AddListener(InviteAll);
        CloseButton.onClick.AddListener(Close);
    }

    /// <summary>
    /// The caller value is not read here. This method starts the whole load, so the popup shows no
    /// rows until it is called.
    /// </summary>
    public void getData(calledFrom caller)
    {
        subscribeToNotificationWithSelector(OKConstants.NotificationType.TableInviteListReceived, TableInviteListReceived);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.InviteTableOk, InviteTableOk);

        // Facebook logins send their friends' Facebook ids; other logins send an empty array.
        if (UserManager.Instance.Credentials.LoginType == OKConstants.LoginType.Facebook)
        {
            // Both branches end in FBInitilized, which requests the friends once the SDK is ready.
            if (!FB.IsInitialized)
            {
                FB.Init(FBInitilized);
            }
            else
            {
                FBInitilized();
            }
        }
        else
        {
            WSAPI.Instance.GetTableInviteList(new JArray());
        }
    }

    public void InviteFriend(string userId)
    {
        Button rowButton;
        // An id that was already invited or is not in the current list is ignored, so a second tap
        // on the same row sends nothing.
        if (!invitable.TryGetValue(userId, out rowButton))
        {
            return;
        }

        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        rowButton.interactable = false;
        invitable.Remove(userId);
        InviteAllButton.gameObject.SetActive(invitable.Count > 0);
        WSAPI.Instance.InviteTable(userId);
    }

    public void InviteAll()
    {
        if (invitable.Count == 0)
        {
            return;
        }

        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        JArray userIds = new JArray();
        // The map is cleared only after the loop, because removing entries while enumerating it
        // would throw.
        foreach (KeyValuePair<string, Button> friend in invitable)
        {
            friend.Value.interactable = false;
            userIds.Add(friend.Key);
        }
        invitable.Clear();
        InviteAllButton.gameObject.SetActive(false);
        WSAPI.Instance.InviteTable(userIds);
    }

    public void Close()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);
        Destroy(gameObject);
    }

    void FBInitilized()
    {
        // Requests the ids of up to 500 friends; only the first page of the response is read.
        FB.API("me/friends?fields=id&limit=500", HttpMethod.GET, HandleFriends);
    }

    void HandleFriends(IResult result)
    {
        JArray friendFBIds = new JArray();
        // On a Graph error the server is still asked, with an empty array, so a list still
        // arrives.
        if (result.Error == null)
        {
            JArray data = JObject.Parse(result.RawResult.ToString()).Value<JArray>("data");
            for (int i = 0; i < data.Count; i++)
            {
                friendFBIds.Add(data[i]["id"]);
            }
        }
        WSAPI.Instance.GetTableInviteList(friendFBIds);
    }

    void TableInviteListReceived(Notification notification)
    {
        TableInviteList list = (TableInviteList)notification.Data;

        // The old rows are destroyed first, so a repeated list does not stack duplicate rows.
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        invitable.Clear();

        foreach (Profile friend in list.Data)
        {
            PlayerProfile row = Instantiate(FriendItem, FriendList, false);
            row.SetData(friend);
            rows.Add(row.gameObject);
            string userId = friend.Id;
            Button rowButton = row.GetComponent<Button>();
            rowButton.onClick.AddListener(() => InviteFriend(userId));
            // The indexer overwrites, so if an id appears twice only the later row's button is
            // disabled by InviteAll.
            invitable[userId] = rowButton;
        }

        NoFriendsPanel.SetActive(list.Data.Length == 0);
        InviteAllButton.gameObject.SetActive(invitable.Count > 0);
    }

    void InviteTableOk(Notification notification)
    {
        InfoMessageManager.Instance.DisplayPositiveMessage("Davetin gönderildi.", OKConstants.InfoMessageType.AvatarUploadSuccess);
    }
}

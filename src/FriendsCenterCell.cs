/*
 * Fills one friends-list row from a profile and turns its buttons into calls. Accept and decline
 * send the stored profile id to WSAPI, and the go-to-table button passes that id to the
 * DidTapToGoToTable callback that FriendsCenter assigns.
 */
using UnityEngine;
using EvleTra;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;
using Prinovio;
using UnityEngine.Events;

public class FriendsCenterCell : TableViewCell {
    Profile profile;
    public TELSAREXAvatarLoader avatarLoader;

    public Text nameText;
    public Text levelText;
    public Text goldText;
    public Text inGameText;
    public Image onlineIcon;
    public GameObject facebookIcon;
    public Button chatButton;
    public Button gotoTableButton;
    public GameObject ActionButtonPanel;
    public UnityAction<string> DidTapToGoToTable;
    public UnityAction<string> DidTapToChat;
    public Image VIPProfileBadge;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(Profile profile)
    {
        this.profile = profile;
        nameText.text = profile.Name.ToUpperTR();
        levelText.text = profile.Level.FormatTR();
        goldText.text = profile.Coin.FormatTR();
        avatarLoader.SetAvatar(profile, false, false);
        facebookIcon.SetActive(profile.IsFacebookFriend);

        if (profile.isOnline)
        {
            // Online state swaps in a sprite loaded from Resources instead of hiding the icon.
            onlineIcon.sprite = Resources.Load<Sprite>("online_icon");
        }
        else
        {
            onlineIcon.sprite = Resources.Load<Sprite>("offline_icon");
        }
        // The accept and decline panel appears only for friend requests, and for those the in-game
        // text and go-to-table button stay hidden.
        ActionButtonPanel.SetActive(profile.IsFriendRequest);
        if (!profile.IsFriendRequest)
        {
            // For friends, the in-game text and go-to-table button show when GameState exists with
            // a non-zero TableId; FriendsCenter then joins only if both ids are positive.
            if (profile.GameState != null && profile.GameState.TableId != 0)
            {
                inGameText.gameObject.SetActive(true);
                gotoTableButton.gameObject.SetActive(true);
            }else
            {
                inGameText.gameObject.SetActive(false);
                gotoTableButton.gameObject.SetActive(false);
            }
            chatButton.gameObject.SetActive(false);
        }else
        {
            chatButton.gameObject.SetActive(false);
            inGameText.gameObject.SetActive(false);
            gotoTableButton.gameObject.SetActive(false);
        }

        if (profile.isVip)
        {
            VIPProfileBadge.gameObject.SetActive(true);
        }
        else
        {
            VIPProfileBadge.gameObject.SetActive(false);
        }
    }

    public void AcceptFriendRequest()
    {
        // Uses the profile stored by the latest SetData, as DeclineFriendRequest and GoToTable
        // also do.
        WSAPI.Instance.AcceptFriendRequest(profile.Id);
    }

    public void DeclineFriendRequest()
    {
        WSAPI.Instance.RejectFriendRequest(profile.Id);
    }

    public void NotifyBecameVisible()
    {
        
    }
    
    public void GoToTable()
    {
        DidTapToGoToTable(profile.Id);
    }
    
    public void ShowPrivateChat()
    {
    }
}

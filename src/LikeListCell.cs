/*
 * Shows one profile in a like list with its avatar and upper-cased name. The request-sent notice
 * appears when a request was already sent, and the add-friend button appears only when no request
 * was sent and the player is not already a friend. Tapping the button passes the profile id to
 * AddFriendDelegate.
 */
using UnityEngine;
using Prinovio;
using UnityEngine.UI;
using EvleTra;
using Assets.Scripts.Helpers;

public class LikeListCell : TableViewCell
{
    public TELSAREXAvatarLoader Avatar;
    public Text UsernameText;
    public Button AddFriendButton;
    public GameObject RequestSentText;

    public UnityEngine.Events.UnityAction<string> AddFriendDelegate;

    private Profile Profile;

    public void SetData(Profile profile)
    {
        Profile = profile;
        Avatar.SetAvatar(profile);
        UsernameText.text = profile.Name.Truncate(12).ToUpperTR();
        RequestSentText.SetActive(profile.HasFriendRequestSent);
        AddFriendButton.gameObject.SetActive(!profile.HasFriendRequestSent && FriendManager.Instance.IsFriend(profile.Id) == false);
    }

    public void AddFriend()
    {
        if (AddFriendDelegate != null && Profile != null)
            AddFriendDelegate(Profile.Id);
    }

}

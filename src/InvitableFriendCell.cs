/*
 * Shows one selectable friend in an invite list and reports taps to its owner. SetData fills the
 * name and avatar, or hides the cell for null data. DidTap flips the friend's isSelected flag,
 * redraws the check sprite and calls DidTapCell with the new state and the column given in
 * SetData.
 */
using System;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using OKConstants;
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = System.Object;

public class InvitableFriendCell : TELSAREXBaseMonoBehaviour
{
    public Image IMGSelected;
    public TELSAREXAvatarLoader avatarLoader;
    public Text friendName;

    public UnityAction<bool, int> DidTapCell;

    private FacebookInvitableFriend friendData;
    private int column;

    // Start is called before the first frame update
    void Start()
    {
        base.Start();
    }

    public void SetData(FacebookInvitableFriend friendData, int column)
    {
        if (friendData == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        this.friendData = friendData;
        this.column = column;

        // The avatar loader takes a Profile, so a throwaway one carries just the friend's avatar
        // URL.
        var profile = new Profile();
        profile.AvatarURL = friendData.AvatarURL;
        friendName.text = friendData.Name.ToUpperTR();
        avatarLoader.SetAvatar(profile, preset: true);

        SetVisual();
        
    }

    private void SetVisual()
    {
        if (friendData.isSelected)
            IMGSelected.sprite = Resources.Load<Sprite>("new_checked");
        else
            IMGSelected.sprite = Resources.Load<Sprite>("unchecked");
    }

    public void DidTap()
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        // The flag is stored on the friend object itself, so it stays with the data when a cell is
        // filled with it again.
        friendData.isSelected = !friendData.isSelected;
        SetVisual();
        DidTapCell(friendData.isSelected, column);
    }
}

/*
 * Shows an invite spot for one seat. SetData activates it and stores the seat and a callback, and
 * a click plays the button sound and passes that seat number to the callback if one was set.
 */
using UnityEngine;
using EvleTra;
using OKConstants;
using Assets.Scripts.BaseObjects;

public class InvitePanel : MonoBehaviour {

	private int seat;

    private System.Action<int> clickAction;

    public void SetData(int seat, System.Action<int> clickAction)
    {
        gameObject.SetActive(true);
        this.seat = seat;
        this.clickAction = clickAction;
    }

    public void OnClick()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        if (clickAction != null)
            clickAction(seat);
    }


}

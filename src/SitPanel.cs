/*
 * Seat button: SetData shows the panel and stores a seat number, and a click passes that seat to
 * the stored callback, if there is one.
 */
using UnityEngine;
using System;
public class SitPanel : MonoBehaviour {
    private int seat;
    private Action<int> clickAction;
	public void SetData (int seat, Action<int> clickAction) {
        gameObject.SetActive(true);
        this.seat = seat;
        this.clickAction = clickAction;
	}

    public void OnClick() {
        if (clickAction != null) 
            clickAction(seat);
    }
}

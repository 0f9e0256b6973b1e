/*
 * Sliding jackpot badge that shows a value and, for the JUG type, a header built from the room
 * name. The first SetData slides it into view, and later calls with a changed value shake it
 * instead. Clicks toggle it in and out, and every Show schedules a Hide five seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
public class TableCruseJugPanel : MonoBehaviour {
	public OKConstants.JackPotType Type;
    public Text Header, Value;
	/// <summary>
	/// isClosed flips only when a slide tween completes, so Show and Hide check the state from
	/// before any running tween.
	/// </summary>
	bool isClosed, isInitialized;
	int value;
	// Use this for initialization
	void Start () {
		isClosed = true;
	}
	
	public void SetData(int v, string roomName = "") {
		Value.text = v.FormatTR();
        if (Type == OKConstants.JackPotType.JUG) {
            Header.text = roomName.ToUpperTR() + " ÇÖMLEĞİ";
        }
		if (!isInitialized) {
			Show();
			isInitialized = true;
		} else if (v != value) {
			Shake();
		}
		value = v;
	}

	public void OnClick() {
		Toggle();
	}

	void Toggle() {
		AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
		if (isClosed) {
			Show();
		} else {
			Hide();
		}
	}

	void Show() {
		if (Type == OKConstants.JackPotType.CRUSE) {
			if (isClosed)
				LeanTween.moveX(gameObject.GetComponent<RectTransform>(), 40f, .5f).setEase(LeanTweenType.easeInBack).setOnComplete(() => { isClosed = false;});
		} else {
			if (isClosed)
				LeanTween.moveX(gameObject.GetComponent<RectTransform>(), -40f, .5f).setEase(LeanTweenType.easeInBack).setOnComplete(() => { isClosed = false;});
		}

		LeanTween.delayedCall(5f, () => {
			// The delayed call can fire after the object is destroyed; Unity's null check skips
			// Hide in that case.
			if (this != null)
				Hide();
		});
	}

	void Hide() {
		if (Type == OKConstants.JackPotType.CRUSE) {
			if (!isClosed)
				LeanTween.moveX(gameObject.GetComponent<RectTransform>(), 400f, .5f).setEase(LeanTweenType.easeInBack).setOnComplete(() => { isClosed = true;});
		} else {
			if (!isClosed)
				LeanTween.moveX(gameObject.GetComponent<RectTransform>(), -400f, .5f).setEase(LeanTweenType.easeInBack).setOnComplete(() => { isClosed = true;});
		}
	}

	void Shake() {
		LeanTween.moveY(gameObject, transform.position.y + 5f, 0.05f).setLoopPingPong(7);
	}
}

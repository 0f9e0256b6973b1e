/*
 * Shows a coin amount on an overlay that is moved to the front every frame. Close works only after
 * LetItClose; it fades the overlay out, calls OnClosed and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
using System;

public class CruseBreakAnimation : TELSAREXBaseMonoBehaviour {
	public Text CoinText;
	bool canClose = false;
	public Action OnClosed;

	// Use this for initialization
	void Start ()
	{
		base.Start ();
	}

	// Update is called once per frame
	void Update ()
	{
        base.Update();
		transform.SetSiblingIndex (transform.parent.childCount - 1);
	}

	public void SetCoin (long coins)
	{
		CoinText.text = coins.FormatTR ();
	}

	public void LetItClose ()
	{
		canClose = true;
	}

	public void Close ()
	{
		if (!canClose) {
			return;
		}
        // Reset so that further Close calls during the fade return early.
        canClose = false;
		LeanTween.alphaCanvas (gameObject.AddComponent<CanvasGroup> (), 0.0f, 0.3f).setOnComplete (() => {
			OnClosed();
			if (this == null || gameObject == null) {
				return;
			}
			Destroy (gameObject);
		});
	}
}

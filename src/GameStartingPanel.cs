/*
 * Shows a countdown popup before a game starts and reports the player's choice through up to three
 * callbacks. showPanelWithCountDownTime attaches the panel to the first Canvas found, slides it in
 * and starts a once-per-second coroutine. continueGame, leaveTable and the countdown reaching zero
 * all end in cleanUp, which calls the close callback, drops every callback, fades the panel out
 * and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EvleTra;

public class GameStartingPanel : MonoBehaviour {

	public Text timerText;
	public Text descriptionText;

	private int countDownFrom;
	private int currentTime;

	private UnityAction delegateActionContinue;
	private UnityAction delegateActionLeaveTable;
	private UnityAction delegateClose;

	public GameObject Content;

	// Use this for initialization
	void Start () 
	{
		CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
		cg.alpha = 0;
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnEnable () 
	{
		// Moves the panel to the end of its siblings so it is drawn above them.
		this.transform.SetAsLastSibling();
	}

    public void showPanelWithCountDownTime (int totalTime, UnityAction continueGameAction, UnityAction leaveTableAction, UnityAction closeDelegate)
    {
		CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
		cg.alpha = 0;

		// Starts one and a half screen heights up and slides to the middle of the screen.
		Content.transform.position = new Vector2(0, Screen.height * 1.5f);
		gameObject.SetActive (true);

		LeanTween.alphaCanvas (cg, 1f, 0.3f);
		LeanTween.moveY (Content.gameObject, Screen.height / 2, 0.5f).setEase (LeanTweenType.easeOutBack);

		Canvas canvas = FindObjectOfType<Canvas> ();
		this.transform.SetParent(canvas.transform, false);

		countDownFrom = totalTime;
        currentTime = totalTime; 

		descriptionText.text = "Oyun " + countDownFrom + " sn içinde başlıyor.";

		this.delegateActionContinue = continueGameAction;
		this.delegateActionLeaveTable = leaveTableAction;
		this.delegateClose = closeDelegate;

		StartCoroutine (this.StartCountDown ());
	}

    private IEnumerator StartCountDown ()
    {
        // Each step shows the current value, waits one second, then decrements and starts a new
        // coroutine for the next step. Starting from 3, the text reads 3, 2, 1, 0, and cleanUp
        // runs one second after 0 is shown.
        timerText.text = string.Empty + currentTime;

		AudioManager.Instance.PlaySound(OKConstants.AudioType.TimerCountDown);

        yield return new WaitForSeconds (1);

        if (currentTime == 0) 
        {
			cleanUp ();
            yield return null;
        }
        else 
        {
            currentTime--;
            StartCoroutine (StartCountDown());
        }
    }

	public void continueGame ()
	{
		// The choice callback runs before the close callback that cleanUp calls.
		if (this.delegateActionContinue != null) 
		{
			this.delegateActionContinue ();
		}

		this.cleanUp ();
	}

	public void leaveTable ()
	{
		if (this.delegateActionLeaveTable != null) 
		{
			this.delegateActionLeaveTable ();
		}

		this.cleanUp ();
	}

	public void cleanUp ()
	{
		// The panel may already be destroyed by the time a button tap or the countdown arrives
		// here.
		if (this == null || this.gameObject == null) return;

		if (this.delegateClose != null) 
		{
			this.delegateClose ();
		}	
		// A second tap, or the countdown's end, during the slide-out calls nothing again.
		StopAllCoroutines ();
		this.delegateActionContinue = this.delegateActionLeaveTable = this.delegateClose = null;

		CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
		LeanTween.alphaCanvas (cg, 0f, 0.3f);
		LeanTween.moveY (Content.gameObject, Screen.height * 1.5f, 0.3f).setEase (LeanTweenType.easeInBack).setOnComplete(
				()=>
				{
					if (this == null || this.gameObject == null) return;

					this.gameObject.SetActive(false);
					Object.Destroy(this.gameObject);
				}
			);
	}
}

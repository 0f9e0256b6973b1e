/*
 * Shows a notice that slides in from the left near the top of the screen, with a background sprite
 * and sound picked by feedback type. DisplayMessage places it off-screen at minus its preferred
 * width and tweens it to x 0. A click inside it or a call to Close tweens it back out and destroys
 * it, and OnDestroy then calls NotifyDelegateOnClose.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using OKConstants;
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InfoMessage : MonoBehaviour
{
    public UnityAction NotifyDelegateOnClose;

    public UnityAction ClickAction;

    public Text MessageText;
	public Image BG;
	public LayoutElement LE;
    public ContentSizeFitter CSF;
    public Sprite ErrorBG;
    public Sprite SuccessBG;
    public Sprite InfoBG;

	/// <summary>
	/// Preferred width read in DisplayMessage; Close reuses it so the notice leaves to the same
	/// off-screen x it came from.
	/// </summary>
	private float width;

	// Update is called once per frame
	void Update ()
	{
	    // Any left click inside the notice's rect runs ClickAction first and then closes it;
	    // Close clears ClickAction, so it runs once.
	    if (Input.GetMouseButtonDown(0) && RectTransformUtility.RectangleContainsScreenPoint(gameObject.GetComponent<RectTransform>(), Input.mousePosition))
	    {
	        if (ClickAction != null)
	            ClickAction();
	        Close();
	    }
	}

	public void DisplayMessage(string message, FeedbackType feedbackType, UnityAction clickAction)
	{
	    MessageText.text = message.ToUpperTR();

	    width = LE.preferredWidth;
	    ClickAction = clickAction;
	    transform.position = new Vector3(-width, Screen.height - 10);

	    // The info background is the default; Negative and Positive replace it, and any other type
	    // keeps it and plays no sound.
	    BG.overrideSprite = InfoBG;

        switch (feedbackType)
	    {
	        case FeedbackType.Negative:
	            AudioManager.Instance.PlaySound(AudioType.NegativeMessage);
	            BG.overrideSprite = ErrorBG;
	            break;
	        case FeedbackType.Positive:
	            AudioManager.Instance.PlaySound(AudioType.PositiveMessage);
                BG.overrideSprite = SuccessBG;
                break;
	        case FeedbackType.Info:
                AudioManager.Instance.PlaySound(AudioType.InfoMessage);
	            break;
	    }

	    LeanTween.moveX(gameObject, 0, 0.6f).setEase(LeanTweenType.easeOutCubic);
	}

	/// <summary>
	/// Runs on any destruction, not only after Close, so listeners also hear about a notice removed
	/// along with its scene.
	/// </summary>
	void OnDestroy()
	{
        if (NotifyDelegateOnClose != null)
	        NotifyDelegateOnClose();
	}

	public void Close()
	{
	    // A notice on its way out no longer runs its action when tapped again.
	    ClickAction = null;
        LeanTween.moveX(gameObject, -width, 0.4f).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
	    {
	        if(this == null || gameObject == null) 
                return;

            Destroy(gameObject);
	    });
	    
	}

}

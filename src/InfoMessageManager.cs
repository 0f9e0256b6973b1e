/*
 * Queues on-screen info messages and shows them one at a time on the scene object named Canvas.
 * messageDataList is the queue, and its head is the message on screen; each view closes after a
 * LeanTween delay or earlier, and its close hook drops the head and shows the next. SetAsActive
 * attaches a canvas and SetAsDeactive detaches it; without one, messages still queue but none are
 * shown. WakeUp must run before any other call, as it creates the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.BaseObjects;
using OKConstants;

public class InfoMessageManager : Singleton<InfoMessageManager>{

    /// <summary>
    /// Index 0 is the message showing, or the one waiting for a canvas.
    /// </summary>
    private List<MessageData> messageDataList;
    private List<InfoMessage> messageViewList;
    private Transform parent;
	/// <summary>
	/// LeanTween id of the current view's close timer, kept so it can be cancelled.
	/// </summary>
	private int delayedCallId;
    private int closingDelay;
    /// <summary>
    /// True after WakeUp; the first welcome call clears it, so only one welcome is shown per
    /// WakeUp.
    /// </summary>
    private bool displayWelcomeMessage;
    public InfoMessageManager()
	{
    }
    public void WakeUp()
    {
        messageDataList = new List<MessageData>();
        messageViewList = new List<InfoMessage>();
        parent = null;
        displayWelcomeMessage = true;
	}

    /// <summary>
    /// The canvas is looked up by name on each activation. Any pending close timer is cancelled,
    /// then the queue head, if any, is shown on this canvas.
    /// </summary>
    public void SetAsActive(){
		parent = GameObject.Find("Canvas").transform;
        LeanTween.cancel(delayedCallId);
        if (messageDataList.Count > 0)
        {
            CreateMessageView(messageDataList[0]);
        }
    }

    public void SetAsDeactive()
    {
        parent = null;
        // With the timer cancelled, the queue only moves on when a view reports its close.
        LeanTween.cancel(delayedCallId);
	}

    bool HasCanvas { 
		get { 
			return parent != null;
		}
	}

	/// <summary>
	/// A type already queued or showing is refused, so a second DisplayInfoMessage with the same
	/// type is dropped until the first closes; Welcome skips that check and is gated by the flag
	/// alone.
	/// </summary>
	private bool CanDisplayMessage(InfoMessageType messageType)
	{
        if (messageType == InfoMessageType.Welcome)
        {
            return displayWelcomeMessage;
        }
        return !messageDataList.Exists(data => data.messageType == messageType);
	}

	public void DisplayWelcomeMessage()
    {
		// Reads the player's name from ProfileViewModel, so a profile must be loaded first.
		AddMessageToQueue("HOŞGELDİN " + Assets.Scripts.BaseObjects.Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.Name.ToUpperTR() + "!", InfoMessageType.Welcome, FeedbackType.Info);
		displayWelcomeMessage = false;
	}

    public void DisplayInfoMessage(string message, InfoMessageType messageType, UnityAction callback = null)
    {
		AddMessageToQueue(message, messageType, FeedbackType.Info, callback);
	}

    public void DisplayNegativeMessage(string message, InfoMessageType messageType, UnityAction callback = null)
    {
        AddMessageToQueue(message, messageType, FeedbackType.Negative, callback);
    }

    public void DisplayPositiveMessage(string message, InfoMessageType messageType, UnityAction callback = null)
    {
        AddMessageToQueue(message, messageType, FeedbackType.Positive, callback);
	}

    void AddMessageToQueue(string message, InfoMessageType messageType, FeedbackType feedbackType, UnityAction callback = null)
    {
		if (!CanDisplayMessage(messageType)) { return; }
        
        messageDataList.Add(new MessageData(message, messageType, feedbackType, callback));
        // A count of 1 means the queue was empty and nothing was showing, so the message shows at
        // once; otherwise it waits for the close of the one ahead.
        if (messageDataList.Count == 1)
        {
            CreateMessageView(messageDataList[0]);
        }
	}

	void CreateMessageView(MessageData data)
    {
		// Without a canvas the message stays at the queue head until SetAsActive shows it.
		if (!HasCanvas) { return; }

        InfoMessage newMessage = Instantiate(Resources.Load<InfoMessage>("InfoMessage"));
        newMessage.transform.SetParent(parent, false);
        newMessage.NotifyDelegateOnClose = CreateNextMessageIfAvailable; 
        newMessage.DisplayMessage(data.message, data.feedbackType, data.callback);

        messageViewList.Add(newMessage);

        // Welcome messages close after 3 seconds, others after 7.
        closingDelay = 7;
        if (data.messageType == InfoMessageType.Welcome)
        {
            closingDelay = 3;
        }
		delayedCallId = LeanTween.delayedCall(closingDelay, newMessage.Close).id;
	}

    void OnDestroy()
    {
        LeanTween.cancel(delayedCallId);
    }

    /// <summary>
    /// Called by the closing view. It removes the first entry of both lists together, so each head
    /// view must belong to the head data; then the next message, if any, is shown.
    /// </summary>
    void CreateNextMessageIfAvailable()
    {
        LeanTween.cancel(delayedCallId);

        messageDataList.RemoveAt(0);
        messageViewList.RemoveAt(0);
        
        if (messageDataList.Count > 0)
        {
            CreateMessageView(messageDataList[0]);
        }
    }
}

/// <summary>
/// One queued message: its text, the type used for duplicate checks and timing, the feedback style,
/// and an optional callback passed to the view.
/// </summary>
public class MessageData
{
    public string message;
    public InfoMessageType messageType;
    public FeedbackType feedbackType;
    public UnityAction callback;

    public MessageData(string message, InfoMessageType messageType, FeedbackType feedbackType, UnityAction callback)
    {
        this.message = message;
        this.messageType = messageType;
        this.feedbackType = feedbackType;
        this.callback = callback;
    }
}

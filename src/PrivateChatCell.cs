using Assets.Scripts.BaseObjects;
using EvleTra;
using Prinovio;

/// <summary>
/// One row of the private message list: the message in my bubble or in the participant's one.
/// UIPrivateChat works out the row heights.
/// </summary>
public class PrivateChatCell : TableViewCell
{
    public UIChatMessageItem MyMessage;
    public UIChatMessageItem ParticipantMessage;

    private ChatMsg message;
    private UIChatMessageItem shownItem;

    /// <summary>
    /// A message that arrives without its sender's profile gets mine or the participant's, so the
    /// bubble's avatar can be drawn.
    /// </summary>
    public void SetData(ChatMsg message, Profile participant)
    {
        this.message = message;
        Profile me = Singleton<ProfileViewModel>.Instance.MyProfile;
        bool isMine = message.FromId == me.Id;
        if (message.Profile == null)
        {
            message.Profile = isMine ? me : participant;
        }

        MyMessage.gameObject.SetActive(isMine);
        ParticipantMessage.gameObject.SetActive(!isMine);
        shownItem = isMine ? MyMessage : ParticipantMessage;
        shownItem.SetPrivateMessage(message);
    }

    /// <summary>
    /// Redraws the message so its elapsed time is current when the row scrolls back into view.
    /// </summary>
    public void NotifyBecameVisible()
    {
        if (message != null)
        {
            shownItem.SetPrivateMessage(message);
        }
    }
}

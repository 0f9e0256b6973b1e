/*
 * Shows one chat message in a balloon that drifts up, fades and removes itself, and can be
 * mirrored to point in four directions.
 */
using UnityEngine;
using EvleTra;
using UnityEngine.UI;

public class ChatBalloon : MonoBehaviour
{

    public Text MessageText;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetMessage(ChatMsg message)
    {
        MessageText.text = message.Body;
        // After 3 s the balloon rises 50 units and fades over 0.5 s; the fade's completion
        // destroys it unless it is already gone.
        LeanTween
            .moveY(gameObject, transform.position.y + 50, 0.5f)
            .setEase(LeanTweenType.easeInBack)
            .setDelay(3);
        LeanTween
            .alpha(gameObject.GetComponent<RectTransform>(), 0, 0.5f)
            .setEase(LeanTweenType.easeInBack)
            .setDelay(3)
            .setOnComplete(() =>
            {
                if (this == null || gameObject == null)
                {
                    return;
                }

                Destroy(gameObject);
            });
    }

    public void ToLeft()
    {
        // The text is mirrored as well, which cancels the balloon's flip when the text sits inside
        // it, so the message stays readable.
        transform.localScale = new Vector3(-1, 1, 1);
        MessageText.transform.localScale = new Vector3(-1, 1, 1);
    }

    public void ToDown()
    {
        transform.localScale = new Vector3(1, -1, 1);
        MessageText.transform.localScale = new Vector3(1, -1, 1);
    }

    public void ToLeftAndDown()
    {
        transform.localScale = new Vector3(-1, -1, 1);
        MessageText.transform.localScale = new Vector3(-1, -1, 1);
    }
}

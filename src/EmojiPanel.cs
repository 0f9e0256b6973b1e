/*
 * Shows an emoji sprite chosen by indexing sprites with the emoji type. It can glide the sprite to
 * a target under the object named Canvas, and it destroys itself once its image alpha reaches
 * zero. Show with a time other than -1 starts a countdown, after which Update fades the image out
 * over half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EmojiPanel : MonoBehaviour {
	public Image EmojiImage;
	public OKConstants.EmojiType Type;

	bool isMoving;
	float timeShown;
	float timeStartedMoving;
	Vector2 origin;
	Vector2 target;
    float dissapearInSeconds = -1;
	Action onMoveComplete;

    public Sprite[] sprites;

    private CanvasRenderer cr;

    float speed = 2.5f;
    
	// Use this for initialization
	void Awake ()
	{
        cr = EmojiImage.GetComponent<CanvasRenderer>();
	}

	public void Show (float time)
	{
		if (!time.Equals(-1)) {
			timeShown = Time.time;
			dissapearInSeconds = time;
		} 

        EmojiImage.sprite = sprites[(int)Type];
        EmojiImage.SetNativeSize();
	}

    public void SetData(OKConstants.EmojiType type)
    {
        EmojiImage.sprite = sprites[(int)type];
        EmojiImage.SetNativeSize();
    }

	// Update is called once per frame
	void Update ()
	{
		if (isMoving) {
			float timeSinceStarted = Time.time - timeStartedMoving;
			// Movement lasts 1/speed seconds: at speed 2.5 the panel reaches its target after 0.4
			// s, when percentageComplete passes 1.
			float percentageComplete = timeSinceStarted / (1.0f / speed);

			transform.position = Vector2.Lerp (origin, target, percentageComplete);
			if (percentageComplete >= 1.0f) {
				isMoving = false;
				if (onMoveComplete != null) {
					onMoveComplete ();
				}
			}
		}

        if (cr.GetAlpha().Equals(0))
        {
            Destroy(gameObject);
        }

		if (dissapearInSeconds > 0) {
			if (Time.time - timeShown > dissapearInSeconds) {
                EmojiImage.CrossFadeAlpha (0.0f, 0.5f, false);
				// Set to -1 so the fade starts only once.
				dissapearInSeconds = -1;
			}
		}
	}

    public void MoveToPosition(Vector2 target)
    {
        this.target = target;

        origin = transform.position;
        timeStartedMoving = Time.time;
        isMoving = true;
        Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        transform.SetParent(canvas.transform, false);
        transform.SetSiblingIndex(5);
        // Reparenting with false keeps the local values, so the world position is set back to
        // origin before Update starts the glide.
        transform.position = origin;
    }
}

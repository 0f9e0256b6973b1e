/*
 * Shows an emoji and moves it into the GameEndPanel object, found by name, while keeping its
 * on-screen position. It then slides to the target in 0.2 s and, after a 1 s delay, fades out over
 * 0.4 s before destroying itself.
 */
using EvleTra;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameEndEmoji : MonoBehaviour
{
    public EmojiPanel Emoji;

    public void Show (OKConstants.EmojiType type)
    {
        Emoji.SetData (type);
    }

    public void MoveToPosition (Vector2 target)
    {
       	GameObject gameEndPanel = GameObject.Find ("GameEndPanel");

        Vector3 currentPos = this.transform.position;
        // Reparenting with worldPositionStays set to false would shift the emoji, so its world
        // position is restored right after.
        this.transform.SetParent (gameEndPanel.transform, false);
        this.transform.position = currentPos;

        LeanTween.move (gameObject, target, 0.2f);

        LeanTween.alpha (gameObject.GetComponent<RectTransform> (), 0f, 0.4f).setEase (LeanTweenType.easeInBack).setDelay (1f).setOnComplete (
			() =>
			{
				if (this == null || this.gameObject == null) return;
				Object.Destroy (this.gameObject);
			}
		);
	}

}

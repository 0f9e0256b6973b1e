/*
 * Keeps at most one VIP features popup: a static reference to the first instance makes later
 * copies destroy themselves in Awake. Start fades the popup in and drops the content from above
 * the screen, and CloseVIPFeatures releases the reference and animates out before destroying the
 * object.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;

public class VIPFeaturesAlert : TELSAREXBaseMonoBehaviour
{
    private static GameObject instance;

    public CanvasGroup canvasGroup;
    public GameObject content;

    protected new void Awake()
    {
        base.Awake();
        if (instance == null)
        {
            instance = this.gameObject;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

    }

    // Use this for initialization
    protected new void Start()
    {
        base.Start();
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup);
        LeanTween.alphaCanvas(canvasGroup, 1, 0.2f);
        // The designed Y is saved before the content moves off-screen so that the tween can bring
        // it back there.
        float posY = content.transform.position.y;
        content.transform.position = new Vector2(content.transform.position.x, Screen.height * 1.5f);
        LeanTween.moveY(content, posY, 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(0.2f);
    }

    protected new void OnDestroy()
    {
        base.OnDestroy();
    }


    public void CloseVIPFeatures()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);
        // Clearing the reference when closing, not on destruction, lets a new popup open while
        // this one animates away.
        instance = null;
        LeanTween.alphaCanvas(canvasGroup, 0, 0.3f);
        LeanTween.moveY(content, Screen.height * 1.5f, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            if (this == null || this.gameObject == null)
            {
                return;
            }
            Destroy(this.gameObject);
        });

    }
}

/*
 * Animates a counter toward values pushed through CruseJugDataReady notifications. The first
 * notification sets the text directly and enables animation. Later ones only change the target
 * currentCruse, and Update then steps previousCruse toward it each frame. While it steps, the text
 * turns green for increases or a parsed red for decreases and grows or shrinks. Once the target is
 * reached or passed, the value snaps to it and colour and scale tween back. Tween ids are stored
 * so Destroy can cancel them.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using Facebook.Unity;
using EvleTra;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OkCrusePanel : TELSAREXBaseMonoBehaviour
{
    public Text CruseText;
    public Image cruseImage;
    private int cruse;
    /// <summary>
    /// False until the first notification arrives; Update does nothing before then.
    /// </summary>
    private bool canAnimate;
    /// <summary>
    /// The per-frame step; zero means no run is in progress and the next frame must compute a new
    /// step.
    /// </summary>
    private int incAmount;
    private Color defaultTextColor;
    private Color redColor;
    private int currentCruse;
    /// <summary>
    /// The value currently shown, which moves toward currentCruse; it starts at -1.
    /// </summary>
    private int previousCruse = -1;
    List<int> tweens = new List<int>();

    // Use this for initialization
    void Start()
    {
        // Captured before any tween recolours the text, so a finished run can restore it.
        defaultTextColor = CruseText.color;
        ColorUtility.TryParseHtmlString("#e94a49ff", out redColor);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.CruseJugDataReady, CruseJugDataReady);
    }

    private void CruseJugDataReady(Notification notification)
    {
        CruseJugData dt = (CruseJugData)notification.Data;
        // This is checked before currentCruse is overwritten below, so it asks whether the shown
        // value still differed from the old target; on the first notification 0 differs from -1,
        // so the image pulses.
        if (currentCruse != previousCruse)
        {
            LeanTween.scale(this.cruseImage.gameObject, new Vector2(1.1f, 1.1f), 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(delegate ()
            {
                LeanTween.scale(this.cruseImage.gameObject, new Vector2(1f, 1f), 0.2f).setEase(LeanTweenType.easeInBack);
            });
        }

        currentCruse = dt.Cruse.Value;
        // Only the first notification shows its value at once, without counting.
        if (!canAnimate)
        {
            cruse = dt.Cruse.Value;
            CruseText.text = cruse.FormatTR();
            previousCruse = cruse;
            canAnimate = true;
        }
    }

    void Update()
    {
        if (canAnimate && previousCruse != currentCruse)
        {
            float scaleAmount = 0.0018f;
            if (incAmount == 0)
            {

                int diff = 0;
                int sign = 1;
                if(previousCruse > currentCruse)
                {
                    diff = previousCruse - currentCruse;
                    sign = -1;
                }
                else if (previousCruse < currentCruse)
                {
                    diff = currentCruse - previousCruse;
                    sign = 1;
                }

                // The step is a hundredth of the gap, rounded up, so a gap of 1 still steps by 1.
                // From 250 to 1000 the gap is 750, 7.5 rounds to 8, and after 94 frames the value
                // reaches 1002 and is snapped back.
                incAmount = Mathf.CeilToInt(diff / 100f) * sign;

                tweens.Add(LeanTween.colorText(CruseText.gameObject.GetComponent<RectTransform>(), (incAmount > 0 ? Color.green : redColor), 0.5f).id);
            }
            previousCruse += incAmount;

            if (incAmount < 0)
            {
                // x scale stays within 0.5 to 1.5, changing by 0.0018 per frame.
                if (CruseText.gameObject.transform.localScale.x > 0.5f)
                {
                    CruseText.gameObject.transform.localScale -= new Vector3(scaleAmount, scaleAmount, 0);
                }
            }
            else
            {
                if (CruseText.gameObject.transform.localScale.x < 1.5f)
                {
                    CruseText.gameObject.transform.localScale += new Vector3(scaleAmount, scaleAmount, 0);
                }
            }

            // If a decrease drops below zero, both values are pinned to 0, and the check below
            // then ends the run because 0 <= 0.
            if (previousCruse < 0)
            {
                previousCruse = currentCruse = 0;
            }

            bool finished = false;
            if (incAmount > 0)
            {
                if (previousCruse >= currentCruse)
                {
                    finished = true;
                }
            }
            else if (incAmount < 0)
            {
                if (previousCruse <= currentCruse)
                {
                    finished = true;
                }
            }

            // Snapping removes the overshoot left by the rounded-up step, and clearing incAmount
            // lets the next target start a new run.
            if (finished)
            {
                previousCruse = currentCruse;
                incAmount = 0;

                tweens.Add(LeanTween.colorText(CruseText.gameObject.GetComponent<RectTransform>(), defaultTextColor, 0.5f).id);
                tweens.Add(LeanTween.scale(CruseText.gameObject, new Vector2(1f, 1f), 0.5f).setEase(LeanTweenType.easeOutBack).id);
            }

            CruseText.text = previousCruse.FormatTR();
        }
    }

    public void OnCruseDetailsButtonClick()
    {
        JugCruiseDetailsPanel jugCruiseDetailsPanel = Instantiate(Resources.Load<JugCruiseDetailsPanel>("JugCruiseDetailsPanel"), GameObject.Find("Canvas").transform, false);
        // The data comes from CruseJugManager at click time, not from the last notification.
        jugCruiseDetailsPanel.SetData(CruseJugManager.Instance.GetData().Cruse);
    }

    /// <summary>
    /// Cancels each tween id this panel recorded, including ids of tweens that have already
    /// finished.
    /// </summary>
    private void Destroy()
    {
        for (int i = 0; i < tweens.Count; i++)
        {
            LeanTween.cancel(tweens[i]);
        }
    }
}

/*
 * Shows a VIP activation message with a header, an optional coin reward and an optional icon, and
 * fades itself out on Close once SetCanClose has allowed it.
 */
using EvleTra;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VIPEnabledPanel : TELSAREXBaseMonoBehaviour
{
    public GameObject CoinPanel;
    public Text CoinText;
    public Text HeaderText;
    public Image VIPImage;
    public CanvasGroup SelfCG;

    public List<Sprite> VIPIcons;

    private bool CanClose;

    public void SetData(long coins, string header, Sprite icon = null)
    {
        HeaderText.text = header;
        CoinText.text = coins.FormatTR();

        // A coin count of zero or less hides the coin panel.
        CoinPanel.SetActive(coins > 0);
        if (icon != null)
        {
            VIPImage.overrideSprite = icon;
            VIPImage.SetNativeSize();
        }
    }

    public void SetCanClose()
    {
        CanClose = true;
    }

    public void Close()
    {
        // Close does nothing until SetCanClose has run, and clearing the flag stops a second tap
        // from starting another fade.
        if (!CanClose)
            return;

        CanClose = false;
        LeanTween.alphaCanvas(SelfCG, 0, 0.3f).setOnComplete(() =>
        {
            if (this == null || this.gameObject == null)
            {
                return;
            }
            Destroy(this.gameObject);
        });
    }
}

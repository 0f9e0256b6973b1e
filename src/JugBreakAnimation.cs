/*
 * Runs a jug break overlay that shows the won coins and fades out on Close once LetItClose has
 * allowed it.
 */
using System;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using OKConstants;
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JugBreakAnimation : TELSAREXBaseMonoBehaviour
{

    public Text CoinText;

    bool canClose;

    public Action OnClosed;

    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
        // Redone every frame so the overlay stays the last sibling and draws above anything added
        // to the parent later.
        transform.SetSiblingIndex(transform.parent.childCount - 1); 
    }

    public void SetCoin(long coins)
    {
        CoinText.text = coins.FormatTR();
    }

    public void LetItClose()
    {
        canClose = true;
    }

    public void Close()
    {
        if (!canClose)
            return;

        // Cleared at once so a second Close during the fade does nothing.
        canClose = false;

        LeanTween.alphaCanvas(gameObject.AddComponent<CanvasGroup>(), 0, 0.3f).setOnComplete(() =>
        {
            OnClosed();
            if (this == null || gameObject == null)
                return;
            Destroy(gameObject);
        });
    }

}

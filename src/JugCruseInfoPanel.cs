/*
 * Shows a small jug or cruse jackpot badge with its amount, tints the amount background by type,
 * and opens the detail panel on request. Awake parks it at a start position, and the first Type
 * assignment slides it in once. Each SetData compares the new value with the one stored for the
 * same kind and plays the JugCruseGain animation only when it changed after the first load.
 * OnDetailsButtonClick spawns JugCruiseDetailsPanel and passes the stored data for the current
 * Type.
 */
#pragma warning disable 618

using System;
using System.Linq;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using OKConstants;
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JugCruseInfoPanel : MonoBehaviour
{
    public Sprite JugSprite,CubeSprite;

    public Image InfoImage;

    public Text AmountText;
    public Image AmountImage,CoinImage;
    private LeanTweenType animationType = LeanTweenType.easeInBack;
    
    private Jug _jug,_lastJug;
    private CruseData _cruse;
    private JackPotType _type;
    /// <summary>
    /// True from Awake until the first Type assignment; it gates both the slide-in and the gain
    /// animation.
    /// </summary>
    private bool isFirstLoad;
    public Animator animator;

    public JackPotType Type
    {
        get { return _type; }
        set {
            _type = value;
            switch (value)
            {
                case JackPotType.JUG:
                    InfoImage.sprite = JugSprite;
                    AmountImage.color = new Color(0.243137255f, 0.611764706f, 0.298039216f,1);
                    if(isFirstLoad)
                    {
                        isFirstLoad = false;
                        LeanTween.moveX(gameObject.GetComponent<RectTransform>(), -167, 0.5f).setEase(animationType);
                    }
                    break;
                case JackPotType.CRUSE:
                    InfoImage.sprite = CubeSprite;
                    AmountImage.color =new Color(1,0.466666667f,0.015686275f,1);
                    if (isFirstLoad)
                    {
                        isFirstLoad = false;
                        LeanTween.moveX(gameObject.GetComponent<RectTransform>(), -167, 0.5f).setEase(animationType);
                    }
                    break;
            }

        }

    }

    private void Awake()
    {
        isFirstLoad = true;
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(170, -265);
    }

    public void SetData(Jug jug, Jug lastJug)
    {
        var isAmountChanged = false;
        // isFirstLoad is still true on the first call, because the Type setter clears it only
        // further down, so the first value never animates.
        if (_jug != null && !isFirstLoad )
        {
            if (jug.Value != _jug.Value)
                isAmountChanged = true;
        }

        _jug = jug;
        _lastJug = lastJug;
        Type = JackPotType.JUG;
        // Places the coin icon by digit count: 1 digit gives 30, 2 to 3 digits give 19 per digit,
        // more give 15 per digit, capped at 119. Example: 12345 gives 5*15=75; 12345678 gives 120,
        // clamped to 119.
        CoinImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Min(_jug.Value.ToString().Length * (_jug.Value.ToString().Length == 1 ? 30 : (_jug.Value.ToString().Length <= 3 ? 19 : 15)),119), CoinImage.GetComponent<RectTransform>().anchoredPosition.y);

        AmountText.text = _jug.Value.FormatTR();

        // Disabled on every update so the animator runs only when the amount changed.
        animator.enabled = false;

        if(isAmountChanged)
        {
            animator.enabled = true;
            if(animator!=null)
            animator.Play("JugCruseGain");
        }
    }

    public void SetData(CruseData cruse)
    {
        var isAmountChanged = false;
        // Compared only with the previous cruse data; jug updates in between do not count.
        if (_cruse !=null && !isFirstLoad )
        {
            if (cruse.Value != _cruse.Value)
                isAmountChanged = true;
        }

        _cruse = cruse;
        Type = JackPotType.CRUSE;
        // Same digit-based placement as for the jug.
        CoinImage.GetComponent<RectTransform>().anchoredPosition =new Vector2(Mathf.Min(_cruse.Value.ToString().Length * (_cruse.Value.ToString().Length == 1 ? 30 : (_cruse.Value.ToString().Length <= 3 ? 19 : 15)),119), CoinImage.GetComponent<RectTransform>().anchoredPosition.y);

        AmountText.text = _cruse.Value.FormatTR();

        animator.enabled = false;

        if (isAmountChanged)
        {
            animator.enabled = true;
            if (animator != null)
                animator.Play("JugCruseGain");
        }
    }

    public void OnDetailsButtonClick()
    {
        JugCruiseDetailsPanel jugCruiseDetailsPanel = Instantiate(Resources.Load<JugCruiseDetailsPanel>("JugCruiseDetailsPanel"), GameObject.Find("Canvas").transform, false);
        if (Type == JackPotType.JUG) 
        {
            jugCruiseDetailsPanel.SetData(_jug, _lastJug);
        }
        if (Type == JackPotType.CRUSE) 
        {
            jugCruiseDetailsPanel.SetData(_cruse);
        }

    }
}

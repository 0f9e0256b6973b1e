/*
 * Shows a detail popup for either the jug or the cruse jackpot: current value, last winner, a
 * description and a help button. SetData stores the data and then sets Type, whose setter fills
 * every text, sprite, avatar and card from the stored fields, so the fields must be set first.
 * Start pauses HintsManager and slides Content in. OnOkButtonClick marks the scene active, slides
 * Content up and resumes hints before destroying the panel. OnHelpButtonClick opens a
 * type-specific features alert and logs an analytics event.
 */
#pragma warning disable 618

using System;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using OKConstants;
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JugCruiseDetailsPanel : MonoBehaviour
{
    public Sprite JugSprite;
    public Sprite CruseSprite;

    public Image ItemImage;

    public TELSAREXAvatarLoader Avatar;

    public Text HeaderText, SubTitleText1, SubTitleText2,SubTitleText3, PlayerNameText, DescriptionText,CoinText, OrderNoText;

    public CardPanel Card;

    public GameObject Content;

    private JackPotType _type;
    /// <summary>
    /// _jug gives only the current value; _lastJug gives the winner, card and winnings shown.
    /// </summary>
    private Jug _jug, _lastJug;
    private CruseData _cruse;

    // Use this for initialization
    void Start()
    {
        Singleton<HintsManager>.Instance.Pause();
        LeanTween.moveY(Content.GetComponent<RectTransform>(), 0, 0.5f).setEase(LeanTweenType.easeOutBack);
    }

    public enum DetailType
    {
        JUG,
        CRUSE
    }

    /// <summary>
    /// Setting this rebuilds the whole panel and plays the popup sound each time, even when the
    /// value is unchanged.
    /// </summary>
    public JackPotType Type
    {
        get { return _type; }
        set
        {
            _type = value;
            EvleTra.AudioManager.Instance.PlaySound(AudioType.DailyBonusPopup);
            if(value == JackPotType.JUG)
            {
                ItemImage.sprite = JugSprite;
                HeaderText.text = "ÇÖMLEK DETAY";
                SubTitleText1.text = "Son Çömlek Kıran";
                SubTitleText2.text = "ile kırdı";
                DescriptionText.text = "BİR SONRAKİ SEÇİLMİŞ TAŞLA" + Environment.NewLine + "OYUNU SEN KAZAN," + Environment.NewLine + "ÇÖMLEĞİ KIR.";
                OrderNoText.gameObject.SetActive(false);
                // The jug view shows the last winner's card and hides the order number; the cruse
                // view does the opposite.
                Card.gameObject.SetActive(true);
                CoinText.text = _jug.Value.FormatTR();
                // With no last winner the subtitles become dashes, while the player name and
                // avatar keep whatever they held before.
                if (_lastJug.Profile != null)
                {
                    // The card is shown with CardDragged as its drag callback, which always
                    // returns true.
                    Card.Initialize(_lastJug.Card, false,CardDragged,null,false);
                    Avatar.SetAvatar(_lastJug.Profile, false);
                    PlayerNameText.text = _lastJug.Profile.Name.ToUpperTR();
                    SubTitleText3.text = _lastJug.Value.FormatTR() + " kazandı";
                }
                else
                {
                    SubTitleText1.text = "-";
                    SubTitleText2.text = "-";
                    SubTitleText3.text = "-";
                }
            }
            else if (value == JackPotType.CRUSE)
            {
                ItemImage.sprite = CruseSprite;
                HeaderText.text = "KÜP DETAY";
                SubTitleText1.text = "Son Küp Kıran";
                SubTitleText2.text = "oyunda Okey attı";
                OrderNoText.gameObject.SetActive(true);
                Card.gameObject.SetActive(false);
                DescriptionText.text = "BİR SONRAKİ OYUNDA" + Environment.NewLine + "OKEYLE BİT KÜPÜ KIRMA" + Environment.NewLine + "ŞANSI YAKALA";
                CoinText.text = _cruse.Value.FormatTR();
                if (_cruse.Profile != null)
                {
                    // Example: LastPotCount 5 is shown as "5.".
                    OrderNoText.text = _cruse.LastPotCount + ".";
                    Avatar.SetAvatar(_cruse.Profile, false);
                    PlayerNameText.text = _cruse.Profile.Name.ToUpperTR();
                    SubTitleText3.text = _cruse.LastPotValue.FormatTR() + " kazandı";
                }
                else
                {
                    SubTitleText1.text = "-";
                    SubTitleText2.text = "-";
                    SubTitleText3.text = "-";
                    OrderNoText.text = String.Empty;
                }
            }
        }
    }
    bool CardDragged(CardPanel cardPanel, Transform transform)
    { 
        return true;
    }

    public void SetData(Jug jug, Jug lastJug)
    {
        _jug = jug;
        _lastJug = lastJug;
        Type = JackPotType.JUG;
    }

    public void SetData(CruseData cruse)
    {
        _cruse = cruse;
        Type= JackPotType.CRUSE;

    }

    public void OnHelpButtonClick()
    {
        EvleTra.AudioManager.Instance.PlaySound(AudioType.UIButton);

        // Alerts are parented under the first Canvas the scene search returns, keeping their local
        // layout.
        Canvas canvas = (Canvas)FindObjectOfType(typeof(Canvas));


        if (Type == JackPotType.JUG) 
        {
            VIPFeaturesAlert alert = Instantiate(Resources.Load<VIPFeaturesAlert>("JugFeaturesAlert"));
            alert.transform.SetParent(canvas.transform, false);

            Singleton<GameAnalyticsManager>.Instance.TrackDesignEvent("JugInfoOpened");
        }
        else if (Type == JackPotType.CRUSE)
        {
            VIPFeaturesAlert alert = Instantiate(Resources.Load<VIPFeaturesAlert>("CruseFeaturesAlert"));
            alert.transform.SetParent(canvas.transform, false);

            Singleton<GameAnalyticsManager>.Instance.TrackDesignEvent("CruseInfoOpened");
        }

    }

    public void OnOkButtonClick()
    {
        EvleTra.AudioManager.Instance.PlaySound(AudioType.ScreenFadeOut);
        Singleton<SceneManager>.Instance.IsSceneActive = true;
        // Resume runs before the null check, so the Pause from Start is matched even if the panel
        // is already gone.
        LeanTween.moveY(Content.GetComponent<RectTransform>(), 1080, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            Singleton<HintsManager>.Instance.Resume();
            if (this == null || gameObject == null)
                return;
            gameObject.SetActive(false);
            // SetActive(false) hides the panel at once; Destroy removes it at the end of the
            // frame.
            Destroy(gameObject);
        });
    }
}

/*
 * Acts as a button that sorts a deck in the way set by Type. Start picks the sprite and label from
 * Type. Pointer down and up show and hide a background highlight. A click plays the UI sound and
 * calls OrderSerial or OrderDouble on Deck with SignCard, but only once the deck reports it is
 * initialized.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using EvleTra;

public class OrderPanel : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public OKConstants.OrderType Type;
    public Image BtnImage;
    public Text BtnText;
    public Image BtnBG;
    public Sprite Serial;
    public Sprite Double;

    public Deck Deck;
    public Card SignCard;



    void Start()
    {
        // Any Type other than Serial gets the Double sprite and label, matching the default branch
        // in OnPointerClick.
        if (Type == OKConstants.OrderType.Serial)
        {
            BtnImage.sprite = Serial;
            BtnText.text = "SERİ DİZ";
        }
        else
        {
            BtnImage.sprite = Double;
            BtnText.text = "ÇİFT DİZ";
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The sound plays even when the deck is not yet initialized and nothing gets ordered.
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        switch (Type)
        {
            case OKConstants.OrderType.Serial:
                if (this.Deck.IsInitialized)
                    this.Deck.OrderSerial(SignCard);
                break;
            default:
                if (this.Deck.IsInitialized)
                    this.Deck.OrderDouble(SignCard);
                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.BtnBG.gameObject.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.BtnBG.gameObject.SetActive(false);
    }
}

/*
 * A single slot in a player's card row, used as a drop target. Validate decides whether a drag may
 * end here. If the slot is taken, HandleCardDrop shifts the neighbouring cards one step toward the
 * nearest free slot that FindEmptyHolderDistance finds. It then animates a fresh copy of the
 * dropped card into this slot and destroys the original. The slot's card is never stored; it is
 * read from the slot's first child.
 */
using Assets.Scripts.Model;
using EvleTra;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CardHolderPanel : MonoBehaviour, IDropRuleValidator,IDropHandler
{
    public class CardDestination
    {
        public CardPanel Card;
        public CardHolderPanel Destination;
    }

    public Deck Deck;
    public int Index;
    public bool IsTop;

    public OKConstants.DropZone DropZone { get; private set; }
    /// <summary>
    /// The setter has no body, so assigning this property changes nothing; only parenting a card
    /// under the slot does.
    /// </summary>
    public CardPanel CardPanel
    {
        get
        {
            if (transform.childCount > 0)
            {
                var t = transform.GetChild(0);
                return t.GetComponent<CardPanel>();
            }

            return null;
        }
        set
        {

        }
    }

    private Func<CardPanel, Transform, bool> OnCardDragged;
    public Action<CardPanel, IDropRuleValidator> OnCardDropped { get; set; }

    public GameObject Zone
    {
        get { return gameObject; }
    }

    public void Initialize(CardPanel card, Deck deck, Action<CardPanel, IDropRuleValidator> cardDropped = null, Func<CardPanel, Transform, bool> cardDragged = null)
    {
        DropZone = OKConstants.DropZone.Deck;
        CardPanel = card;
        Deck = deck;
        OnCardDropped = cardDropped;
        OnCardDragged = cardDragged;
    }

    /// <summary>
    /// Unity destroys objects at the end of the frame, so until then CardPanel still returns the
    /// old card.
    /// </summary>
    public void ClearData()
    {
        if (CardPanel == null)
        {
            return;
        }

        Destroy(CardPanel.gameObject);
        CardPanel = null;
    }



    public void OnDrop(PointerEventData eventData)
    {
        if (OnCardDropped != null)
        {
            OnCardDropped(null, this);
        }
    }



    public bool Validate(Player me, int turn, OKConstants.TurnState state, OKConstants.CardOrigin dragOrigin, Deck myDeck)
    {
        // A move from inside the deck is allowed at any time if this slot is free or the row has a
        // gap. From elsewhere the same test applies, and it must also be this player's turn.
        if (dragOrigin == OKConstants.CardOrigin.Deck)
        {
            return CardPanel == null || FindEmptyHolderDistance() != int.MinValue;
        }
        else
        {
            return CardPanel == null || FindEmptyHolderDistance() != int.MinValue ? me.Seat == turn : false;
        }
    }

    public void HandleCardDrop(CardPanel card, OKConstants.CardOrigin origin, Action OnAnimComplete)
    {
        var movedCards = new List<CardDestination>();
        if (CardPanel != null)
        {
            var parent = IsTop ? Deck.TopCells : Deck.BottomCells;
            var emptyDistance = FindEmptyHolderDistance();
            // A positive distance means the gap is to the right, so cards shift right starting
            // from the far end, each into the slot just vacated. E.g. Index 3 with a gap at 6
            // moves 5 to 6, then 4 to 5, then 3 to 4.
            if (emptyDistance > 0)
            {
                for (int i = Index + emptyDistance; i > Index; i--)
                {
                    var current = parent[i - 1];
                    var tempCard = current.CardPanel;
                    movedCards.Add(new CardDestination() { Card = tempCard, Destination = parent[i] });
                    current.CardPanel = null;
                }
            }
            else
            {
                // A negative distance means the gap is to the left, so cards shift left starting
                // next to the gap. E.g. Index 3 with a gap at 1 moves 2 to 1, then 3 to 2.
                for (int i = Index + emptyDistance; i < Index; i++)
                {
                    var current = parent[i + 1];
                    var tempCard = current.CardPanel;
                    movedCards.Add(new CardDestination() { Card = tempCard, Destination = parent[i] });
                    current.CardPanel = null;
                }
            }
        }

        if (origin != OKConstants.CardOrigin.Deck)
        {
            // The count passed is the number of shifted cards, taken before the dropped card is
            // added.
            AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioCardToDeck, movedCards.Count);
        }

        // The new card is made at the dropped card's position and copies its card data and face
        // state. It is added last, so its move is the one that completes the drop.
        var cardToTransport = Instantiate(Resources.Load<CardPanel>("CardPanel"));
        cardToTransport.transform.position = card.transform.position;
        cardToTransport.Initialize(card.GetCard(), false, OnCardDragged, Deck.CardDoubleTapped);
        cardToTransport.SetReversed(card.IsReversed);
        movedCards.Add(new CardDestination() { Card = cardToTransport, Destination = this });

        // The deck's last-taken reference moves to the copy when the card came from outside the
        // deck. It also moves when the dropped card was that reference, since the original is
        // destroyed below.
        if (origin != OKConstants.CardOrigin.Deck || card == Deck.LastCardTaken)
        {
            Deck.LastCardTaken = cardToTransport;
        }
        if (movedCards.Count > 0)
        {
            for (int i = 0; i < movedCards.Count; i++)
            {
                var anim = movedCards[i];
                // Only the final move, the dropped card's, makes the card draggable and calls
                // OnAnimComplete; shifted cards move with no callback.
                if (i == movedCards.Count - 1)
                {
                    Destroy(card.gameObject);
                    anim.Card.MoveToCardHolder(anim.Destination, () =>
                    {
                        anim.Card.IsDraggable = true;
                        OnAnimComplete();
                    });
                }
                else
                {
                    anim.Card.MoveToCardHolder(anim.Destination, null);
                }
            }
        }
        else
        {
            Destroy(card.gameObject);
            cardToTransport.MoveToCardHolder(this, OnAnimComplete);
        }
    }

    public CardPanel AddCard(Card card)
    {
        var cardToTransport = Instantiate(Resources.Load<CardPanel>("CardPanel"));
        // Placed directly, with no animation and no double-tap handler.
        cardToTransport.Initialize(card, true, OnCardDragged, null);
        cardToTransport.transform.SetParent(this.transform, false);
        this.CardPanel = cardToTransport;
        return cardToTransport;
    }

    private int FindEmptyHolderDistance()
    {
        var cells = IsTop ? Deck.TopCells : Deck.BottomCells;
        var result = int.MinValue;
        // Searches right first and returns the positive offset to the nearest free slot, then
        // searches left and returns a negative offset. It returns int.MinValue if the row is full.
        // E.g. Index 3 with slots 4 and 5 full and 6 free gives 3.
        for (int i = Index + 1; i < cells.Length; i++)
        {
            if (cells[i].CardPanel == null)
            {
                result = i - Index;
                break;
            }
        }

        if (result == int.MinValue)
        {
            for (int i = Index - 1; i >= 0; i--)
            {
                if (cells[i].CardPanel == null)
                {
                    result = i - Index;
                    break;
                }
            }
        }

        return result;
    }
}

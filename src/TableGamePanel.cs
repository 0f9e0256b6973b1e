/*
 * Middle table area that shows the deck count, the indicator card and the vault and pot labels,
 * and deals cards from the deck. Initialize or ClearData sets the view for a running or waiting
 * game, and SetDeck refreshes the cached top card and the turn after each draw. GetCard and
 * ThrowToSide spawn a card panel for that top card and animate it to a player or a side pile.
 * During the draw state on the local player's turn the deck can be dragged, which spawns the card
 * under the pointer, and Validate accepts drops only on that player's turn in the throw state.
 */
using Assets.Scripts;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Model;
using EvleTra;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TableGamePanel : MonoBehaviour, IDropRuleValidator, IDropHandler, IBeginDragHandler {
    public CardPanel SignCard;

    public Image DeckCardsImage;
    public Text DeckCards;
    public Text VaultText;
    public Text PotText;
    public Func<CardPanel, Transform, bool> OnCardDragged;
    
    public GameObject VIPMotifs;
    /// <summary>
    /// top is the card that GetCard, ThrowToSide and deck drags deal. It keeps its last value when
    /// the deck array is empty.
    /// </summary>
    private Card sign, top;
    private bool isMyTurn;
    public OKConstants.TurnState TurnState;
    /// <summary>
    /// Each label format wraps the value in a Unity rich-text color tag. entryFormat shows the
    /// table bet before play and vaultFormat shows the vault during play.
    /// </summary>
    private string entryFormat = "GİRİŞ: <color=#BAFE00FF>{0}</color>";
    private string vaultFormat = "KASA: <color=#BAFE00FF>{0}</color>";
    private string potFormat = "ÇANAK: <color=#BAFE00FF>{0}</color>";
	public bool CanDrag = true;
    public Action<CardPanel, IDropRuleValidator> OnCardDropped { get; set; }
    public OKConstants.DropZone DropZone { get; private set; }
    public GameObject Zone { get { return gameObject; } }

    void Awake() {
        DropZone = OKConstants.DropZone.Middle;
    }

    public void Initialize(GameViewModel gvm) {
        VIPMotifs.SetActive(gvm.Table.IsVip);
        if (gvm.Status == OKConstants.GameStatus.Inplay) {
            DeckCardsImage.gameObject.SetActive(true);
            SignCard.gameObject.SetActive(true);
            DeckCardsImage.sprite = AssetBundleManager.Instance.GetSprite("table_bricks_" + ProfileViewModel.Instance.MyProfile.Card.Id);
            var table = gvm.Table;
            if (table.Deck.Length > 0) {
                top = table.Deck[0];
            }
            sign = table.Sign;
            
            isMyTurn = table.Turn == gvm.MySeat;
            SignCard.Initialize(sign);
            DeckCards.text = table.DeckCardCount.ToString();
            VaultText.text = string.Format(vaultFormat, table.Vault.FormatTR());
            // A pot of type NA shows a fixed closed label instead of a number.
            if (table.Pot.Type == OKConstants.PotType.NA) {
                PotText.text = string.Format(potFormat, "KAPALI");
            } else {
                PotText.text = string.Format(potFormat, table.Pot.Value.FormatTR());
            }
        } else if (gvm.Status == OKConstants.GameStatus.New) {
            var table = gvm.Table;
            DeckCardsImage.gameObject.SetActive(false);
            SignCard.gameObject.SetActive(false);
            VaultText.text = string.Format(entryFormat, table.Bet.FormatTR());
            if (table.Pot.Type == OKConstants.PotType.NA) {
                PotText.text = string.Format(potFormat, "KAPALI");
            } else {
                PotText.text = string.Format(potFormat, table.Pot.Value.FormatTR());
            }
        }

         // Card theme 17 gets white deck-count text; every other theme gets black.
         if (SignCard.CardTheme == 17) {
            DeckCards.color = Color.white;
        } else {
            DeckCards.color = Color.black;
        }

		CanDrag = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the cached cards, turn and state, then shows the same pre-game view as the New branch
    /// of Initialize, so the table must be valid.
    /// </summary>
    public void ClearData(GameViewModel gvm) {
        SignCard.ClearData();
        DeckCards.text = string.Empty;
        VaultText.text = string.Empty;
        PotText.text = string.Empty;
        isMyTurn = false;
        top = null;
        sign = null;
        TurnState = OKConstants.TurnState.None;
        var table = gvm.Table;
        DeckCardsImage.gameObject.SetActive(false);
        SignCard.gameObject.SetActive(false);
        VaultText.text = string.Format(entryFormat, table.Bet.FormatTR());
        if (table.Pot.Type == OKConstants.PotType.NA) {
            PotText.text = string.Format(potFormat, "KAPALI");
        } else {
            PotText.text = string.Format(potFormat, table.Pot.Value.FormatTR());
        }
    }

    public void ClearPot() {
        PotText.text = string.Format(potFormat, "0");
    }

    public void SetDeck(GameViewModel gvm) {
        var table = gvm.Table;
        isMyTurn = table.Turn == gvm.MySeat;
        // An empty deck array leaves the previous top card in place, while the count text always
        // follows DeckCardCount.
        if (table.Deck.Length > 0) {
            top = table.Deck[0];
        }
        DeckCards.text = table.DeckCardCount.ToString();
    }

    public void UpdateUI() {        
        DeckCardsImage.sprite = AssetBundleManager.Instance.GetSprite("table_bricks_" + ProfileViewModel.Instance.MyProfile.Card.Id);
        SignCard.CardTheme = ProfileViewModel.Instance.MyProfile.Card.Id;
        SignCard.Show();
        if (SignCard.CardTheme == 17) {
            DeckCards.color = Color.white;
        } else {
            DeckCards.color = Color.black;
        }
    } 

    public void GetCard(PlayerGamePanel player, Action OnAnimComplete = null) {
        var panel = Instantiate(Resources.Load("CardPanel") as GameObject);
        var panelScript = panel.GetComponent<CardPanel>();
        // The panel is draggable only when the receiving player is the local one. Parenting it
        // under this panel makes the move start from the table.
        panelScript.Initialize(top, player.GetPlayer().IsMe(), OnCardDragged, null, true);
        panel.transform.SetParent(transform, false);

        panelScript.MoveToPlayer(player, OnAnimComplete);
    }

    public void ThrowToSide(SidePanel side, Action OnAnimComplete = null) {
        var panel = Instantiate(Resources.Load("CardPanel") as GameObject);
        var panelScript = panel.GetComponent<CardPanel>();
        // A card sent to a side pile is never draggable on its way there.
        panelScript.Initialize(top, false, OnCardDragged, null, false);
        panel.transform.SetParent(transform, false);
        panelScript.MoveToSide(side, OnAnimComplete);
    }

	public void OnBeginDrag (PointerEventData eventData) {
        if (!isMyTurn) {
            return;
        }
        if (TurnState != OKConstants.TurnState.CardDraw) {
            return;
        }

		if (CanDrag) {
			var panel = Instantiate(Resources.Load("CardPanel") as GameObject);
			// Assigning the new panel to pointerDrag makes the event system send the rest of this
			// drag to it. Forwarding OnBeginDrag then starts the drag at the press position.
			eventData.pointerDrag = panel;
			var panelScript = panel.GetComponent<CardPanel> ();
			panelScript.Initialize (top, true, OnCardDragged, null, true);
			panel.transform.SetParent (transform, false);
			panel.transform.position = eventData.pressPosition;

			panelScript.OnBeginDrag (eventData);
		}
    }
    
    public void OnDrop(PointerEventData eventData) {
        if (OnCardDropped != null) {
            OnCardDropped(null, this);
        }
    }

    public bool Validate(Player me, int turn, OKConstants.TurnState state, OKConstants.CardOrigin dragOrigin, Deck myDeck) {
        // Unlike a side pile, the table ignores where the card came from.
        if (me.Seat != turn) {
            return false;
        }
        if (state != OKConstants.TurnState.CardThrow) {
            return false;
        }
        return true;
    }

    public void HandleCardDrop(CardPanel card, OKConstants.CardOrigin origin, Action OnAnimComplete) {
    }

}

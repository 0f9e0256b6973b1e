/*
 * Shows one side pile as a stack of CardPanel objects, serves as a drop target, and opens a grid
 * view of the pile on demand. InitializeUIActions wires the callbacks, Initialize rebuilds the
 * pile from model cards, and AddCard, RemoveCard and ChangeTurnState keep it current during play.
 * Only a Receivable pile offers its top card for dragging, and only in the draw state on the local
 * player's turn. Validate accepts drops only on a Throwable pile during the throw state.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Model;

public class SidePanel : MonoBehaviour, IDropRuleValidator, IDropHandler {
	public OKConstants.SideType Type;
	public Button ShowCardsButton;
	public CardPanel CardPanel;
	public Transform ViewCardsPanel;
	/// <summary>
	/// The top of this stack is the top card of the pile. It stays null until Initialize or
	/// ClearData creates it, and AddCard, UpdateUI and ShowCards do nothing while it is null.
	/// </summary>
	public Stack<CardPanel> stack;
	public Func<CardPanel, Transform, bool> OnCardDragged;

	private Transform viewPanel;
	private OKConstants.TurnState turnState;
	private bool isMyTurn;

	public OKConstants.DropZone DropZone { get; private set; }
    public Action<CardPanel, IDropRuleValidator> OnCardDropped { get; set; }
    public GameObject Zone { get { return gameObject; } }

    public void InitializeUIActions(Action<CardPanel, IDropRuleValidator> cardDropped , Func<CardPanel, Transform, bool> cardDragged , Action<bool> cardDropFailed) {
    	OnCardDropped = cardDropped;
    	OnCardDragged = cardDragged;

        this.ShowCardsButton.GetComponent<InvalidDropHandler>().OnCardDropFailed = cardDropFailed;
    }

    public void Initialize(Stack<Card> cardStack, OKConstants.TurnState state = OKConstants.TurnState.None, Player me = null, int turn = -1) {
        ClearData();
        turnState = state;
        isMyTurn = me == null ? false : me.Seat == turn;
        DropZone = OKConstants.DropZone.Side;
        if (cardStack.Count == 0) {
            stack = new Stack<CardPanel>();
            return;
        }
        
        stack = new Stack<CardPanel>();


        // ToArray lists the cards top first, so reversing and then pushing rebuilds the same
        // order. With A, B, C and C on top, ToArray gives [C,B,A], reversing gives [A,B,C], and
        // pushing leaves C on top; as index 2 of 3, C is the only draggable card.
        var cStack = cardStack.ToArray();
		Array.Reverse(cStack);

        for (int i = 0; i < cStack.Length; i++) {

			var card = cStack[i];

            var panel = Instantiate(CardPanel);
			panel.Initialize(card, Type == OKConstants.SideType.Receivable 
                && turnState == OKConstants.TurnState.CardDraw && isMyTurn
                && i == cStack.Length - 1,
                OnCardDragged
            );
            panel.transform.SetParent(gameObject.transform, false);
            stack.Push(panel);
        }
    }
    public void ClearData() {
		turnState = OKConstants.TurnState.None;
		isMyTurn = false;

        // Pops exactly the starting count and skips entries that Unity reports as null, then
        // destroys the rest.
        if (stack == null) return;
        var max = stack.Count;
        for (int i = 0; i < max; i++) {
            var card = stack.Pop();
            if (card == null) continue;
            Destroy(card.gameObject);
        }
        stack = new Stack<CardPanel>();
    }

    public void AddCard(Card card) {
        if (stack == null) return;
        var panel = Instantiate(CardPanel);
	    // The new card goes on top, so this flag matches Initialize's top-card rule without an
	    // index check.
	    panel.Initialize(card, 
            Type == OKConstants.SideType.Receivable 
            && turnState == OKConstants.TurnState.CardDraw 
            && isMyTurn,
            OnCardDragged
        );
            
        panel.transform.SetParent(gameObject.transform, false);
        stack.Push(panel);
    }

    public void RemoveCard(PlayerGamePanel player, Action OnAnimComplete = null) {
        // The pile must not be empty, because Stack.Pop throws then. With a null player the card
        // is only taken off the stack and its object stays where it is.
        var card = stack.Pop();
        if (player != null) {
            card.MoveToPlayer(player, OnAnimComplete);
        }
    }
    
    public void UpdateUI() {
        if (stack == null) return;

        foreach (var panel in stack) {
        	panel.CardTheme = ProfileViewModel.Instance.MyProfile.Card.Id;
            panel.Show();
        }
    } 

    public void ChangeTurnState(Player me, int turn, OKConstants.TurnState state) {
		turnState = state;
		isMyTurn = me == null ? false : me.Seat == turn;
        if (stack == null) return;

		// This only clears dragging. Cards become draggable again only when Initialize rebuilds
		// them or AddCard adds them.
		if (turnState != OKConstants.TurnState.CardDraw || !isMyTurn) {
			foreach (var panel in stack) {
        		panel.IsDraggable = false;
            }
        }
	}
    public void OnDrop(PointerEventData eventData) {
        if (OnCardDropped != null) {
            // The card argument is null; the callback gets only this pile as the target validator.
            OnCardDropped(null, this);
        }
    }
    public bool Validate(Player me, int turn, OKConstants.TurnState state, OKConstants.CardOrigin dragOrigin, Deck myDeck) {
        if (Type != OKConstants.SideType.Throwable) {
            return false;
        }
        if (me.Seat != turn) {
            return false;
        }
        if (state != OKConstants.TurnState.CardThrow) {
            return false;
        }
        // A card dragged from a side pile cannot be dropped onto this one.
        if (dragOrigin == OKConstants.CardOrigin.Side) {
            return false;
        }
        return true;
    }

    public void HandleCardDrop(CardPanel card, OKConstants.CardOrigin origin, Action OnAnimComplete) {
        AddCard(card.GetCard());
    }

    public void ShowCards() {
		if (stack == null) return;
        viewPanel = Instantiate(ViewCardsPanel);
        // Up to 5 cards uses the card count as the constraint, 6 to 10 uses 5, and more uses 10.
        // For example, 7 cards give 5 and 12 give 10.
        viewPanel.GetComponent<GridLayoutGroup>().constraintCount = stack.Count <= 5 ? stack.Count : (stack.Count <= 10 ? 5 : 10);
        viewPanel.SetParent(gameObject.transform, false);


        foreach (var panel in stack) {
            var p = Instantiate(CardPanel);
		    p.Initialize(panel.GetCard());
            p.transform.SetParent(viewPanel, false); 

            // The view moves under the scene object named Canvas, keeping its world position, and
            // sits at sibling index 5 among that canvas's children.
            var canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            viewPanel.SetParent(canvas.transform, true);
            viewPanel.SetSiblingIndex(5);
            
            viewPanel.gameObject.SetActive(true);
        }
    }

    void Update () {
		// Any left mouse press anywhere closes an open card view.
		if (Input.GetMouseButtonDown(0) 
			&& viewPanel != null) {
			Destroy(viewPanel.gameObject);
			viewPanel = null;
		}
	}

    public bool ContainsPoint(Vector2 pos) {
        return RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(), pos);
    }

    public void ShowViewCardsButton() {
        ShowCardsButton.gameObject.SetActive(true);
    }

    public void HideViewCardsButton() {
        ShowCardsButton.gameObject.SetActive(false);
    }
}

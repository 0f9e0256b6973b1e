using EvleTra;

using System;

using UnityEngine;
using UnityEngine.EventSystems;



namespace Assets.Scripts.Model
{
	/// <summary>
	/// Interface component responsible for validating drop rules given a type of card
	/// and state of the game
	/// </summary>
	public interface IDropRuleValidator : IDropHandler
	{
		/// <summary>
		/// Validates the specified card against our rule(s)
		/// </summary>
		/// <returns><c>true</c>, if card is valid, <c>false</c> otherwise.</returns>
		/// <param name="me">The player the card was dragged from. Used for location of card only.</param>
		/// <param name="turn">Turn number.</param>
		/// <param name="state">State of the game.</param>
		/// <param name="dragOrigin">Drag origin to provide context for the dragged card.</param>
		bool Validate(Player me, int turn, OKConstants.TurnState state, OKConstants.CardOrigin dragOrigin, Deck myDeck);

		/// <summary>
		/// Allows components to animate, play sound, etc. once a card has been validated.
		/// </summary>
		/// <param name="card">Card.</param>
		/// <param name="origin">Origin.</param>
		void HandleCardDrop(CardPanel card, OKConstants.CardOrigin origin, Action OnAnimComplete);

		/// <summary>
		/// Write-only callback the validator invokes after a drop, passing the card and itself.
		/// </summary>
		Action<CardPanel, IDropRuleValidator> OnCardDropped { set;}

		/// <summary>
		/// DropZone identifies the target kind, while Zone is the scene object receiving drops.
		/// </summary>
		OKConstants.DropZone DropZone { get;}
		GameObject Zone { get; }
	}
}

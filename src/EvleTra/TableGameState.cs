/*
 * Snapshot of a table's game state: the turn, the deck card count, the update time, the cards on
 * each side, the visible deck and the local hand. Deck is always an array. TableSides and Hand
 * stay null when their keys are absent.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class TableGameState
    {
        public TableGameState(JToken gameState)
        {
            this.Turn = gameState.Value<int>("turn");
            this.DeckCardCount = gameState.Value<int>("deck_card_count");
            // updated_at goes through TransformLong rather than a plain Value<long>.
            this.UpdatedAt = SharedTransformers.TransformLong(gameState.Value<JValue>("updated_at"));
            // sides is optional; without it TableSides stays null.
            if (gameState.Value<JObject>("sides") != null)
            {
                this.TableSides = new TableSides(gameState.Value<JObject>("sides"));
            }
            // A missing deck becomes an empty array.
            JArray deck = gameState.Value<JArray>("deck");
            if (deck == null)
            {
                this.Deck = new Card[0];
            }
            else
            {
                this.Deck = new Card[deck.Count];
                for (int i = 0; i < deck.Count; i++)
                {
                    Deck[i] = new Card(deck[i]);
                }
            }
            // Unlike Deck, a missing hand leaves Hand null, so readers must check it.
            JArray hand = gameState.Value<JArray>("hand");
            if (hand != null)
            {
                Hand = new Card[hand.Count];
                for (int i = 0; i < hand.Count; i++)
                {
                    Hand[i] = new Card(hand[i]);
                }
            }
        }

        public int Turn { get; set; }
        public TableSides TableSides { get; set; }
        public Card[] Hand { get; set; }
        public Card[] Deck { get; set; }
        public int DeckCardCount { get; set; }
        public long UpdatedAt { get; set; }
    }
}

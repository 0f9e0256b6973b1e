/*
 * Parses the next-turn event. It has the same fields as the next-move payload plus the turn number
 * and an updated_at time. Deck is always an array, empty when the key is absent.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class NextTurnData
    {
        public NextTurnData(JToken nextTurnData)
        {
            Seat = nextTurnData.Value<int>("seat");
            Turn = nextTurnData.Value<int>("turn");
            CommandType = SharedTransformers.TransformCommandType(nextTurnData.Value<string>("type"));
            Card = SharedTransformers.TransformUndefinedToBaseModel<Card>(nextTurnData.Value<JToken>("card"));
            DeckCardCount = nextTurnData.Value<int>("deck_card_count");
            // Read with a plain Value<long>, unlike TableGameState, which sends updated_at through
            // SharedTransformers.TransformLong.
            UpdatedAt = nextTurnData.Value<long>("updated_at");

            // Missing deck means an empty array, so Deck.Length is safe to read.
            JArray deck = nextTurnData.Value<JArray>("deck");
            if (deck == null)
            {
                Deck = new Card[0];
            }
            else
            {
                Deck = new Card[deck.Count];
                for (int i = 0; i < deck.Count; i++)
                {
                    Deck[i] = new Card(deck[i]);
                }
            }
        }

        public int Seat { get; set; }
        public OKConstants.PlayCommandType CommandType { get; set; }
        public int Turn { get; set; }
        public Card Card { get; set; }
        public Card[] Deck { get; set; }
        public int DeckCardCount { get; set; }
        public long UpdatedAt { get; set; }
    }
}

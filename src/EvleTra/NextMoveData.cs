/*
 * Parses the next-move event: the acting seat, the command type, the card involved, the deck card
 * count and the visible deck. Deck is never null.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class NextMoveData
    {
        public NextMoveData(JToken nextMoveData)
        {
            Seat = nextMoveData.Value<int>("seat");
            CommandType = SharedTransformers.TransformCommandType(nextMoveData.Value<string>("type"));
            // The card goes through the SharedTransformers helper rather than a direct Card
            // constructor.
            Card = SharedTransformers.TransformUndefinedToBaseModel<Card>(nextMoveData.Value<JToken>("card"));
            DeckCardCount = nextMoveData.Value<int>("deck_card_count");

            // A missing deck becomes an empty array; otherwise each element is parsed in order.
            JArray deck = nextMoveData.Value<JArray>("deck");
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
        public Card Card { get; set; }
        public Card[] Deck { get; set; }
        public int DeckCardCount { get; set; }
    }
}

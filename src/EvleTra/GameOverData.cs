/*
 * Holds the end-of-game payload for one seat: the player, result, vault, pot, last card, the
 * remaining deck and the sets of paired cards. Scalar keys that are missing fall back to 0 or
 * false. Deck is never null, while PairedHand is only filled when the payload has it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class GameOverData
    {
        public GameOverData()
        {

        }

        /// <summary>
        /// The player and pot objects are always constructed, so the payload is expected to carry
        /// them.
        /// </summary>
        public GameOverData(JToken gameOverData)
        {
            Seat = gameOverData.Value<int>("seat");
            Player = new Player(gameOverData.Value<JToken>("player"));
            Turn = gameOverData.Value<int>("turn");
            Result = gameOverData.Value<int>("result");
            Vault = gameOverData.Value<int>("vault");
            Pot = new Pot(gameOverData.Value<JToken>("pot"));
            CommandType = SharedTransformers.TransformCommandType(gameOverData.Value<string>("type"));
            PotTaken = gameOverData.Value<bool>("pot_taken");
            // card, status and cruse_value go through SharedTransformers helpers rather than plain
            // Value calls, so they are converted by those helpers' rules.
            Card = SharedTransformers.TransformUndefinedToBaseModel<Card>(gameOverData.Value<JToken>("card"));
            Status = SharedTransformers.TransformStatus(gameOverData.Value<string>("status"));
            CruseValue = SharedTransformers.TransformLong(gameOverData.Value<JValue>("cruse_value"));

            // A missing deck gives an empty array, so callers can read Deck.Length without a null
            // check.
            JArray deck = gameOverData.Value<JArray>("deck");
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
            // paired_hand is an array of arrays; when the transformed value is null, PairedHand
            // stays null.
            JArray pairedHand = SharedTransformers.TransformUndefined<JArray>(gameOverData.Value<JToken>("paired_hand"));
            if (pairedHand != null)
            {
                PairedHand = new Card[pairedHand.Count][];
                for (int i = 0; i < pairedHand.Count; i++)
                {
                    // Each inner array must itself be a JSON array, or this cast throws; an inner
                    // array like [c1, c2, c3] becomes a Card[3].
                    JArray cardSet = (JArray)pairedHand[i];
                    Card[] takenCards = new Card[cardSet.Count];
                    for (int q = 0; q < cardSet.Count; q++)
                    {
                        takenCards[q] = new Card(cardSet[q]);
                    }
                    PairedHand[i] = takenCards;
                }
            }
        }

        public int Seat { get; set; }
        public Player Player { get; set; }
        public OKConstants.PlayCommandType CommandType { get; set; }
        public int Turn { get; set; }
        public Card Card { get; set; }
        public Card[] Deck { get; set; }
        public int Status { get; set; }
        public int Result { get; set; }
        public int Vault { get; set; }
        public Pot Pot { get; set; }
        public bool PotTaken { get; set; }

        public Card[][] PairedHand { get; set; }
        public long CruseValue { get; set; }
    }
}

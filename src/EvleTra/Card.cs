/*
 * Card models one game tile that is read from JSON and written back by ToObject under the same
 * "type" and "value" keys. Map serves both the JToken constructor and SetData, so a new card and a
 * reused one are filled the same way. Equals, Key and ToString all depend on type and value alone.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class Card : BaseModel
    {
        [JsonProperty("Type")] public OKConstants.CardType CardType;
        [JsonProperty("value")] public int CardValue;

        public int Index;
        public bool IsUsed;
        public bool WasJoker;
        public bool IsReversed;

        public Card()
        {
        }

        public Card(JToken cardDataJT)
        {
            Map(cardDataJT);
        }

        /// <summary>
        /// Key is ToString, so cards that are equal under Equals share a key.
        /// </summary>
        public string Key()
        {
            return ToString();
        }

        public override void SetData(JToken cardDataJT)
        {
            Map(cardDataJT);
        }

        private void Map(JToken cardDataJT)
        {
            JObject cardObject = cardDataJT.Value<JObject>();
            CardType = (OKConstants.CardType)cardDataJT.Value<int>("type");
            CardValue = cardObject.Value<int>("value");
        }

        public JObject ToObject()
        {
            var obj = new JObject();
            obj.Add("type", (int)CardType);
            obj.Add("value", CardValue);
            return obj;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Card))
            {
                return false;
            }

            Card card = (Card)obj;
            // Index, IsUsed, WasJoker and IsReversed play no part in equality.
            return card.CardType == CardType && card.CardValue == CardValue;
        }

        public override string ToString()
        {
            return CardType.ToString() + "-" + CardValue;
        }

        /// <summary>
        /// Index is not copied, so a clone starts with Index 0.
        /// </summary>
        public Card Clone()
        {
            return new Card
            {
                CardType = CardType,
                CardValue = CardValue,
                IsUsed = IsUsed,
                WasJoker = WasJoker,
                IsReversed = IsReversed
            };
        }
    }
}

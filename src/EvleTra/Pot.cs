/*
 * Pot reads a pot's type, value and optional breaker profile from JSON, and GetPotTitle gives its
 * display title.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class Pot : BaseModel
    {
        public Pot()
        {
        }

        public Pot(JToken potData)
        {
            Map(potData);
        }

        public OKConstants.PotType Type
        {
            get; set;
        }

        public int Value
        {
            get; set;
        }

        public Profile Breaker
        {
            get; set;
        }

        public override void SetData(JToken potData)
        {
            Map(potData);
        }

        private void Map(JToken potData)
        {
            Type = (OKConstants.PotType)potData.Value<int>("type");
            Value = potData.Value<int>("value");
            JToken jt = potData.Value<JToken>("profile");
            // Breaker is set only when "profile" is present, so a SetData call without that key
            // keeps the previous Breaker.
            if (jt != null)
            {
                Breaker = new Profile(jt);
            }
        }

        public string GetPotTitle()
        {
            switch (Type)
            {
                case OKConstants.PotType.L1:
                    return "KÜÇÜK ÇANAK";
                case OKConstants.PotType.L2:
                    return "ORTA ÇANAK";
                case OKConstants.PotType.L3:
                    return "BÜYÜK ÇANAK";
            }

            // Any type other than L1, L2 or L3 returns null, so callers must handle a missing
            // title.
            return null;
        }
    }
}

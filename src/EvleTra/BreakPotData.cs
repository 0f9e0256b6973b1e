using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Rewards of a broken pot and the pot's type. A bare JSON array of rewards carries no type.
    /// </summary>
    public class BreakPotData
    {
        public BreakPotData(JToken data)
        {
            JArray rewards;
            if (data is JArray)
            {
                rewards = (JArray)data;
            }
            else
            {
                PotType = (OKConstants.PotType)SharedTransformers.TransformUndefined<int>(data.Value<JToken>("pot_type"));
                rewards = data.Value<JArray>("rewards") ?? new JArray();
            }
            Rewards = new PotRewardData[rewards.Count];
            for (int i = 0; i < rewards.Count; i++)
            {
                Rewards[i] = new PotRewardData(rewards[i]);
            }
        }

        public PotRewardData[] Rewards { get; set; }
        public OKConstants.PotType PotType { get; set; }
    }
}

using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// One day of the daily bonus: a login bonus, a time online (Limit in seconds) or a number of
    /// games (Limit in games). State is the 1-based chest shown for it. The flags and Completed
    /// are set by DailyBonusData.
    /// </summary>
    public class DailyBonusState
    {
        public DailyBonusState(JToken data)
        {
            Type = SharedTransformers.TransformStateType(data.Value<string>("type"));
            Limit = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("limit"));
            State = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("state"));
        }

        public OKConstants.DBStateType Type { get; set; }
        public int Limit { get; set; }
        public int Completed { get; set; }
        public int State { get; set; }
        public bool IsClaimed { get; set; }
        public bool IsActive { get; set; }
        public bool IsCurrent { get; set; }
    }
}

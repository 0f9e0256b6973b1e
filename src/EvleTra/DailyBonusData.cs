using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Daily bonus progress. CurrentState counts the completed states and indexes the state in
    /// progress; ClaimedUntil - 1 is the index of the first state not yet claimed. Each state's
    /// claimed, active (ready to claim) and current flags are set here from those two numbers.
    /// </summary>
    public class DailyBonusData
    {
        public DailyBonusData(JToken data)
        {
            ClaimedUntil = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("claimed_until"));
            CurrentState = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("current_state"));
            NextStateCompleted = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("next_state_completed"));
            States = new List<DailyBonusState>();
            JArray states = data.Value<JArray>("states");
            if (states != null)
            {
                for (int i = 0; i < states.Count; i++)
                {
                    DailyBonusState state = new DailyBonusState(states[i]);
                    state.IsClaimed = i < ClaimedUntil - 1;
                    state.IsActive = !state.IsClaimed && i < CurrentState;
                    state.IsCurrent = i == CurrentState;
                    if (state.IsCurrent)
                    {
                        state.Completed = NextStateCompleted;
                    }
                    States.Add(state);
                }
            }
        }

        public int ClaimedUntil { get; set; }
        public int CurrentState { get; set; }
        public int NextStateCompleted { get; set; }
        public List<DailyBonusState> States { get; set; }
    }
}

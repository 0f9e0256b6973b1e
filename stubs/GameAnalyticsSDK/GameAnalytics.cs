// Stand-in for the GameAnalytics SDK: the five calls the game makes, recorded in memory, sent nowhere.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Records each event as one line ("kind:field:field..."), oldest first, in Events.
    /// </summary>
    public static class GameAnalytics
    {
        private static readonly List<string> events = new List<string>();

        public static IList<string> Events
        {
            get
            {
                lock (events)
                {
                    return events.ToArray();
                }
            }
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // The receipt and signature are dropped. The SDK passes them on for purchase
            // validation, so no receipt is checked here.
            Record("business", currency, amount.ToString(CultureInfo.InvariantCulture), itemType, itemId, cartType);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("resource", flowType.ToString(), currency, amount.ToString(CultureInfo.InvariantCulture), itemType, itemId);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Record("progression", progressionStatus.ToString(), progression01);
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("design", eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("design", eventName, eventValue.ToString(CultureInfo.InvariantCulture));
        }

        private static void Record(params string[] parts)
        {
            lock (events)
            {
                events.Add(string.Join(":", parts));
            }
        }
    }
}

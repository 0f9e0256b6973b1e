/*
 * Forwards game events to the GameAnalytics SDK. Purchases go out as Google Play business events,
 * and coin or gem gains and spends go out as resource events with the type mapped to a label.
 * Games are reported as progression start, fail or complete under a table name, and named design
 * events can carry an optional value.
 */
using GameAnalyticsSDK;
using EvleTra;
using Assets.Scripts.BaseObjects;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameAnalyticsManager : Singleton<GameAnalyticsManager>
{
    private GameAnalyticsManager()
    {
    }
    public void Destroy()
    {
    }
    public void WakeUp()
    {
    }
    void Start()
    {
        base.Start();
    }

    void Update()
    {
    }

    public void TrackPurchaseEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt = null, string signature = null)
    {
        GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, cartType, receipt, signature);
    }

    public void TrackResourceEventSource(OKConstants.TrackResourceType type, int amount, string itemType, string itemId)
    {
        // Zero or negative amounts are dropped. The flow type, not the sign, carries the
        // direction, so callers pass positive values to both Source and Sink.
        if (amount <= 0)
            return;

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, GetStringOfResourceType(type), amount, itemType, itemId);
    }

    public void TrackResourceEventSink(OKConstants.TrackResourceType type, int amount, string itemType, string itemId)
    {
        if (amount <= 0)
            return;

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, GetStringOfResourceType(type), amount, itemType, itemId);
    }

    public void TrackStartGameEvent(string table)
    {
        // The table string is the progression name, so start, fail and complete for the same table
        // should use the same string.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, table);
    }

    public void TrackFailedGameEvent(string table)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, table);
    }

    public void TrackCompleteGameEvent(string table)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, table);
    }

    public void TrackDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public void TrackDesignEvent(string eventName, float eventVal)
    {
        GameAnalytics.NewDesignEvent(eventName, eventVal);
    }

    public void TrackErrorEvent()
    {
    }

    private string GetStringOfResourceType(OKConstants.TrackResourceType type)
    {
        if (type == OKConstants.TrackResourceType.Gem)
            return "Gem";
        if (type == OKConstants.TrackResourceType.Coin)
            return "Coin";
        // Any type other than Gem or Coin is reported under this fixed label instead of failing.
        return "UndefinedResourceType";
    }
}

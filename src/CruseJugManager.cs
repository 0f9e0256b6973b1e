/*
 * Keeps the latest cruse and jug data and republishes it as a CruseJugDataReady notification
 * whenever it changes. WakeUp subscribes to ProfileReceived, and when that arrives
 * StartFetchingCruseJugValues subscribes to the room, break and data notifications and starts a
 * stopwatch; from then on Update asks WSAPI for fresh data every few seconds. A
 * CruseJugDataRecieved notification replaces the stored object, while room changes and break
 * events patch single fields of it, but only once a first data notification has been stored. Break
 * events also show a Turkish info message when the game scene is current.
 */
using UnityEngine;
using EvleTra;
using Assets.Scripts.BaseObjects;

public class CruseJugManager : Singleton<CruseJugManager> {
    /// <summary>
    /// Null until the first CruseJugDataRecieved notification; GetData returns it as is, so callers
    /// can get null.
    /// </summary>
    private CruseJugData CruseJugData;
    private System.Diagnostics.Stopwatch Timer;
	/// <summary>
	/// Compared with Elapsed.Seconds in Update.
	/// </summary>
	int UpdateInterval = 5;

	void Awake()
	{
		Timer = new System.Diagnostics.Stopwatch();
	}

	void Start()
	{
		base.Start ();

	}

	public void Update()
	{
		if (Timer != null && Timer.IsRunning)
		{

			// Elapsed.Seconds is the whole-seconds part, so with UpdateInterval 5 a fetch fires
			// once 6 seconds have passed. The timer restarts before the request, so the first
			// fetch also waits those 6 seconds after fetching starts.
			if (Timer.Elapsed.Seconds > UpdateInterval)
			{
				Timer.Reset();
				Timer.Start();
				GetCruseJugData();
			}
		}
	}

	public void StartFetchingCruseJugValues(EvleTra.Notification notification)
	{
		// These four subscriptions are made again each time a ProfileReceived notification reaches
		// this method.
		subscribeToNotificationWithSelector(OKConstants.NotificationType.JoinedRoom, RoomChanged);
		subscribeToNotificationWithSelector(OKConstants.NotificationType.CruseBroken, CruseBroken);
		subscribeToNotificationWithSelector(OKConstants.NotificationType.JugBroken, JugBroken);
		subscribeToNotificationWithSelector(OKConstants.NotificationType.CruseJugDataRecieved, CruseJugDataReceived);

		// A repeated profile zeroes a running timer, so the fetch interval starts over instead of
		// keeping its count.
		if (Timer.IsRunning)
		{
			Timer.Reset();
		}

		Timer.Start();
	}

	public void RoomChanged(EvleTra.Notification notification)
	{
	   var room = (Room)notification.Data;
       // Before the first data arrives there is nothing to update; that data brings the jug.
       if (this.CruseJugData == null)
       {
           return;
       }
       this.CruseJugData.Jug  = room.Jug;
       this.CruseJugData.LastJug  = room.LastJug;

	   // The stored object itself is posted, so every listener sees the same instance that later
	   // events patch.
	   Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.CruseJugDataReady, this.CruseJugData);

	}

	public void CruseBroken(Notification notification)
	{
		var cruse = (CruseData)notification.Data;
		// Before the first data arrives only the message below is shown; that data brings the cruse.
		if (this.CruseJugData != null)
		{
			this.CruseJugData.Cruse  = cruse;
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.CruseJugDataReady, this.CruseJugData);
		}
		// The stored data is patched in any scene, but the message only in the game scene; it is
		// built even before any data arrives, so the notification must carry a cruse with a
		// profile.
		if (Assets.Scripts.BaseObjects.Singleton<SceneManager>.Instance.currentScene == "GameScene")
		{
			var message = cruse.Profile.Name + " küpü kırdı.";
			Assets.Scripts.BaseObjects.Singleton<InfoMessageManager>.Instance.DisplayInfoMessage(message, OKConstants.InfoMessageType.JugCruseBroken, null);
		}
	}

	public void JugBroken(Notification notification)
	{
		var jug = (Jug)notification.Data;
		if (this.CruseJugData != null)
		{
			this.CruseJugData.Jug  = jug;
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.CruseJugDataReady, this.CruseJugData);
		}
		if (Assets.Scripts.BaseObjects.Singleton<SceneManager>.Instance.currentScene == "GameScene")
		{
			var message = jug.Profile.Name + " çömleği kırdı.";
			Assets.Scripts.BaseObjects.Singleton<InfoMessageManager>.Instance.DisplayInfoMessage(message, OKConstants.InfoMessageType.JugCruseBroken, null);
		}
	}

	public void CruseJugDataReceived(Notification notification)
	{
		// Replaces the stored data outright, including fields that room or break events patched
		// earlier.
		this.CruseJugData = (CruseJugData)notification.Data;
		Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.CruseJugDataReady, this.CruseJugData);
	}



    private CruseJugManager() { }

    public void GetCruseJugData()
    {
          Assets.Scripts.BaseObjects.Singleton<WSAPI>.Instance.GetCruseJugData();
    }

    public void WakeUp()
    {
		// Entry point of the chain: nothing is fetched until a ProfileReceived notification
		// arrives.
		this.subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileReceived, StartFetchingCruseJugValues);
    }

    public CruseJugData GetData()
    {
        return this.CruseJugData;
    }
}

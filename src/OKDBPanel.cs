/*
 * Drives the daily bonus button, whose label shows matches left, a countdown, or a claimable
 * state, and opens a popup with bonus data. Start subscribes to bonus-change, disconnect and login
 * notifications and wires the button to call WSAPI.Instance.GetDailyBonus. DailyBonusChanged reads
 * DailyBonusManager, updates label, sprite and visibility, and shows the popup. Update runs the
 * countdown for time-based states. isDBClicked ties a click to the next bonus update, and
 * isSocketConnected pauses the countdown from a disconnect until the next bonus update.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using EvleTra;
using Assets.Scripts.BaseObjects;

public class OKDBPanel : TELSAREXBaseMonoBehaviour {
    
    public DBPopup	Popup;

    public Text 	StateLabel;
    public Button	StateButton;		

    private OKConstants.DBStateType type;
    /// <summary>
    /// Seconds since 1970 at which the current time state ends, compared against the local clock in
    /// Update.
    /// </summary>
    private double endsAt;
    private int completed;
    private int total;
    private bool isActive = false;

    private bool isDailyBonusComplete = false;

    private bool isClaimClicked = false;

    /// <summary>
    /// Set by a click and cleared only when a popup is shown, so a click opens the next popup that
    /// carries data even when the bonus is inactive.
    /// </summary>
    private bool isDBClicked = false;

    private bool isSocketConnected = true;

    private DateTime EPOCH_DATE = new DateTime (1970, 1, 1);

    private void Start ()
	{

		subscribeToNotificationWithSelector(OKConstants.NotificationType.DailyBonusChanged, DailyBonusChanged);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.SocketDisconnected, SocketDisconnected);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.LoggedIn, LoggedIn);

        if (StateButton != null) 
		{
			StateButton.onClick.AddListener (() => {

                isDBClicked = true;
				WSAPI.Instance.GetDailyBonus ();
			});
		}

        // With the manager not yet initialized there is nothing to read; the panel waits for the
        // next DailyBonusChanged notification.
        if (!DailyBonusManager.Instance.IsInitialized)
        {
            return;    
        }
        DailyBonusChanged (null);
	}

    private void LoggedIn(Notification obj)
    {
        WSAPI.Instance.GetDailyBonus();
    }

    private void SocketDisconnected(Notification obj)
    {
        this.isSocketConnected = false;
    }

    private void DailyBonusChanged(Notification not)
	{

        DailyBonusData data = null;

        if (not != null)
        {
            data = (DailyBonusData)not.Data;
        }

        isDailyBonusComplete = DailyBonusManager.Instance.IsDailyBonusComplete;
        isActive = DailyBonusManager.Instance.IsActive; 
        // A finished but still claimable bonus stays visible; only a finished, inactive one hides
        // the panel.
        if (isDailyBonusComplete)
        {
            if (!isActive)
            {
                this.gameObject.SetActive(false);
            }
            
        }
        else
        {
            type = DailyBonusManager.Instance.NextState.Type;
            endsAt = DailyBonusManager.Instance.NextStateEndsAt; 
            completed = DailyBonusManager.Instance.NextStateComplete;
            total = DailyBonusManager.Instance.NextStateTotal;

            if (type == OKConstants.DBStateType.MatchCount)
            {
                StateLabel.text = (total - completed) + " oyun";
            }
        }

        


        if (isActive)
			{
				
				if (StateButton != null) {
					StateLabel.text = "ÖDÜL";
					StateButton.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("bonus_active");
				}
			} else {
				if (StateButton != null) {
					StateButton.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("bonus_passive");
				}

			}

        if (Popup != null)
        {
            if (isDBClicked || isActive)
            {
                // The call from Start passes null, so it never opens the popup.
                if (data != null)
                {
                    Popup.SetData(data);
                    Popup.Show();
                    isDBClicked = false;
                }
            }
        }
        // Any bonus update lets the countdown in Update resume after a disconnect.
        this.isSocketConnected = true;

    }

    private void Update ()
    {
        if (!isSocketConnected)
        {
            return;
        }

        if (type != OKConstants.DBStateType.Time)
		{
			return;
		}

		// endsAt is in seconds since 1970 on the local clock (DailyBonusManager adds the time left
		// to DateTime.Now), so both sides count the same clock whatever the time zone.
		double remaining = endsAt - Math.Floor ((DateTime.Now - EPOCH_DATE).TotalSeconds);

		if (remaining > 0) 
		{
			// Whole hours are not shown: 3725 seconds left leaves 125 after % 3600, displayed as
			// 02:05.
			double min = Math.Floor((remaining%3600) / 60);
            double sec = Math.Floor((remaining % 3600) % 60);

			StateLabel.text = min.ToString ("00") + ":" + sec.ToString ("00");

		} else {
			
			// Once the countdown runs out the button switches to the claimable look locally, with
			// no notification; this repeats every frame while type stays Time.
			isActive = true;
			if (StateButton != null) {
				StateButton.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("bonus_active");
				StateLabel.text = "ÖDÜL";
			}
		}
	}

}

/*
 * Tracks daily bonus progress from server data and drives its popup. Awake subscribes to the
 * game-over, bonus-received and bonus-claimed notifications, and both Start and every game over
 * ask WSAPI for fresh bonus data. Each received payload recomputes whether a claim is pending and
 * what the next state requires, marks the manager initialized, posts DailyBonusChanged, and fills
 * the popup if one is assigned, showing it when a claim is pending. A claim that carries at least
 * one reward clears the active flag and posts DailyBonusChanged without a payload.
 */
using UnityEngine;
using EvleTra;
using Assets.Scripts.BaseObjects;
using System;
namespace EvleTra
{
    public class DailyBonusManager : Singleton<DailyBonusManager>
    {

        public DBPopup Popup;
        private DailyBonusData DailyBonus;
        /// <summary>
        /// Origin used to express NextStateEndsAt as seconds since 1970.
        /// </summary>
        private DateTime EPOCH_DATE = new DateTime(1970, 1, 1);

        private DailyBonusManager()
        { }

        public bool IsDailyBonusComplete { get; set; }
        public DailyBonusState NextState { get; set; }
        public int NextStateTotal { get; set; }
        public int NextStateComplete { get; set; }
        public double NextStateEndsAt { get; set; }

        public bool IsActive { get; set; }
        public bool IsInitialized { get; set; }

        public void WakeUp()
        {
        }

        private void Awake()
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.GameOver, this.GameOverReceived);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.DailyBonusReceived, this.DailyBonusReceived);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.DailyBonusClaimed, this.Claimed);

        }

        private void Start()
        {
            // Awake has already subscribed to the bonus notifications by the time this first
            // request goes out.
            Assets.Scripts.BaseObjects.Singleton<WSAPI>.Instance.GetDailyBonus();
        }

        private void GameOverReceived(EvleTra.Notification obj)
        {
            Assets.Scripts.BaseObjects.Singleton<WSAPI>.Instance.GetDailyBonus();
        }

        private void Claimed(EvleTra.Notification not)
        {
            var claimData = (ClaimData)not.Data;
            // A claim with no rewards changes no state and posts nothing.
            if (claimData.Rewards.Count > 0)
            {
                IsActive = false;
                Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.DailyBonusChanged);
            }

        }

        private void DailyBonusReceived(EvleTra.Notification not)
        {
            this.DailyBonus = (DailyBonusData)not.Data;

            // Pending while claims have not passed the current state: ClaimedUntil 2 with
            // CurrentState 2 gives true, and ClaimedUntil 3 with CurrentState 2 gives false.
            IsActive = DailyBonus.ClaimedUntil <= DailyBonus.CurrentState;

            // A CurrentState equal to the number of states means every state is passed; this check
            // also keeps the indexing below in range.
            if (DailyBonus.CurrentState == DailyBonus.States.Count)
            {
                IsDailyBonusComplete = true;
            }
            else
            {
                NextState = DailyBonus.States[DailyBonus.CurrentState];

                if (NextState.Type == OKConstants.DBStateType.Time)
                {
                    // A time state becomes an absolute deadline in seconds since 1970: with Limit
                    // 3600 and 600 completed, it ends 3000 seconds from now.
                    NextStateEndsAt = (System.DateTime.Now - EPOCH_DATE).TotalSeconds + (NextState.Limit - DailyBonus.NextStateCompleted);
                }
                else
                {
                    // Other states count progress as NextStateComplete out of NextStateTotal.
                    NextStateTotal = NextState.Limit;
                    NextStateComplete = DailyBonus.NextStateCompleted;
                }
            }

            IsInitialized = true;
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.DailyBonusChanged, this.DailyBonus);

            if (Popup != null)
            {
                Popup.SetData(this.DailyBonus);
                // The popup always receives the new data but is shown only while a claim is
                // pending.
                if (IsActive)
                {
                    Popup.Show();
                }
            }


        }

    }
}

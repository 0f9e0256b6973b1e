/*
 * Holds the state of the seven-day daily bonus as public properties and a popup reference; it
 * declares no methods of its own.
 */
using UnityEngine;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.APIs;

namespace EvleTra
{
    public class SevenDayManager : Singleton<SevenDayManager>
    {
        public SevenDayPupop Popup;
        public bool IsDailyBonusComplete { get; set; }

        public DailyBonusState NextState { get; set; }

        public int NextStateTotal { get; set; }

        public int NextStateComplete { get; set; }

        public double NextStateEndsAt { get; set; }

        public bool IsActive { get; set; }

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Private and never assigned here, so it stays null unless set by code elsewhere in this
        /// class.
        /// </summary>
        private SevenDayData BonusData;
    }
}

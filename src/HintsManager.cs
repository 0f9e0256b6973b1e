/*
 * Stores one-time and counted tip flags in PlayerPrefs and shows hint panels one after another.
 * Most flags store 0 for "still show" and 1 for "seen", and a missing key means show. Two flags
 * instead count showings against a limit, and the rate popup is gated on time, scene and the last
 * game's result. Hint panels wait in a queue whose head is the one on screen; Add queues and
 * Remove shows the next panel after a one-second delay, and Pause holds back new panels until
 * Resume.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using UnityEngine;

public class HintsManager : Singleton<HintsManager>
{

    /// <summary>
    /// While true, Add and Remove still queue and dequeue but show nothing; panels already on
    /// screen are not hidden.
    /// </summary>
    bool isPaused = false;

    //hints
    Queue<HintsPanel> hintQueue = new Queue<HintsPanel>();

    string PotTipKey = "ShouldSeePotTipOnGameEnded";
    /// <summary>
    /// Storage is inverted: assigning true writes 0, assigning false writes 1, and the getter
    /// treats only 0 as true. The same pattern is used by the tip flags that follow, down to
    /// ShouldSeePotPanelTip.
    /// </summary>
    public bool ShouldSeePotTipOnGameEnded {
        get {
            if (PlayerPrefs.HasKey(PotTipKey))
            {
                return PlayerPrefs.GetInt(PotTipKey) == 0;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(PotTipKey, (value ? 0 : 1));
            PlayerPrefs.Save();
        }
    }

    string GoDoubleTipKey = "ShouldSeeGoDoubleTip";        
    public bool ShouldSeeGoDoubleTip {
        get {
            if (PlayerPrefs.HasKey(GoDoubleTipKey))
            {
                return PlayerPrefs.GetInt(GoDoubleTipKey) == 0;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(GoDoubleTipKey, (value ? 0 : 1));
            PlayerPrefs.Save();
        }
    }

    string DisplayingThrownCardsTipKey = "ShouldSeeDisplayingThrownCardsTip";        
    public bool ShouldSeeDisplayingThrownCardsTip {
        get {
            if (PlayerPrefs.HasKey(DisplayingThrownCardsTipKey))
            {
                return PlayerPrefs.GetInt(DisplayingThrownCardsTipKey) == 0;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(DisplayingThrownCardsTipKey, (value ? 0 : 1));
            PlayerPrefs.Save();
        }
    }

    string VIPFeaturesKey = "ShouldSeeVIPFeatures";        
    public bool ShouldSeeVIPFeatures {
        get {
            if (PlayerPrefs.HasKey(VIPFeaturesKey))
            {
                return PlayerPrefs.GetInt(VIPFeaturesKey) == 0;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(VIPFeaturesKey, (value ? 0 : 1));
            PlayerPrefs.Save();
        }
    }

    string UpgradeTipKey = "ShouldSeeUpgradeTip";        
    public bool ShouldSeeUpgradeTip {
        get {
            if (PlayerPrefs.HasKey(UpgradeTipKey))
            {
                return PlayerPrefs.GetInt(UpgradeTipKey) == 0;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(UpgradeTipKey, (value ? 0 : 1));
            PlayerPrefs.Save();
        }
    }

    string DailybonusTipKey = "ShouldSeeDailybonusTip";        
    public bool ShouldSeeDailybonusTip {
        get {
            if (PlayerPrefs.HasKey(DailybonusTipKey))
            {
                return PlayerPrefs.GetInt(DailybonusTipKey) == 0;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(DailybonusTipKey, (value ? 0 : 1));
            PlayerPrefs.Save();
        }
    }

    string PotPanelTipKey = "ShouldSeePotPanelTip";        
    public bool ShouldSeePotPanelTip {
        get {
            if (PlayerPrefs.HasKey(PotPanelTipKey))
            {
                return PlayerPrefs.GetInt(PotPanelTipKey) == 0;
            }
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(PotPanelTipKey, (value ? 0 : 1));
            PlayerPrefs.Save();
        }
    }

    string CommunityTipKey = "ShouldSeeCommunityTip";
    /// <summary>
    /// Counts showings rather than storing a flag. Any assignment, true or false, adds one, and the
    /// getter stays true for the first three; after three assignments the count is 3 and it returns
    /// false.
    /// </summary>
    public bool ShouldSeeCommunityTip {
        get {
            if (PlayerPrefs.HasKey(CommunityTipKey))
            {
                return PlayerPrefs.GetInt(CommunityTipKey) < 3;
            }
            return true;
        }
        set
        {
            if (PlayerPrefs.HasKey(CommunityTipKey))
            {
                int showedCount = PlayerPrefs.GetInt(CommunityTipKey);
                PlayerPrefs.SetInt(CommunityTipKey, (showedCount + 1));
            }
            else
            {
                PlayerPrefs.SetInt(CommunityTipKey, 1);
            }
            PlayerPrefs.Save();
        }
    }

    string PotNATipKey = "ShouldSeePotNATip";
    /// <summary>
    /// Same counting as ShouldSeeCommunityTip, with a limit of ten showings.
    /// </summary>
    public bool ShouldSeePotNATip {
        get {
            if (PlayerPrefs.HasKey(PotNATipKey))
            {
                return PlayerPrefs.GetInt(PotNATipKey) < 10;
            }
            return true;
        }
        set
        {
            if (PlayerPrefs.HasKey(PotNATipKey))
            {
                int showedCount = PlayerPrefs.GetInt(PotNATipKey);
                PlayerPrefs.SetInt(PotNATipKey, (showedCount + 1));
            }
            else
            {
                PlayerPrefs.SetInt(PotNATipKey, 1);
            }
            PlayerPrefs.Save();
        }
    }

    string RatePopupLastSeenKey = "RatePopupLastSeen";
    string UserRatedKey = "UserRatedApp";
    public bool ShouldSeeRatePopup {
        get {
            // The popup is considered only right after leaving a game scene.
            if (!Assets.Scripts.BaseObjects.Singleton<SceneManager>.Instance.FromGameScene)
            {
                return false;
            }

            // Once the user-rated key exists the popup never shows again, whatever value is
            // stored.
            if (PlayerPrefs.HasKey(UserRatedKey))
            {
                return false;
            }

            if (PlayerPrefs.HasKey(RatePopupLastSeenKey))
            {
                // Parses the string the setter writes, in the same invariant hour-precision
                // format, so minutes are lost. Example: a last view at 14:59 is stored as hour 14,
                // so at 20:01 the computed gap is 6:01 and the popup is allowed after about five
                // real hours.
                DateTime time = DateTime.ParseExact(PlayerPrefs.GetString(RatePopupLastSeenKey), "dd-MM-yyyy HH", System.Globalization.CultureInfo.InvariantCulture);

                return (DateTime.Now - time) > TimeSpan.FromHours(6) && ProfileViewModel.Instance.HasWonLastGame;
            }

            return ProfileViewModel.Instance.HasWonLastGame;
        }
        set
        {
            // Assigning false marks the app as rated for good; assigning true records the current
            // hour as the last time the popup was seen.
            if (!value)
            {
                PlayerPrefs.SetInt(UserRatedKey, 1);
            }
            else
            {
                PlayerPrefs.SetString(RatePopupLastSeenKey, DateTime.Now.ToString("dd-MM-yyyy HH", System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    string ClearedUserRatedKey = "ClearedUserRated";
    /// <summary>
    /// True until the marker key exists; any assignment writes it.
    /// </summary>
    public bool ShouldClearUserRated
    {
        get
        {
            if (PlayerPrefs.HasKey(ClearedUserRatedKey))
            {
                return false;
            }

            return true;
        }
        set
        {
            PlayerPrefs.SetInt(ClearedUserRatedKey, 1);
            PlayerPrefs.Save();
        }
    }

    public void WakeUp()
    {
    }

    public void Add(HintsPanel hint)
    {
        // The hint is queued only after a one-second delay. It is shown at once only when it is
        // the sole entry; otherwise it waits behind the panel at the head.
        LeanTween.delayedCall(1f, () =>
        {
            hintQueue.Enqueue(hint);
            if (hintQueue.Count == 1 && !isPaused)
            {
                var top = hintQueue.Peek();
                if (top != null)
                {
                    top.Show();
                }
            }

        });
    }

    public void Remove()
    {
        // The head is taken to be the hint on screen; with an empty queue nothing is scheduled.
        if (hintQueue.Count > 0)
        {
            hintQueue.Dequeue();
        }
        else
        {
            return;
        }

        LeanTween.delayedCall(1f, () =>
        {
            // After a one-second gap the next head is shown, unless paused, in which case Resume
            // shows it later.
            if (hintQueue.Count > 0 && !isPaused)
            {
                var top = hintQueue.Peek();
                if (top != null)
                {
                    top.Show();
                }
            }
        });

    }

    public void Clean()
    {
        // Drops pending entries without hiding any panel currently shown.
        hintQueue.Clear();
    }

    public void Pause () {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;

        // Resuming shows the head hint right away, unless it is already showing.
        if (hintQueue.Count > 0)
        {
            var top = hintQueue.Peek();
            // A null head is skipped but stays queued until Remove.
            if (top != null && !top.gameObject.activeInHierarchy)
            {
                top.Show();
            }
        }
    }

    public void ClearUserRateData()
    {
        // Runs only once: assigning true still writes the marker key, so ShouldClearUserRated
        // returns false afterwards and the rated key is not deleted again.
        if (ShouldClearUserRated)
        {
            PlayerPrefs.DeleteKey(UserRatedKey);
            ShouldClearUserRated = true;
        }
    }

}

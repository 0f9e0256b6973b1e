/*
 * Shows one daily-bonus entry on screen. SetData stores a DailyBonusState and the time it was set.
 * It picks the chest or the hidden image, shows the claimed overlay, chooses the mission text by
 * bonus type and fills the counter once. After that, Update ticks the countdown live, but only for
 * the current time-type bonus. Claim animates the claimed badge. SetData must run before the first
 * Update, because Update reads the stored state.
 */
using EvleTra;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DBStatePanel : MonoBehaviour
{
    public Image DBImage;
    public Image DBHidden;
    public Text MissionText;

    public GameObject CounterPanel;

    public Text CounterText;

    public Image ClaimedImage;
    public Image ClaimedOverlay;

    public Sprite[] StateChests;

    public Sprite Passive;

    private DailyBonusState dailyBonusState;
    /// <summary>
    /// Time.time at the last SetData, used by Update to measure how many seconds have passed since
    /// then.
    /// </summary>
    private float startTime;

    public void SetData(DailyBonusState dbs)
    {
        dailyBonusState = dbs;
        startTime = Time.time;
        if (dailyBonusState.IsActive || dailyBonusState.IsCurrent)
        {
            DBHidden.gameObject.SetActive(false);
            // StateChests is indexed by State - 1, so State must be between 1 and
            // StateChests.Length. State 1 uses the first sprite.
            DBImage.sprite = StateChests[dbs.State - 1];
            DBImage.gameObject.SetActive(true);
            CounterPanel.SetActive(true);
            MissionText.gameObject.SetActive(true);
        }
        else
        {
            DBImage.gameObject.SetActive(false);
            DBHidden.gameObject.SetActive(true);
            CounterPanel.SetActive(false);
            MissionText.gameObject.SetActive(false);
        }
        // This runs after the active/current branch, so a claimed entry hides the counter and
        // mission text even if it is active or current.
        if (dailyBonusState.IsClaimed)
        {
            ClaimedImage.gameObject.SetActive(true);
            ClaimedOverlay.gameObject.SetActive(true);
            CounterPanel.SetActive(false);
            MissionText.gameObject.SetActive(false);
        }
        else
        {
            ClaimedImage.gameObject.SetActive(false);
            ClaimedOverlay.gameObject.SetActive(false);
        }

        if (dailyBonusState.IsActive)
        {
            MissionText.text = "Ödülün hazır";
        }
        else if (dailyBonusState.Type == OKConstants.DBStateType.Time)
        {
            MissionText.text = "Online kal kazan";
        }
        else if (dailyBonusState.Type == OKConstants.DBStateType.MatchCount)
        {
            MissionText.text = "Oyna kazan";
        }
        else
        {
            MissionText.text = "Login ol kazan";
        }

        SetCounter();
    }

    public void Claim()
    {
        CounterPanel.SetActive(false);
        MissionText.gameObject.SetActive(false);
        // Scale starts at zero so the tween can grow the badge to full size over one second with
        // an elastic ease.
        ClaimedImage.transform.localScale = new Vector2(0, 0);
        ClaimedImage.gameObject.SetActive(true);
        LeanTween.scale(ClaimedImage.gameObject, new Vector2(1, 1), 1).setEase(LeanTweenType.easeOutElastic);
        ClaimedOverlay.gameObject.SetActive(true);
    }

    private void SetCounter()
    {
        if (dailyBonusState.Type == OKConstants.DBStateType.Time)
        {
            // An active bonus gives Limit - Limit = 0, so it shows "00:00". Otherwise t is the
            // seconds left, e.g. Limit 600 and Completed 135 give 465, shown as "07:45". The %
            // 3600 drops whole hours, so 3725 shows as "02:05".
            float t = dailyBonusState.Limit - (dailyBonusState.IsActive ? dailyBonusState.Limit : dailyBonusState.Completed);
            if (t > 0)
            {
                var min = System.Math.Floor((t % 3600) / 60);
                var sec = System.Math.Floor((t % 3600) % 60);
                CounterText.text = $"{min.ToString("00")}:{sec.ToString("00")}";
            }
            else
            {
                CounterText.text = "00:00";
            }
        }
        else if (dailyBonusState.Type == OKConstants.DBStateType.MatchCount)
        {
            if (dailyBonusState.IsCurrent)
            {
                // Only the current entry shows the games still to play. Other entries show the
                // full Limit.
                CounterText.text = $"{dailyBonusState.Limit - dailyBonusState.Completed} oyun";
            }
            else
            {
                CounterText.text = $"{dailyBonusState.Limit} oyun";
            }
        }
        else
        {
            CounterText.text = "HOŞGELDİN";
        }
    }

    void Update()
    {
        // Any entry that is not time-type, or not current, keeps the text SetCounter gave it.
        if (dailyBonusState.Type != OKConstants.DBStateType.Time || !dailyBonusState.IsCurrent) return;

        // Completed is not refreshed here, so the seconds passed since SetData are subtracted to
        // count down locally.
        var remaining = dailyBonusState.Limit - dailyBonusState.Completed - (Time.time - startTime);
        if (remaining > 0)
        {
            var min = System.Math.Floor((remaining % 3600) / 60);
            var sec = System.Math.Floor((remaining % 3600) % 60);
            CounterText.text = $"{min.ToString("00")}:{sec.ToString("00")}";
        }
        else
        {
            CounterText.text = "ÖDÜL";
        }
    }
}

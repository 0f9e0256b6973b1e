using System;
using Assets.Scripts;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One seat at the game table: the seated player's avatar, name, coin, level, gift, double sign
/// and turn timer, or, for an empty seat, the sit or invite button. Next is the side pile this
/// seat throws on and Prev the one it draws from; GameSceneController wires both.
/// </summary>
public class PlayerGamePanel : MonoBehaviour
{
    public TELSAREXAvatarLoader Avatar;
    public Text NameText;
    public Text CoinText;
    public Text LevelText;

    public IngameGiftPanel GiftPanel;
    public Image DoubleSign;
    public Image TimerImage;

    public SitPanel SitPanel;
    public InvitePanel InvitePanel;

    public SidePanel Next { get; set; }
    public SidePanel Prev { get; set; }

    private Player player;

    private float totalTime;
    private float currentTime;
    private bool isTimerActive;

    /// <summary>
    /// An empty seat offers a sit button to a spectator and an invite button to a seated player,
    /// both only while no game is in play; the callbacks get the seat index passed here.
    /// </summary>
    public void SetData(Player player, int seat, OKConstants.GameStatus status, OKConstants.PlayerTableStatus viewerState, Action<int> onSit, Action<int> onInvite)
    {
        SetPlayer(player);

        SitPanel.gameObject.SetActive(false);
        InvitePanel.gameObject.SetActive(false);

        if (player == null && status != OKConstants.GameStatus.Inplay)
        {
            if (viewerState == OKConstants.PlayerTableStatus.Seated)
            {
                InvitePanel.SetData(seat, onInvite);
            }
            else
            {
                SitPanel.SetData(seat, onSit);
            }
        }

        DoubleSign.gameObject.SetActive(player != null && player.GoingDouble && status == OKConstants.GameStatus.Inplay);
    }

    /// <summary>
    /// The local player's own panel, which never offers a seat.
    /// </summary>
    public void SetMe(Player player, int seat)
    {
        SetPlayer(player);

        SitPanel.gameObject.SetActive(false);
        InvitePanel.gameObject.SetActive(false);
        DoubleSign.gameObject.SetActive(player != null && player.GoingDouble);
    }

    public Player GetPlayer()
    {
        return player;
    }

    /// <summary>
    /// Refreshes the texts after the seated player's coin or level changed.
    /// </summary>
    public void UpdateUI(Profile profile)
    {
        if (player == null || profile == null)
        {
            return;
        }

        NameText.text = profile.Name.ToUpperTR().Truncate(12);
        CoinText.text = profile.Coin.FormatTR();
        LevelText.text = profile.Level.ToString();
    }

    /// <summary>
    /// Counts down only while a game is in play and it is this seat's turn, from the time the turn
    /// began (Table.UpdatedAt, shifted by timestampDelta) as Deck.UpdateTimer does for the rack.
    /// </summary>
    public void UpdateTimer(GameViewModel gvm)
    {
        if (player == null || gvm.Status != OKConstants.GameStatus.Inplay || gvm.Table.Turn != player.Seat)
        {
            isTimerActive = false;
            TimerImage.gameObject.SetActive(false);
            return;
        }

        totalTime = Singleton<ConfigManager>.Instance.turnTimeInSec;
        var now = DateTime.Now - new DateTime(1970, 1, 1);
        currentTime = totalTime - (float)(now.TotalSeconds - ((double)gvm.Table.UpdatedAt + Singleton<SettingsManager>.Instance.timestampDelta));
        isTimerActive = true;
        TimerImage.fillAmount = currentTime / totalTime;
        TimerImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// The same bubble as ChatButtonScript.ShowEmote, drifting 180 units below the seat; while the
    /// game end panel shows, its larger emoji is used.
    /// </summary>
    public void ShowEmote(OKConstants.EmojiType type, bool isGameEndShowing)
    {
        Vector3 endPos = new Vector3(transform.position.x, transform.position.y - 180);
        if (!isGameEndShowing)
        {
            var emojiPanel = Instantiate(Resources.Load<EmojiPanel>("EmojiPanel"));
            emojiPanel.Type = type;
            emojiPanel.transform.position = transform.position;
            emojiPanel.Show(4);
            emojiPanel.MoveToPosition(endPos);
        }
        else
        {
            var gameEndEmoji = Instantiate(Resources.Load<GameEndEmoji>("GameEndEmoji"));
            gameEndEmoji.transform.position = transform.position;
            gameEndEmoji.Show(type);
            gameEndEmoji.MoveToPosition(endPos);
        }
    }

    private void Update()
    {
        if (!isTimerActive)
        {
            return;
        }

        if (currentTime > 0)
        {
            currentTime -= Time.deltaTime;
            TimerImage.fillAmount = currentTime / totalTime;
        }
        else
        {
            isTimerActive = false;
            TimerImage.fillAmount = 0;
            TimerImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A new occupant clears the previous one's gift before showing their own selected item.
    /// </summary>
    private void SetPlayer(Player player)
    {
        bool isNewPlayer = player == null || this.player == null || this.player.Id != player.Id;
        this.player = player;

        bool isSeated = player != null;
        Avatar.gameObject.SetActive(isSeated);
        NameText.gameObject.SetActive(isSeated);
        CoinText.gameObject.SetActive(isSeated);
        LevelText.gameObject.SetActive(isSeated);
        GiftPanel.gameObject.SetActive(isSeated);

        if (!isSeated)
        {
            Avatar.SetAvatar(null);
            isTimerActive = false;
            TimerImage.gameObject.SetActive(false);
            return;
        }

        Avatar.SetAvatar(player.Profile);
        UpdateUI(player.Profile);

        GiftPanel.UserId = player.Id;
        if (isNewPlayer)
        {
            GiftPanel.SetItem(null);
            if (player.Profile.SelectedItem != null)
            {
                GiftPanel.SetItem(player.Profile.SelectedItem);
            }
        }
    }
}

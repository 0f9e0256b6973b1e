/*
 * Shows the end-of-game screen for the winning player. SetData fills in the header, the avatar,
 * the coin, vault and pot values, the thrown card and the paired hand, then plays the opening
 * animation. Close plays the reverse animation and arms Erdem, which hides the panel, turns the
 * scene back on and raises Closed. When the pot was taken, SetupPotAnimation swaps the still pot
 * for a moving one that drops and shrinks while the winner figure pops in. Sharing goes through
 * Facebook setup when needed, and emoji sends are limited to one per second.
 */
using EvleTra;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameEndPanel : MonoBehaviour
{
    public CardPanel ThrownCard;
    public Text WinText;
    public TELSAREXAvatarLoader WinnerAvatar;
    public Image WinnerGirl, WinnerPot, WinnerPotAnimated;
    public Sprite[] PotSprites;
    public GameObject PotHintPanel;
    public CanvasGroup PotHintPanelCG;
    public Text CoinText, VaultText, PotText;
    public Deck WinnerDeck;
    public Button CloseButton;
    public GameObject ContentPanel;
    public GameObject RotatingLine;
    public Button[] EmojiBtns;
    public GameObject EmojiPanel;

    public Button ShareButton;
    /// <summary>
    /// Set from the result in SetData and cleared when the pot animation starts, so that animation
    /// plays once per result.
    /// </summary>
    private bool isPotBroken;
    private bool isMe;
    private GameOverData gameOverData;
    public Action Closed;
    /// <summary>
    /// True from Close until the next SetData. It blocks the pot animation and sharing while the
    /// reverse animation plays.
    /// </summary>
    private bool isClosing;
    /// <summary>
    /// Only Close sets this, so Erdem's teardown runs once and only after a close was asked for.
    /// </summary>
    private bool isErdem;
    /// <summary>
    /// Rich-text formats. {0} receives an amount already formatted by FormatTR.
    /// </summary>
    private string vaultFormat = "KASA: <color=#BAFE00FF>{0}</color>";
    private string potFormat = "ÇANAK: <color=#BAFE00FF>{0}</color>";
    /// <summary>
    /// Limits emoji sends. It is cleared for one second after each send.
    /// </summary>
    bool isEmojiEnabled = true;
    // Use this for initialization
    void Start()
    {
        // Animation setup
        LeanTween.moveX(PotHintPanel, PotHintPanel.transform.position.x + 10f, 1f).setLoopPingPong();
        // The ping-pong tween is set up once here. The hint panel itself is shown only when a tip
        // is due.
        PotHintPanel.SetActive(false);

        for (int i = 0; i < EmojiBtns.Length; i++)
        {
            // Buttons map to EmojiType by position, so the third button sends the enum value 2.
            // type is a fresh local in each pass, so each listener keeps its own value.
            OKConstants.EmojiType type = (OKConstants.EmojiType)i;
            EmojiBtns[i].onClick.AddListener(() =>
            {
                OnEmojiClicked(type);
            });
        }
    }
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
        // Turns the line clockwise at 11 degrees per second, scaled by frame time.
        RotatingLine.transform.Rotate(0, 0, -Time.deltaTime * 11);
    }

    public void SetData(GameOverData god)
    {
        if (god.Player.IsMe())
        {
            ShareButton.gameObject.SetActive(true);
        } else
        {
            ShareButton.gameObject.SetActive(false);
        }
        EmojiPanel.SetActive(true);

        // With a Result of -1, only the share button and the emoji panel are updated. The rest of
        // the panel keeps its earlier contents.
        if (god.Result == -1) return;
        gameOverData = god;
        isClosing = false;

        this.ClearData();
        isMe = god.Player.Profile.Id == ProfileViewModel.Instance.MyProfile.Id;

        // The share button stays visible only when both IsMe and the profile id comparison say the
        // winner is the local player.
        if (!isMe)
        {
            ShareButton.gameObject.SetActive(false);
        } 
        // The scene stays inactive until Erdem turns it back on.
        SceneManager.Instance.IsSceneActive = false;
        CloseButton.enabled = true;
        // The board theme and the large deck sprite both come from the winner's cue id, and the
        // sprite is found by the name item_large_<id>.
        WinnerDeck.BoardTheme = god.Player.Profile.Cue.Id;
        WinnerDeck.DeckImage.sprite = AssetBundleManager.Instance.GetSprite("item_large_" + god.Player.Profile.Cue.Id);
        WinnerAvatar.transform.localScale = new Vector3(1f, 1f, 1f);
         
        PotHintPanelCG.alpha = 0f;
        PotHintPanel.SetActive(false);
        gameObject.SetActive(true);
        Animator anim = GetComponent<Animator>();
        // Clearing this means a stray Erdem call during the opening animation does nothing.
        isErdem = false;
        anim.Play("GameEndAnimation");
        string text = string.Empty;
        if (god.Player.Profile.Id == ProfileViewModel.Instance.MyProfile.Id)
        {
            if (god.PotTaken)
            {
                text = "TEBRİKLER, ÇANAĞI KIRDIN!";
            } else
            {
                text = "TEBRİKLER, SEN KAZANDIN!";
            }
        }
        else if (god.PotTaken)
        {
            // Other players' names are upper-cased and cut to 12 characters before the suffix is
            // added.
            text = god.Player.Profile.Name.ToUpperTR().Truncate(12) + " ÇANAĞI KIRDI!";
        }
        else
        {
            text = god.Player.Profile.Name.ToUpperTR().Truncate(12) + " KAZANDI!";
        }
        WinText.text = text;

        WinnerAvatar.SetAvatar(god.Player.Profile); 
        CoinText.text = god.Player.Profile.Coin.FormatTR();
        VaultText.text = string.Format(vaultFormat, god.Vault.FormatTR());
        PotText.text = string.Format(potFormat, god.Pot.Value.FormatTR());

        ThrownCard.Initialize(god.Card, back: god.Player.Profile.Card.Id);

        isPotBroken = god.PotTaken;
        if (god.PotTaken)
        {
            WinnerGirl.gameObject.SetActive(false);
            // PotSprites is indexed by the pot type's enum value. The moving pot gets the same
            // sprite now, but SetupPotAnimation is what turns it on.
            WinnerPot.overrideSprite = PotSprites[(int)god.Pot.Type];
            WinnerPot.gameObject.SetActive(true);
            WinnerPotAnimated.overrideSprite = PotSprites[(int)god.Pot.Type];
        }
        else
        {
            WinnerGirl.gameObject.SetActive(true);
            WinnerPot.gameObject.SetActive(false);
            WinnerPotAnimated.gameObject.SetActive(false);
        }

        int i = 0;
        // Pairs fill TopCells from left to right, with one empty cell between pairs. A pair that
        // would reach index 13 moves to BottomCells, starting at 0. For example, three pairs of 3
        // take cells 0–2, 4–6 and 8–10, leaving i at 12. A fourth pair of 3 gives 15 >= 13, so it
        // starts at bottom cell 0.
        CardHolderPanel[] cells = WinnerDeck.TopCells;

        for(int k = 0; k<god.PairedHand.Length; k++)
        {
            Card[] pair = god.PairedHand[k];
            if (i + pair.Length >= 13)
            {
                cells = WinnerDeck.BottomCells;
                i = 0;
            }
            for (int j = 0; j < pair.Length; j++)
            {
                // Each card is a new copy of the Resources prefab CardPanel. It gets the winner's
                // card back and is sized 80 by 110.
                CardPanel card = Instantiate(Resources.Load<CardPanel>("CardPanel"));
                card.Initialize(pair[j], back: god.Player.Profile.Card.Id);
                card.transform.SetParent(cells[i].transform, false);
                card.gameObject.SetSize(80f, 110f);
                cells[i].Initialize(card, WinnerDeck);
                i++;
            }
            i++;
        }
    }
    
    public void ClearData()
    {
        WinnerDeck.ClearData();
        WinnerAvatar.SetAvatar(null);
    }

    /// <summary>
    /// Hides the moving pot at once and plays the reverse clip. Erdem deactivates the panel later.
    /// </summary>
    public void Close()
    {
        isClosing = true;
        WinnerPotAnimated.gameObject.SetActive(false);
        Animator anim = GetComponent<Animator>();
        isErdem = true;
        anim.Play("GameEndReverse");
    }

    /// <summary>
    /// Does its teardown only after Close has armed it, then disarms, so later calls do nothing
    /// until the next Close.
    /// </summary>
    public void Erdem()
    {
        if (!isErdem) return;
        isErdem = false; 
        CloseButton.enabled = false;
        if (Closed != null)
            Closed();
        SceneManager.Instance.IsSceneActive = true;
        gameObject.SetActive(false);
    }
    
    void SetupPotAnimation()
    {
        // Runs only for a taken pot that is not closing, and clears the flag so it won't run
        // twice.
        if (isPotBroken && !isClosing)
        {
            isPotBroken = false;

            // The winner figure starts at scale 0 and springs to full size after 0.6 s.
            WinnerGirl.transform.localScale = new Vector3(0, 0, 0);
            WinnerGirl.gameObject.SetActive(true);
            LeanTween.scale(WinnerGirl.gameObject, new Vector3(1f, 1f, 1f), 1f).setEase(LeanTweenType.easeOutBack).setDelay(0.6f);

            WinnerPotAnimated.transform.localScale = new Vector3(1f, 1f, 1f);
            // The moving pot takes the still pot's position and parent before the swap, so nothing
            // jumps on screen. It is then moved under ContentPanel's parent, and setting
            // Transform.parent keeps its world position.
            WinnerPotAnimated.transform.position = WinnerPot.transform.position;
            WinnerPotAnimated.transform.parent = WinnerPot.transform.parent;
            WinnerPotAnimated.gameObject.SetActive(true);
            WinnerPot.gameObject.SetActive(false);
            WinnerPotAnimated.transform.parent = ContentPanel.transform.parent;

            // The pot drops 200 units over 2 s after 0.4 s, and shrinks to zero over 2 s after 0.6
            // s.
            LeanTween.moveY(WinnerPotAnimated.gameObject, WinnerPotAnimated.transform.position.y - 200f, 2).setEase(LeanTweenType.easeInOutBack).setDelay(.4f);
            LeanTween.scale(WinnerPotAnimated.gameObject, new Vector3(0, 0, 0), 2f).setDelay(.6f)
                                                                    .setOnComplete(() => {
                                                                        if (this == null || gameObject == null || WinnerPotAnimated == null || WinnerPotAnimated.gameObject == null) return;
                                                                    });

            // The avatar grows to 1.2 times its size and back once, after 2.5 s.
            LeanTween.scale(WinnerAvatar.gameObject, new Vector3(1f, 1f, 1f) * 1.2f, 0.2f).setLoopPingPong(1).setDelay(2.5f);
            // The pot tip appears only for a local winner who is still due to see it. The flag is
            // then cleared, so it shows only once.
            if (HintsManager.Instance.ShouldSeePotTipOnGameEnded && isMe)
            {
                PotHintPanel.SetActive(true);
                LeanTween.alphaCanvas(PotHintPanelCG, 1f, 0.3f).setDelay(1.2f);
                 
                HintsManager.Instance.ShouldSeePotTipOnGameEnded = false;
            } 
        }
    }

    public void ShareClicked()
    {
        if (isClosing) return;
        // An FBId of "undefined" shows an alert instead of sharing. Otherwise the share opens
        // straight away, or once FB.Init calls DisplayShareScreen back.
        if (ProfileViewModel.Instance.MyProfile.FBId == "undefined") {
            AlertWindow.Instance().ShowAlertOk("PAYLAŞ", "Ana sayfadan Facebook hesabını bağlayarak paylaşımda bulunabilirsin", null);
        }
        else
            if (Facebook.Unity.FB.IsInitialized)
        {
            DisplayShareScreen();
        }
        else
        {
            Facebook.Unity.FB.Init(DisplayShareScreen);
        }
    }

    public void EmojiButtonClicked()
    {
        Animator anim = EmojiPanel.GetComponent<Animator>();
        float direction = anim.GetFloat("Direction");
        // A Direction of 0 (the start) or -1 becomes 1, and 1 becomes -1, so each click reverses
        // the panel's animation. Setting speed to 1 restarts an Animator that was stopped.
        anim.SetFloat("Direction", direction == 0 ? 1 : (direction == 1) ? -1 : 1);
        anim.speed = 1;
    }

    void OnEmojiClicked(OKConstants.EmojiType type)
    {
        if (isEmojiEnabled)
        {
            WSAPI.Instance.SendEmoji(type);
            isEmojiEnabled = false;
            // The coroutine turns sending back on after one second. Presses before then are
            // ignored.
            StartCoroutine(EnableButtons());
        }
    }

    IEnumerator EnableButtons()
    {
        yield return new WaitForSeconds(1f);
        isEmojiEnabled = true;
    }

    void OnEnable()
    {
        // Unity stops coroutines when an object is deactivated, so sending is turned back on here
        // in case the panel was hidden during the wait.
        isEmojiEnabled = true;
    }

    void DisplayShareScreen()
    {
        // Read from the game over data, since the pot animation clears isPotBroken once it plays.
        OKConstants.FBWallPostType type = gameOverData.PotTaken ? OKConstants.FBWallPostType.WonPot : OKConstants.FBWallPostType.Won;
        // For example, vault 500 with a taken pot of 200 sends gold 700 and pot 200. Without the
        // pot it sends gold 500 and pot 0.
        int gold = gameOverData.PotTaken ? gameOverData.Vault + gameOverData.Pot.Value : gameOverData.Vault;

        // The buttons, the hint and any emojis are hidden before ShareScreen runs.
        CleanupBeforeSS();
        StartCoroutine(FacebookManager.Instance.ShareScreen(type,
                 new System.Collections.Generic.Dictionary<string, string>() { {"gold", gold.ToString() }, {"pot", gameOverData.PotTaken ? gameOverData.Pot.Value.ToString() : "0" } }));
    }

    void CleanupBeforeSS()
    {
        ShareButton.gameObject.SetActive(false);
        EmojiPanel.SetActive(false);
        PotHintPanel.gameObject.SetActive(false);

        // Searches the whole scene, not only this panel.
        GameEndEmoji[] emojis = FindObjectsOfType<GameEndEmoji>();
        foreach(GameEndEmoji ge in emojis)
        {
            ge.gameObject.SetActive(false);
        }
    }
}

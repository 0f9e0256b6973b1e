/*
 * Drives the game through the Runner player against a server started for each test. Each test
 * seeds server state or local managers, then boots into the main scene. It sends player commands
 * such as call, click, type, key and push, and polls frames until the UI or the profile shows the
 * expected result. Boot and Seen wrap the common waits, and RunFrames with a predicate that is
 * always false just lets time pass. Server-side state is seeded and checked through server.Do, and
 * Engine.Exceptions counts taken before and after an action catch errors raised inside frames.
 */
using System;
using System.Linq;
using EvleTra;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

/// <summary>
/// The daily and 7-day bonuses, the rewarded video, jackpots, settings, toasts, hints and push
/// routing, through the player's boot against the server stand-in.
/// </summary>
public class BonusJackpotSettingsTests
{
    /// <summary>
    /// Looked up again on every use, so after Engine.Reset and a second boot it finds the new
    /// world's controller rather than the old one.
    /// </summary>
    static MainSceneController Main => UnityEngine.Object.FindObjectOfType<MainSceneController>();

    /// <summary>
    /// Boots and waits until the main scene is active, the profile has arrived and the controller
    /// exists. The extra 0.3 seconds of frames lets the frames right after startup run before the
    /// test acts.
    /// </summary>
    static Runner Boot(ServerHandle server, User user)
    {
        var player = new Runner();
        player.Boot();
        Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null && Main != null, Play.Timeout));
        player.RunFrames(() => false, TimeSpan.FromSeconds(0.3));
        return player;
    }

    /// <summary>
    /// Polls the player's screen dump each frame until it contains the text, giving false if
    /// Play.Timeout runs out first.
    /// </summary>
    static bool Seen(Runner player, string text) => player.RunFrames(() => player.Execute("screen").Contains(text), Play.Timeout);

    [Fact]
    public void ClaimingTheDailyBonusShowsOneRewardAPressAndAddsThemToTheBalance()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Deniz");
            server.Do(s =>
            {
                // 86400 is the number of seconds in a day, so this puts the bonus day at today,
                // with a completed count of 1 and a state start 300 earlier.
                user.DbDay = ServerState.Now() / 86400;
                user.DbCompletedCount = 1;
                user.DbStateStart = ServerState.Now() - 300;
            });
            Runner player = Boot(server, user);
            DBPopup popup = Main.DBPopup;
            // The popup opens by itself after boot because today's bonus is unclaimed, and its
            // button shows the claim label.
            Assert.True(player.RunFrames(() => popup.gameObject.activeInHierarchy && popup.ButtonText.text == "ÖDÜLÜ AL", Play.Timeout));
            long coins = ProfileViewModel.Instance.MyProfile.Coin;

            player.Execute("call DBPopup.ClaimClicked");
            Assert.True(player.RunFrames(() => popup.RewardCoinText.text == "100 ALTIN", Play.Timeout));
            Assert.True(popup.States[0].ClaimedImage.gameObject.activeInHierarchy);
            Assert.False(popup.States[1].ClaimedImage.gameObject.activeInHierarchy);

            // The second press claims the next reward: 100 gold, then 200 gold, so the balance
            // rises by 300 in all and the button turns to KAPAT.
            player.Execute("call DBPopup.ClaimClicked");
            Assert.True(player.RunFrames(() => popup.RewardCoinText.text == "200 ALTIN", Play.Timeout));
            Assert.Equal("KAPAT", popup.ButtonText.text);
            Assert.True(popup.States[1].ClaimedImage.gameObject.activeInHierarchy);
            Assert.Equal(coins + 300, ProfileViewModel.Instance.MyProfile.Coin);

            // With nothing left to claim, a third press only closes the popup.
            player.Execute("call DBPopup.ClaimClicked");
            Assert.True(player.RunFrames(() => !popup.gameObject.activeInHierarchy, Play.Timeout));
        }
    }

    [Fact]
    public void ADayAlreadyClaimedOpensFromTheHeaderAndOnlyCloses()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Ceren");
            server.Do(s =>
            {
                user.DbDay = ServerState.Now() / 86400;
                user.DbCompletedCount = 1;
                // DbClaimed of 1 marks today's bonus as already taken, so the popup must not open
                // by itself at boot.
                user.DbClaimed = 1;
                user.DbStateStart = ServerState.Now();
            });
            Runner player = Boot(server, user);
            DBPopup popup = Main.DBPopup;
            // Waits for the bonus manager to be ready before checking that the popup stayed
            // closed. Checked earlier, the assert could pass just because the data had not
            // arrived.
            Assert.True(player.RunFrames(() => DailyBonusManager.Instance.IsInitialized, Play.Timeout));
            Assert.False(popup.gameObject.activeInHierarchy);

            // Here the header's state button opens the popup, and its button offers only KAPAT.
            player.Execute("click OKDBPanel/StateButton");
            Assert.True(player.RunFrames(() => popup.gameObject.activeInHierarchy, Play.Timeout));
            Assert.Equal("KAPAT", popup.ButtonText.text);

            player.Execute("call DBPopup.ClaimClicked");
            Assert.True(player.RunFrames(() => !popup.gameObject.activeInHierarchy, Play.Timeout));
            // Closing must not pass through the reward panel, since no reward is given.
            Assert.False(popup.RewardPanel.activeInHierarchy);
        }
    }

    [Fact]
    public void TheSeventhDaySpinsTheSlotAndThePotItGivesOpensThePotPanel()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Selin");
            // DlbState of 6 puts the user on the seventh day: six earlier days show as claimed,
            // and index 6 holds the pot reward.
            server.Do(s => user.DlbState = 6);
            Runner player = Boot(server, user);
            SevenDayPupop popup = Main.SDayPopup;
            Assert.True(player.RunFrames(() => popup.gameObject.activeInHierarchy && popup.ButtonText.text == "ÖDÜLÜ AL", Play.Timeout));
            Assert.Equal("1 KÜÇÜK ÇANAK", popup.States[6].AmountText.text);
            Assert.Equal(6, popup.States.Count(d => d.ClaimedOverlay.gameObject.activeInHierarchy));
            int pots = ProfileViewModel.Instance.MyProfile.PotItems;

            player.Execute("call SevenDayPupop.ClaimClicked");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<PotOpenPanel>() != null, Play.Timeout));
            Assert.Equal(pots + 1, ProfileViewModel.Instance.MyProfile.PotItems);
            // Exactly one item, summed over inventory ids 5, 6 and 7, must have been granted on
            // the server, whichever of the three the slot gave.
            server.Do(s => Assert.Equal(1, new[] { 5, 6, 7 }.Sum(id => user.Inventory.TryGetValue(id, out int n) ? n : 0)));
        }
    }

    [Fact]
    public void ASecondPressOnTheSevenDayButtonClosesThePopupWithoutAnotherClaim()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Defne");
            Runner player = Boot(server, user);
            SevenDayPupop popup = Main.SDayPopup;
            Assert.True(player.RunFrames(() => popup.gameObject.activeInHierarchy && popup.ButtonText.text == "ÖDÜLÜ AL", Play.Timeout));
            long coins = ProfileViewModel.Instance.MyProfile.Coin;

            // Two presses in a row: the first claims and the second must only close. The balance
            // therefore rises once, by 500, and the server state ends at 1.
            player.Execute("call SevenDayPupop.ClaimClicked");
            player.Execute("call SevenDayPupop.ClaimClicked");
            Assert.True(player.RunFrames(() => !popup.gameObject.activeInHierarchy, Play.Timeout));
            Assert.True(player.RunFrames(() => ProfileViewModel.Instance.MyProfile.Coin == coins + 500, Play.Timeout));
            // Half a second more gives a failed second claim time to show the ÖDÜL ALINAMADI text
            // before the screen is checked.
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.DoesNotContain("ÖDÜL ALINAMADI", player.Execute("screen"));
            server.Do(s => Assert.Equal(1, user.DlbState));
        }
    }

    [Fact]
    public void AWatchedVideoIsRewardedAndTheButtonWaitsOutTheCooldown()
    {
        // BannerReward sets the video's reward to 500 and BannerTimeout sets its cooldown; 1800
        // seconds reads as 30:00.
        using (ServerHandle server = Server.Start(new ServerSettings { BannerReward = 500, BannerTimeout = 1800 }))
        {
            Runner player = Boot(server, Play.StoreGuest(server, "Emre"));
            AdPanel ad = Main.AdPanel;
            Assert.True(player.RunFrames(() => ad.StateLabel.text == "VİDEO İZLE" && ad.StateButton.interactable, Play.Timeout));
            long coins = ProfileViewModel.Instance.MyProfile.Coin;

            player.Execute("call AdPanel.OnAdClick");
            Assert.True(player.RunFrames(() => ad.RewardText.text == "+500", Play.Timeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.Equal(coins + 500, ProfileViewModel.Instance.MyProfile.Coin);
            // The pattern accepts 30:00 down to 29:50, so up to about ten seconds may pass between
            // the reward and this check.
            Assert.Matches("^(30:00|29:5[0-9])$", ad.StateLabel.text);
            Assert.False(ad.StateButton.interactable);
        }
    }

    [Fact]
    public void TestGroupAHasNoVideoToWatch()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Eda");
            // Set before boot so the ad panel already sees group A when it starts.
            SettingsManager.Instance.TestGroup = "A";
            Runner player = Boot(server, user);
            AdPanel ad = Main.AdPanel;
            // Waits half a second so that a button enabled late would still fail the asserts.
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.False(ad.StateButton.interactable);
            Assert.NotEqual("VİDEO İZLE", ad.StateLabel.text);
        }
    }

    [Fact]
    public void AContactMessageTypedInTheFormOpensTheMail()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Ayla");
            Runner player = Boot(server, user);
            player.Execute("call MainSceneController.ShowSettings");
            player.Execute("call SettingsPanel.ShowContactPanel");
            // The type command fills the field and also fires onEndEdit, as a real edit would end.
            player.Execute("type SubjectText Masa donuyor");
            string printed = Play.Printed(player, "call ContactPanel.Send");
            Assert.Contains("Application.OpenURL: mailto:", printed);
            // The space in the typed subject arrives as %20 in the mail body.
            Assert.Contains("&body=Masa%20donuyor", printed);
        }
    }

    [Fact]
    public void ASoundToggleIsKeptAcrossARestart()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Ayla");
            Runner player = Boot(server, user);
            player.Execute("call MainSceneController.ShowSettings");
            Assert.True(player.RunFrames(() => Main.SettingsPopup.gameObject.activeInHierarchy, Play.Timeout));
            // Clicking the row turns sound off at once, before any restart.
            player.Execute("click SoundRow");
            Assert.False(SettingsManager.Instance.IsSoundEnabled);
            // Pausing and a manual disconnect end the first session before Engine.Reset clears the
            // world.
            player.Execute("pause");
            WSAPI.Instance.isDisconnectManual = true;
            WSAPI.Instance.DisconnectFromSocket();

            Engine.Reset();
            // Reassigning the same path drops the in-memory settings, so the reboot reads back
            // only what reached the file.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            player = Boot(server, user);
            Assert.False(SettingsManager.Instance.IsSoundEnabled);
            Assert.True(SettingsManager.Instance.IsVibrateEnabled);
            player.Execute("call MainSceneController.ShowSettings");
            // The slider values mirror the stored flags: 0 for sound off and 1 for vibrate still
            // on.
            Assert.Equal(0f, Main.SettingsPopup.SoundRow.ToggleButton.value);
            Assert.Equal(1f, Main.SettingsPopup.VibrateRow.ToggleButton.value);
        }
    }

    [Fact]
    public void TheSettingsOpenedASecondTimeStillKeepTheBackKeyToThemselves()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Boot(server, Play.StoreGuest(server, "Ayla"));
            player.Execute("call MainSceneController.ShowSettings");
            // The 0.6-second waits let the panel finish opening, both before the close and after
            // the reopening.
            player.Execute("wait 0.6");
            player.Execute("call SettingsPanel.OnCloseClick");
            Assert.True(player.RunFrames(() => !Main.SettingsPopup.gameObject.activeInHierarchy, Play.Timeout));
            // After the first close, the scene holds the input again.
            Assert.True(SceneManager.Instance.IsSceneActive);

            player.Execute("call MainSceneController.ShowSettings");
            player.Execute("wait 0.6");
            // The reopened panel must take the scene's input away again, as it did the first time.
            Assert.False(SceneManager.Instance.IsSceneActive);
            player.Execute("key Escape");
            // Escape must be handled by the settings panel, not by the scene, so the OYUNU KAPAT
            // text must not appear.
            Assert.DoesNotContain("OYUNU KAPAT", player.Execute("screen"));
        }
    }

    [Fact]
    public void TheJackpotValuesReachTheMainSceneAndACruiseWinnerIsAnnounced()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Tarık");
            // A cruise value of 123456 must show as 123.456, with a dot grouping thousands, in
            // both the info panel and the header.
            server.Do(s => s.CruiseValue = 123456);
            Runner player = Boot(server, user);
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<JugCruseInfoPanel>()?.AmountText.text == "123.456"
                && UnityEngine.Object.FindObjectOfType<OkCrusePanel>().CruseText.text == "123.456", Play.Timeout));

            // Breaking the cruise on the server with the first bot as winner must announce a name
            // under that header. The shown value then moves to 250.000.
            server.Do(s => s.BreakCruise(s.FindUser(ServerState.BotNames[0])));
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<PotJugPanel>()?.PlayerNameText.text.Length > 0, Play.Timeout));
            Assert.Equal("SON KÜP KIRAN", UnityEngine.Object.FindObjectOfType<PotJugPanel>().HeaderText.text);
            // Single also checks that the announcement left exactly one info panel.
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectsOfType<JugCruseInfoPanel>().Single().AmountText.text == "250.000", Play.Timeout));
        }
    }

    [Fact]
    public void ACruiseBrokenBeforeTheJackpotDataArrivesIsAnnouncedWithTheData()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Tarık");
            // Boots without waiting for the main scene or the jackpot data, so the break can
            // arrive while GetData still gives null.
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => ProfileViewModel.Instance.MyProfile != null, Play.Timeout));
            Assert.Null(CruseJugManager.Instance.GetData());
            // Exceptions are counted before the break, so any error it raises in a frame fails the
            // last assert.
            int errors = Engine.Exceptions.Count;

            server.Do(s => s.BreakCruise(s.FindUser(ServerState.BotNames[0])));
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<PotJugPanel>()?.PlayerNameText.text.Length > 0
                && UnityEngine.Object.FindObjectOfType<OkCrusePanel>()?.CruseText.text == "250.000", Play.Timeout));
            Assert.Equal(errors, Engine.Exceptions.Count);
        }
    }

    [Fact]
    public void TheHeaderCruiseDetailsButtonOpensTheCruiseDetails()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Tarık");
            server.Do(s => s.CruiseValue = 123456);
            Runner player = Boot(server, user);
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<OkCrusePanel>().CruseText.text == "123.456", Play.Timeout));

            // Seen waits for the details header in the screen dump, and only then is the coin text
            // read from the panel.
            player.Execute("call OkCrusePanel.OnCruseDetailsButtonClick");
            Assert.True(Seen(player, "HeaderText \"KÜP DETAY\""));
            Assert.Equal("123.456", UnityEngine.Object.FindObjectOfType<JugCruiseDetailsPanel>().CoinText.text);
        }
    }

    [Fact]
    public void TheDetailsOfARoomJugNeverBrokenShowNoWinner()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Tarık");
            Runner player = Boot(server, user);
            player.Execute("call MainSceneController.SelectRoom");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RoomsScene" && UnityEngine.Object.FindObjectOfType<JugCruseInfoPanel>() != null, Play.Timeout));
            int errors = Engine.Exceptions.Count;

            player.Execute("call JugCruseInfoPanel.OnDetailsButtonClick");
            // A room jug that was never broken has no winner, which shows as a dash, and opening
            // its details must raise no exception.
            Assert.True(Seen(player, "HeaderText \"ÇÖMLEK DETAY\""));
            Assert.Equal("-", UnityEngine.Object.FindObjectOfType<JugCruiseDetailsPanel>().SubTitleText1.text);
            Assert.Equal(errors, Engine.Exceptions.Count);
        }
    }

    [Fact]
    public void ToastsWaitForACanvasAndComeOneAtATimeOnePerKind()
    {
        // Runs with no server: a fresh world in which the toast manager is driven directly.
        Play.FreshWorld();
        var player = new Runner();
        InfoMessageManager toasts = InfoMessageManager.Instance;
        toasts.WakeUp();
        toasts.DisplayInfoMessage("ilk", OKConstants.InfoMessageType.InGameWarning);
        toasts.DisplayPositiveMessage("ikinci", OKConstants.InfoMessageType.VideoLoaded);
        // A second InGameWarning while one of that kind is already queued is dropped, so only two
        // toasts ever show.
        toasts.DisplayInfoMessage("tekrar", OKConstants.InfoMessageType.InGameWarning);
        // No canvas exists yet, so the queued toasts wait and none is shown.
        Assert.Null(UnityEngine.Object.FindObjectOfType<InfoMessage>());

        new GameObject("Canvas").AddComponent<Canvas>();
        toasts.SetAsActive();
        // The first toast appears upper-cased with the Turkish dotted capital, turning ilk into
        // İLK.
        Assert.Equal("İLK", UnityEngine.Object.FindObjectOfType<InfoMessage>().MessageText.text);

        UnityEngine.Object.FindObjectOfType<InfoMessage>().Close();
        Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<InfoMessage>()?.MessageText.text == "İKİNCİ", Play.Timeout));
        UnityEngine.Object.FindObjectOfType<InfoMessage>().Close();
        Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<InfoMessage>() == null, Play.Timeout));
        // Half a second after the second toast closes, the repeated warning still has not
        // appeared.
        player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
        Assert.Null(UnityEngine.Object.FindObjectOfType<InfoMessage>());
    }

    [Fact]
    public void AHintAlreadySeenIsNotShownAndTheRestComeOneAtATime()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Oya");
            HintsManager.Instance.ShouldSeeDailybonusTip = false;
            HintsManager.Instance.ShouldSeeCommunityTip = true;
            HintsManager.Instance.ShouldSeeCommunityTip = true;
            Runner player = Boot(server, user);
            MainSceneController main = Main;
            Assert.True(player.RunFrames(() => main.DBPopup.gameObject.activeInHierarchy && main.SDayPopup.gameObject.activeInHierarchy, Play.Timeout));
            // Both bonus popups are hidden so the hints can begin.
            player.Execute("call DBPopup.Hide");
            player.Execute("call SevenDayPupop.Hide");

            Assert.True(player.RunFrames(() => main.PotPanelHint.gameObject.activeInHierarchy, Play.Timeout));
            Assert.False(main.CommunityHint.gameObject.activeInHierarchy);
            // Showing the pot hint clears its flag, so it will not be shown again.
            Assert.False(HintsManager.Instance.ShouldSeePotPanelTip);

            // A second tap while the hint fades hides it no more than once: the next one still shows.
            player.Execute("click ActiveUserCount");
            player.Execute("wait 0.1");
            player.Execute("click Canvas");
            Assert.True(player.RunFrames(() => main.CommunityHint.gameObject.activeInHierarchy, Play.Timeout));
            Assert.False(main.PotPanelHint.gameObject.activeInHierarchy);
            Assert.False(main.DailybonusHint.gameObject.activeInHierarchy);
            // The community hint's flag is cleared once it has shown, just as the pot hint's was.
            Assert.False(HintsManager.Instance.ShouldSeeCommunityTip);
        }
    }

    [Fact]
    public void APushNotificationOpensTheScreenItNames()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Boot(server, Play.StoreGuest(server, "Nur"));
            // Each push names a screen: type=shop must bring up ShopPanel, and type=friends then
            // brings up FriendsCenter.
            player.Execute("push type=shop");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<ShopPanel>() != null, Play.Timeout));
            player.Execute("push type=friends");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<FriendsCenter>() != null, Play.Timeout));
        }
    }
}

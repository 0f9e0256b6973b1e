/*
 * Drives the booted player through profile screens by running commands on a Runner and waiting
 * frame by frame for the UI to change, while server.Do reads or edits the server's users inside
 * the same test. OpenProfile, OpenGiftList and Settle are the shared steps the tests build on:
 * open the community list, search, tap the first row, then let frames pass so new panels finish
 * starting. Each fact starts its own server in a using block, so users, balances and inventories
 * begin fresh every time. The checks cover both sides: the text the client shows and the state the
 * server holds afterwards.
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
/// Profiles, gifts, inventory and pots, through the player's boot against the server stand-in:
/// a profile opened from the community list is liked, a gift is sent from it, a pot is opened from
/// the own inventory; the VIP gift refusal, the upgrade's balance check and the nickname period;
/// Escape over and during the panel's slide-out, a full-size avatar that fails to load.
/// </summary>
public class ProfileTests
{
    /// <summary>
    /// Searches the active Text components, so a match needs both the object's name and the exact
    /// displayed string; a hidden label, or one still showing older text, does not count.
    /// </summary>
    static bool Shows(string name, string text)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == name && t.text == text);
    }

    /// <summary>Lets new panels run Start (where their buttons get their listeners) and the slide-ins end.</summary>
    static void Settle(Runner player)
    {
        // The condition never holds, so this always runs the whole half second instead of stopping
        // early, and its result is ignored.
        player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
    }

    /// <summary>Opens the named player's profile the way the community list does: search, then tap the row.</summary>
    static ProfilPanel OpenProfile(Runner player, string name)
    {
        player.Execute("call MainSceneController.ShowCommunity");
        Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<CommunityList>() != null, Play.Timeout));
        player.Execute("type SearchField " + name);
        player.Execute("call CommunityList.DidTapToSearch");
        // The list shows names through ToUpperTR, so the wait compares against the upper-cased
        // search term; it also proves a result row exists before index 0 is tapped.
        Assert.True(player.RunFrames(() => Shows("playerName", name.ToUpperTR()), Play.Timeout));
        player.Execute("call CommunityList.DidTapProfile 0");
        // The profile's name label, upper-cased the same way, shows that the tapped row opened the
        // right player.
        Assert.True(player.RunFrames(() => Shows("nameText", name.ToUpperTR()), Play.Timeout));
        Settle(player);
        // Settling first means the returned panel's buttons already have their listeners when the
        // tests call into it.
        return UnityEngine.Object.FindObjectOfType<ProfilPanel>();
    }

    static void OpenGiftList(Runner player)
    {
        player.Execute("call ProfilPanel.ShowGiftList");
        // Waits only for the first gift item; the settle that follows lets every item finish Start
        // before TapGift invokes a button.
        Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<GiftListItem>() != null, Play.Timeout));
        Settle(player);
    }

    static void TapGift(string title)
    {
        // First throws if no active gift item has this title; onClick.Invoke runs only listeners
        // already attached, which is why OpenGiftList settles first.
        UnityEngine.Object.FindObjectsOfType<GiftListItem>().First(g => g.TitleText.text == title).SendButton.onClick.Invoke();
    }

    [Fact]
    public void LikingAProfileCountsTheLikeAndTappingAgainTakesItBack()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            User other = null;
            // The new user is caught in a local so that later server.Do checks can read its lists
            // directly.
            server.Do(s => other = s.NewUser("Burcu"));
            ProfilPanel profile = OpenProfile(player, "Burcu");
            // A fresh user has no likes, so the counter starts at zero.
            Assert.Equal("0", profile.likeText.text);

            player.Execute("call ProfilPanel.LikeProfile");
            Assert.True(player.RunFrames(() => profile.likeText.text == "1", Play.Timeout));
            // The server records the liker's id in the liked user's LikedBy list.
            server.Do(s => Assert.Contains(me.Id, other.LikedBy));

            // A second like from the same player takes the first back: the counter returns to zero
            // and LikedBy is left empty.
            player.Execute("call ProfilPanel.LikeProfile");
            Assert.True(player.RunFrames(() => profile.likeText.text == "0", Play.Timeout));
            server.Do(s => Assert.Empty(other.LikedBy));
        }
    }

    [Fact]
    public void AFriendAddedInAnOpenProfileIsRemovedThereWithTheNextTap()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            User other = null;
            server.Do(s =>
            {
                other = s.NewUser("Burcu");
                // A friend request from the second user is planted first; with it in place the
                // friend action makes the two friends, as the server check below shows.
                me.RequestsIn.Add(other.Id);
            });
            ProfilPanel profile = OpenProfile(player, "Burcu");
            Assert.Equal("0", profile.friendText.text);

            player.Execute("call ProfilPanel.SendFriendRequest");
            Assert.True(player.RunFrames(() => profile.friendText.text == "1", Play.Timeout));
            server.Do(s => Assert.Contains(other.Id, me.Friends));

            // The same action on someone already a friend removes them, both from the counter and
            // from the server's Friends list.
            player.Execute("call ProfilPanel.SendFriendRequest");
            Assert.True(player.RunFrames(() => profile.friendText.text == "0", Play.Timeout));
            server.Do(s => Assert.DoesNotContain(other.Id, me.Friends));
        }
    }

    [Fact]
    public void EscapeClosesOnlyTheTopScreenAndTheProfileOnceDuringItsSlideOut()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            // On the player's own profile the friend action opens the friends screen, giving a
            // second screen stacked on top of the profile.
            ProfilPanel profile = OpenProfile(player, "Kerem");
            player.Execute("call ProfilPanel.SendFriendRequest");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<FriendsCenter>() != null, Play.Timeout));
            Settle(player);

            // The first Escape closes only the top screen; the profile underneath stays active.
            player.Execute("key Escape");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<FriendsCenter>() == null, Play.Timeout));
            Assert.True(profile != null && profile.isActiveAndEnabled);

            // Two presses in a row: the second arrives while the profile is still sliding out, and
            // the check below shows it closed nothing more than the profile.
            player.Execute("key Escape");
            player.Execute("key Escape");
            // Unity's overloaded equality makes a destroyed panel compare equal to null, so this
            // waits for the profile to be destroyed.
            Assert.True(player.RunFrames(() => profile == null, Play.Timeout));
            // The community list, the first screen opened over the main scene, is on top again.
            Assert.True(EvleTra.SceneManager.Instance.AmIOnTop(1));
        }
    }

    [Fact]
    public void AFullSizeAvatarThatFailsToLoadHidesItsSpinnerAndCanBeTappedAgain()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            // The avatar address names a file that is not there, so loading the full-size image
            // fails.
            server.Do(s => s.NewUser("Burcu").AvatarUrl = "https://cdn.example/ok/uploads/missing.jpg");
            TELSAREXAvatarLoader avatar = OpenProfile(player, "Burcu").AvatarLoader;
            // Looked up again on every call, so each check reads the spinner's current state.
            Func<GameObject> spinner = () => avatar.transform.Find("ActivityIndicator").gameObject;

            // The spinner must show at once and be hidden again within three seconds of the failed
            // load.
            avatar.ShowFullImage();
            Assert.True(spinner().activeInHierarchy);
            Assert.True(player.RunFrames(() => !spinner().activeInHierarchy, TimeSpan.FromSeconds(3)));

            // A second tap shows the failed load left the loader able to start again; afterwards
            // the full-size panel stays closed.
            avatar.ShowFullImage();
            Assert.True(spinner().activeInHierarchy);
            Assert.True(player.RunFrames(() => !spinner().activeInHierarchy, TimeSpan.FromSeconds(3)));
            Assert.False(avatar.FullImagePanel.activeInHierarchy);
        }
    }

    [Fact]
    public void AGiftSentFromAProfileReachesThePlayerAndIsPaidFor()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            User other = null;
            server.Do(s => other = s.NewUser("Burcu"));
            OpenProfile(player, "Burcu");
            OpenGiftList(player);
            // The player starts with 20 gems, as the gift list's counter shows.
            Assert.True(Shows("GemText", "20"));

            // This gift costs five gems: the balance goes from 20 to 15 on client and server, and
            // the recipient gains one of item 11.
            TapGift("KIRMIZI GÜL");

            Assert.True(player.RunFrames(() => ProfileViewModel.Instance.MyProfile.Gem == 15, Play.Timeout));
            server.Do(s =>
            {
                Assert.Equal(1, other.Inventory[11]);
                Assert.Equal(15, me.Gem);
            });
            // After a successful send the gift list closes itself.
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<GiftList>() == null, Play.Timeout));
        }
    }

    [Fact]
    public void AVipGiftFromANonVipPlayerIsRefusedWithTheWayToTheVipShop()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            User other = null;
            server.Do(s => other = s.NewUser("Burcu"));
            OpenProfile(player, "Burcu");
            OpenGiftList(player);

            TapGift("PIRLANTA YÜZÜK");

            // The refusal comes as a message while the gift list stays open.
            Assert.True(player.RunFrames(() => Shows("MessageText", "BU HEDİYEYİ GÖNDEREBİLMENİZ İÇİN VIP ÜYE OLMALISIN !"), Play.Timeout));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GiftList>());
            // Frames pass so that any request that had gone out would reach the server before the
            // checks: no item 13 arrives and the 20 gems are untouched.
            Settle(player);
            server.Do(s =>
            {
                Assert.False(other.Inventory.ContainsKey(13));
                Assert.Equal(20, me.Gem);
            });

            // Running the message's click action flags the shop to open on its VIP tab and opens
            // the shop panel.
            UnityEngine.Object.FindObjectOfType<InfoMessage>().ClickAction();
            Assert.True(ShopManager.Instance.ShouldOpenVIPTab);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<ShopPanel>());
        }
    }

    [Fact]
    public void APotOpenedFromTheInventoryShowsItsRewardsOneByOne()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            int coin = 0;
            server.Do(s =>
            {
                // Gives the player one of item 6 and notes the coins beforehand, so the coin
                // reward can be read as a difference.
                s.AddItem(me, 6, 1);
                coin = me.Coin;
            });
            OpenProfile(player, "Kerem");

            player.Execute("click ItemButton");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<PotOpenPanel>() != null, Play.Timeout));
            Settle(player);
            player.Execute("call PotOpenPanel.OnOpenClick");
            // The pot's first reward page is the coin reward, identified by its header.
            Assert.True(player.RunFrames(() => Shows("RewardHeader", "ALTIN"), Play.Timeout));

            int won = 0;
            string gift = null;
            server.Do(s =>
            {
                won = me.Coin - coin;
                // The wearable reward is found as the catalog item the player now holds two of;
                // First throws if there is none.
                gift = ServerState.Catalog.First(i => i.Wearable && me.Inventory.TryGetValue(i.Id, out int n) && n == 2).Title;
                // The opened pot is used up: its count drops to zero while its key stays in the
                // inventory.
                Assert.Equal(0, me.Inventory[6]);
            });
            // The coin count shown must equal the server-side gain formatted with FormatTR, and
            // the client's balance must have grown by the same amount.
            Assert.True(Shows("RewardCount", won.FormatTR()));
            Assert.Equal(coin + won, ProfileViewModel.Instance.MyProfile.Coin);

            // The next page shows the wearable reward with its count of two.
            player.Execute("call PotOpenPanel.OnNextClick");
            Assert.True(Shows("RewardHeader", gift));
            Assert.True(Shows("RewardCount", "2x"));
            player.Execute("call PotOpenPanel.OnCloseClick");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<PotOpenPanel>() == null, Play.Timeout));
        }
    }

    [Fact]
    public void AnUpgradeThePlayerCannotPayForOffersTheShopAndSendsNothing()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { StartCoins = 1000 }))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            // Item 1 then counts two, which is how the cue is picked out below by its 2x label.
            server.Do(s => s.AddItem(me, 1, 1));
            OpenProfile(player, "Kerem");
            InventoryItem cue = UnityEngine.Object.FindObjectsOfType<InventoryItem>().First(i => i.CountText.text == "2x");

            cue.UpgradeButton.onClick.Invoke();
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<UpgradeItemPopup>() != null, Play.Timeout));
            Settle(player);
            // With only 1000 coins the upgrade cannot be paid, and the popup refuses it with an
            // alert.
            player.Execute("call UpgradeItemPopup.upgrade");

            Assert.True(Shows("header", "YETERSiZ ALTIN"));
            Settle(player);
            server.Do(s =>
            {
                // The server still holds both copies of item 1 and no item 2, so no upgrade was
                // sent.
                Assert.Equal(2, me.Inventory[1]);
                Assert.False(me.Inventory.ContainsKey(2));
            });
            // Confirming the alert leads to the shop.
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<ShopPanel>() != null, Play.Timeout));
        }
    }

    [Fact]
    public void TheNicknameChangesOnceAndThenWaitsForItsPeriod()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Kerem", out User me);
            player.Execute("call MainSceneController.ShowSettings");
            player.Execute("call SettingsPanel.ShowAvatarPanel");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<AvatarPanel>() != null, Play.Timeout));

            player.Execute("call AvatarPanel.ShowNickNamePanel");
            player.Execute("type inputField Tarık");
            player.Execute("call NickInputPanel.didTapToContinue");
            // The new name appears upper-cased, followed by the confirmation message, and the
            // server stores it as typed.
            Assert.True(player.RunFrames(() => Shows("NickNameText", "TARIK"), Play.Timeout));
            Assert.True(player.RunFrames(() => Shows("MessageText", "KULLANICI ADIN DEĞİŞTİRİLDİ."), Play.Timeout));
            server.Do(s => Assert.Equal("Tarık", me.Name));

            Settle(player);
            // Reopening the nickname panel right after a change shows the waiting message and a
            // close button instead of taking a new name.
            player.Execute("call AvatarPanel.ShowNickNamePanel");
            Assert.True(Shows("MessageText", "Kullanıcı adını 24 saat sonra değiştirebilirsin."));
            Assert.True(Shows("OkButtonText", "KAPAT"));
            player.Execute("type inputField Selim");
            player.Execute("call NickInputPanel.didTapToContinue");
            Settle(player);
            // After typing another name and continuing, both server and client still hold the
            // first change.
            server.Do(s => Assert.Equal("Tarık", me.Name));
            Assert.Equal("Tarık", ProfileViewModel.Instance.MyProfile.Name);
        }
    }
}

/*
 * Opens the shop from the booted main scene, buys through its panels, then checks both the
 * client's profile and what the server recorded. The constructor clears ShopManager's static store
 * fields by reflection, and since xUnit builds a new instance for every fact, no store connection
 * carries over between tests. A trip to the background is acted out by pausing the engine for one
 * frame and resuming, after which the client receives its profile again. Purchases paid on the
 * store's side reach the server only with that returning profile.
 */
using System;
using System.Linq;
using System.Reflection;
using EvleTra;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

/// <summary>
/// The shop, opened from the main scene against the server stand-in: a pot bought with gems (and
/// with the own profile open, where it joins the inventory), a real-money purchase the billing
/// stand-in leaves unpaid, the special offer paid for by a test, and the refusals ShopPanel gives
/// before anything is sent.
/// </summary>
public class ShopTests
{
    public ShopTests()
    {
        // A fresh start of the app: the store connection ShopManager keeps in static fields goes with the old world.
        foreach (string name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            // GetField returns null when no such field exists and SetValue then throws, so a
            // renamed field fails every test in this class.
            typeof(ShopManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    static ShopPanel OpenShop(Runner player)
    {
        player.Execute("call MainSceneController.ShowShop");
        // Waits until at least one shop item exists, then returns the panel holding them.
        Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectsOfType<ShopItem>().Length > 0, Play.Timeout));
        return UnityEngine.Object.FindObjectOfType<ShopPanel>();
    }

    static T Shown<T>(Func<T, Text> title, string text) where T : MonoBehaviour
    {
        // Single throws unless exactly one active item of that type shows this title, so a
        // duplicate title also fails.
        return UnityEngine.Object.FindObjectsOfType<T>().Single(i => title(i).text == text);
    }

    static string AlertHeader()
    {
        return AlertWindow.Instance().header.text;
    }

    [Fact]
    public void BuyingAPotWithGemsOpensThePotAndTakesItsGems()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Ayse", out User user);
            OpenShop(player);

            // Buying a pot opens its detail view first; it shows a price of 10, and buying there
            // takes the gems from 20 to 10 and puts one of item 5 in the inventory.
            Shown<ShopItem>(i => i.localizedTitle, "KÜÇÜK ÇANAK").BuyItem();
            PotDetail detail = UnityEngine.Object.FindObjectOfType<PotDetail>();
            Assert.Equal("10", detail.PrizeText.text);
            detail.BuyItem();

            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<PotOpenPanel>() != null, Play.Timeout));
            Assert.Equal(10, ProfileViewModel.Instance.MyProfile.Gem);
            server.Do(s =>
            {
                Assert.Equal(10, user.Gem);
                Assert.Equal(1, user.Inventory[5]);
            });
        }
    }

    [Fact]
    public void APotBoughtWithTheOwnProfileOpenJoinsItsInventory()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Ayse", out User user);
            player.Execute("wait 0.3");
            // The profile screen is pushed first and stays underneath the shop pushed after it.
            player.Execute("push type=profile");
            // Any item labelled 1x shows that the inventory has loaded.
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectsOfType<InventoryItem>().Any(i => i.CountText.text == "1x"), Play.Timeout));
            // The pot is recognised by its sprite's name, since its count alone does not single it
            // out.
            Func<InventoryItem> pot = () => UnityEngine.Object.FindObjectsOfType<InventoryItem>().FirstOrDefault(i => i.ItemImage.sprite != null && i.ItemImage.sprite.name == "item_5");
            Assert.Null(pot());

            player.Execute("push type=shop");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectsOfType<ShopItem>().Length > 0, Play.Timeout));
            Shown<ShopItem>(i => i.localizedTitle, "KÜÇÜK ÇANAK").BuyItem();
            UnityEngine.Object.FindObjectOfType<PotDetail>().BuyItem();

            // Bought while the profile is open below the shop, the pot appears in that inventory
            // with a count of one.
            Assert.True(player.RunFrames(() => pot() != null, Play.Timeout));
            Assert.Equal("1x", pot().CountText.text);
        }
    }

    [Fact]
    public void AnUnpaidGemPurchaseClosesTheSpinnerAndSendsNoReceipt()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Burak", out User user);
            ShopPanel shop = OpenShop(player);
            Assert.False(shop.indicator.activeInHierarchy);

            Shown<ShopItem>(i => i.localizedTitle, "GEM_100").BuyItem();
            // The billing leaves this purchase unpaid, and the panel's spinner is not showing
            // afterwards.
            Assert.False(shop.indicator.activeInHierarchy);

            // Back from the store's own screen the profile arrives again: nothing is left to send.
            Session first = null;
            // The session is noted so the wait below can tell when a new one begins.
            server.Do(s => first = user.Session);
            Engine.Pause(true);
            player.Frame();
            Engine.Pause(false);
            Assert.True(player.RunFrames(() =>
            {
                bool again = false;
                // A different, non-null session on the server together with the client's logged-in
                // flag shows the return from the background has gone through login again.
                server.Do(s => again = user.Session != null && user.Session != first);
                return again && RegisterLoginManager.Instance.isLoggedIn;
            }, Play.Timeout));
            // One more second lets anything late reach the server before the checks.
            player.RunFrames(() => false, TimeSpan.FromSeconds(1));

            // The gems stay at 20 on both sides and the server holds no purchase.
            Assert.Equal(20, ProfileViewModel.Instance.MyProfile.Gem);
            server.Do(s =>
            {
                Assert.Empty(s.Purchases);
                Assert.Equal(20, user.Gem);
            });
        }
    }

    [Fact]
    public void ABoughtSetIsShownUnderItsTitle()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Emel", out User user, u =>
            {
                // 25000 coins and enough experience for level 3 let this player afford and unlock
                // the set.
                u.Coin = 25000;
                u.Xp = User.LevelStart(3);
            });
            OpenShop(player);

            Shown<ShopItemsItem>(i => i.localizedTitle, "Usta Seti").BuyItem();
            player.Execute("click yesButton");
            // Of the reward panels, the set's reward is the one whose set cue image is visible.
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectsOfType<UpgradedItemReward>().Any(r => r.SetCueImage.gameObject.activeInHierarchy), Play.Timeout));
            UpgradedItemReward reward = UnityEngine.Object.FindObjectsOfType<UpgradedItemReward>().Single(r => r.SetCueImage.gameObject.activeInHierarchy);
            Assert.Equal("USTA SETİ", reward.RewardHeader.text);
        }
    }

    [Fact]
    public void ABalanceFallingToAFewCoinsAndGemsKeepsThemOnEveryCounter()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Ece", out User user, u =>
            {
                u.Coin = 10050;
                u.Gem = 1050;
            });
            ShopPanel shop = OpenShop(player);
            // 10050 coins show as 10.050, with a dot between the thousands.
            Assert.Equal("10.050", shop.coinText.text);

            // Spent elsewhere: back from the background, the profile brings 30 coins and 3 gems, and
            // each counter's last step down passes below zero.
            server.Do(s =>
            {
                user.Coin = 30;
                user.Gem = 3;
            });
            Engine.Pause(true);
            player.Frame();
            Engine.Pause(false);
            OKGemPanel gems = UnityEngine.Object.FindObjectOfType<OKGemPanel>();
            OKGoldPanel gold = UnityEngine.Object.FindObjectOfType<OKGoldPanel>();
            // All four counters, in the shop and on the two balance panels, must land exactly on
            // 30 and 3.
            Assert.True(player.RunFrames(() => shop.coinText.text == "30" && shop.gemText.text == "3" && gems.GemText.text == "3" && gold.GoldText.text == "30", Play.Timeout));
            Assert.Equal(30, ProfileViewModel.Instance.MyProfile.Coin);
            Assert.Equal(3, ProfileViewModel.Instance.MyProfile.Gem);
        }
    }

    [Fact]
    public void APaidSpecialOfferReachesTheServerWithTheNextProfileAndIsRemoved()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Cem", out User user);
            MainSceneController main = UnityEngine.Object.FindObjectOfType<MainSceneController>();
            // The offer's button shows together with its discount label once the main scene has
            // the campaign.
            Assert.True(player.RunFrames(() => main.SpecialOfferButton.gameObject.activeInHierarchy && main.DiscountText.text == "%50", Play.Timeout));
            player.Execute("call MainSceneController.ShowSpecialOffer");
            player.Frame();

            // Purchases succeed only while this flag is set; the finally block clears it so later
            // facts see the unpaid billing again.
            UnityPurchasing.SetPaidForTests(true);
            try
            {
                player.Execute("call SpecialOfferPanel.Buy");
            }
            finally
            {
                UnityPurchasing.SetPaidForTests(false);
            }
            // Right after buying, nothing has reached the server yet.
            server.Do(s => Assert.Empty(s.Purchases));

            // The store's screen sends the game to the background; back again, the profile brings the receipt.
            Engine.Pause(true);
            player.Frame();
            Engine.Pause(false);
            // Once the returning profile has carried the receipt, the campaign is gone from
            // ShopManager.
            Assert.True(player.RunFrames(() => ShopManager.Instance.GetCampaign() == null, Play.Timeout));

            Assert.False(main.SpecialOfferButton.gameObject.activeInHierarchy);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VIPEnabledPanel>());
            // The gems rise to 120, the VIP panel shows, and the server marks the campaign bought
            // with exactly one purchase record.
            Assert.Equal(120, ProfileViewModel.Instance.MyProfile.Gem);
            server.Do(s =>
            {
                Assert.True(user.CampaignBought);
                Assert.Single(s.Purchases);
            });
        }
    }

    [Fact]
    public void TheSpecialOfferCountsDownToItsEndOnADeviceOutsideUtc()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Cem", out User user);
            MainSceneController main = UnityEngine.Object.FindObjectOfType<MainSceneController>();
            Assert.True(player.RunFrames(() => main.SpecialOfferButton.gameObject.activeInHierarchy && main.DiscountText.text == "%50", Play.Timeout));
            // Seconds left are the campaign's end in Unix seconds minus the current Unix time
            // rounded down.
            double left = ShopManager.Instance.GetCampaign().EndsAt - Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            string zone = Environment.GetEnvironmentVariable("TZ");
            try
            {
                // The offer ends 24 to 48 hours from now; the zone is one where a clock read as UTC
                // would show another day or hour count.
                Environment.SetEnvironmentVariable("TZ", left >= 36 * 3600 ? "Etc/GMT+12" : "Etc/GMT-14");
                // .NET caches the local time zone, so the cache is cleared for the new TZ to take
                // effect.
                TimeZoneInfo.ClearCachedData();
                player.Execute("call MainSceneController.ShowSpecialOffer");
                player.Frame();
                // For example, 100000 seconds left gives 1 day and 13600 seconds over, which is 3
                // whole hours.
                int days = (int)(left / 86400), hours = (int)(left % 86400 / 3600);
                Assert.Equal(days + " GÜN", main.RemainingText.text);
                // The hours part appears only when it is above zero; anything after it is not
                // checked.
                Assert.StartsWith(days + " gün " + (hours > 0 ? hours + " saat " : ""), UnityEngine.Object.FindObjectOfType<SpecialOfferPanel>().RemainingText.text);
            }
            finally
            {
                // Restores the earlier TZ (removing it if it was unset) and clears the cache
                // again, so later tests read the original zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }

    [Fact]
    public void TheShopRefusesLowLevelVipOnlyAndUnaffordableProductsWithoutAskingTheServer()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Deniz", out User user);
            ShopPanel shop = OpenShop(player);

            // Each product is refused in the panel with its own alert header: first too low a
            // level, then VIP-only.
            Shown<ShopItemsItem>(i => i.localizedTitle, "Altın Istaka").BuyItem();
            Assert.Equal("YETERSİZ SEVİYE", AlertHeader());
            player.Execute("click yesButton");

            Shown<ShopItemsItem>(i => i.localizedTitle, "Gece Taşı").BuyItem();
            Assert.Equal("SADECE VIP", AlertHeader());
            player.Execute("click yesButton");
            // Confirming the VIP-only alert switches the shop to its VIP tab.
            Assert.True(shop.vipScrollRect.gameObject.activeInHierarchy);
            Assert.False(shop.itemsScrollRect.gameObject.activeInHierarchy);

            Shown<ShopVIPItem>(i => i.localizedTitle, "1 GÜN VIP").BuyItem();
            // Buying VIP without enough coins is refused as well, and confirming switches to the
            // products tab.
            Assert.Equal("YETERSİZ ALTIN", AlertHeader());
            player.Execute("click yesButton");
            Assert.True(shop.productsScrollRect.gameObject.activeInHierarchy);
            Assert.False(shop.vipScrollRect.gameObject.activeInHierarchy);

            // Frames pass, and then the server shows 10000 coins, 20 gems and neither item 3 nor
            // item 17, so none of the three refusals sent a request.
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            server.Do(s =>
            {
                Assert.Equal(10000, user.Coin);
                Assert.Equal(20, user.Gem);
                Assert.DoesNotContain(user.Inventory.Keys, k => k == 3 || k == 17);
            });
        }
    }
}

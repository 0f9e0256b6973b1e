/*
 * Three boot runs against a fresh Server check how the player's launch and login managers react to
 * a missing network, a socket the server closes, and a banned account. Play.StoreGuest puts a
 * guest on the server and its credentials on the device, so the boot logs in without the register
 * scene. Reads of server state go through server.Do.
 */
using System;
using EvleTra;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>
/// The launch and login managers' rules, through the player's boot against the server stand-in:
/// the launch waits for the network, a dropped socket logs in again, a ban is shown.
/// </summary>
public class LoginManagerTests
{
        [Fact]
    public void TheLaunchWaitsForTheNetworkAndGoesOnWhenItComesBack()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Play.FreshWorld();
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                var player = new Runner();
                player.Boot();
                // Three seconds of frames with no reachability must leave the launch scene where
                // it is. Switching to carrier data is enough for the launch to go on, and the
                // finally block restores the LAN value the other tests expect.
                player.RunFrames(() => false, TimeSpan.FromSeconds(3));
                Assert.Equal("LaunchScene", Engine.ActiveScene);

                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Play.Timeout));
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
    }

    [Fact]
    public void ASocketTheServerDropsReconnectsAndLogsInAgain()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            User user = Play.StoreGuest(server, "Kemal");
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene", Play.Timeout));
            Session first = null;
            // The user's Session is read on the server side. A later session that is not null and
            // not this one proves a new connection, and only after that is the login itself
            // checked.
            server.Do(s => first = user.Session);
            Assert.NotNull(first);

            server.Do(s => first.Close());

            Session again = null;
            Assert.True(player.RunFrames(() =>
            {
                server.Do(s => again = user.Session);
                return again != null && again != first;
            }, Play.Timeout));
            Assert.True(player.RunFrames(() => RegisterLoginManager.Instance.isLoggedIn, Play.Timeout));
        }
    }

    [Fact]
    public void ABannedAccountSeesTheBanAlertWithItsEndDate()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BanDays = 3 }))
        {
            User user = Play.StoreGuest(server, "Sinan");
            server.Do(s => s.Settings.Banned.Add(user.Id));
            var player = new Runner();
            player.Boot();

            // The expected end date is today plus BanDays (3), written with the dd MMMM yyyy
            // pattern in tr-TR. The alert must contain it while the player stays in the launch
            // scene.
            string end = DateTime.Now.AddDays(3).ToString("dd MMMM yyyy", new System.Globalization.CultureInfo("tr-TR"));
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains("ERİŞİMİNİZ ENGELLENDİ!"), Play.Timeout));
            Assert.Contains(end, player.Execute("screen"));
            Assert.Equal("LaunchScene", Engine.ActiveScene);
        }
    }
}

using System;
using System.IO;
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
    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    /// <summary>
    /// A fresh engine and PlayerPrefs file; a guest account on the server whose credentials are
    /// stored the way UserManager stores them.
    /// </summary>
    static User StoreGuest(ServerHandle server, string name)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.GetTempFileName();
        User user = null;
        server.Do(s =>
        {
            user = s.NewUser(name);
            user.DeviceId = SystemInfo.deviceUniqueIdentifier;
            user.GuestToken = Guid.NewGuid().ToString("N");
        });
        UserManager.Instance.Credentials = new Credentials { LoginType = OKConstants.LoginType.Guest, Credential1 = user.DeviceId, Credential2 = user.GuestToken };
        return user;
    }

    [Fact]
    public void TheLaunchWaitsForTheNetworkAndGoesOnWhenItComesBack()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Engine.Reset();
            PlayerPrefs.FilePath = Path.GetTempFileName();
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                var player = new Runner();
                player.Boot();
                player.RunFrames(() => false, TimeSpan.FromSeconds(3));
                Assert.Equal("LaunchScene", Engine.ActiveScene);

                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Timeout));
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
            User user = StoreGuest(server, "Kemal");
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene", Timeout));
            Session first = null;
            server.Do(s => first = user.Session);
            Assert.NotNull(first);

            server.Do(s => first.Close());

            Session again = null;
            Assert.True(player.RunFrames(() =>
            {
                server.Do(s => again = user.Session);
                return again != null && again != first;
            }, Timeout));
            Assert.True(player.RunFrames(() => RegisterLoginManager.Instance.isLoggedIn, Timeout));
        }
    }

    [Fact]
    public void ABannedAccountSeesTheBanAlertWithItsEndDate()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BanDays = 3 }))
        {
            User user = StoreGuest(server, "Sinan");
            server.Do(s => s.Settings.Banned.Add(user.Id));
            var player = new Runner();
            player.Boot();

            string end = DateTime.Now.AddDays(3).ToString("dd MMMM yyyy", new System.Globalization.CultureInfo("tr-TR"));
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains("ERİŞİMİNİZ ENGELLENDİ!"), Timeout));
            Assert.Contains(end, player.Execute("screen"));
            Assert.Equal("LaunchScene", Engine.ActiveScene);
        }
    }
}

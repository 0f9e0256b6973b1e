/*
 * Each test starts its own Server with ServerSettings that switch on the case under test:
 * maintenance, a required version, or request paths the server refuses. It then resets the engine
 * world through Play, boots a Runner and steps frames with RunFrames until a scene name or some
 * on-screen text appears within Play.Timeout. Changes to the server during a test, such as
 * clearing Settings.Unavailable or closing sessions, go through server.Do. Stored credentials are
 * put on UserManager.Instance before Boot, because a boot with stored credentials attempts a login
 * with them. Application.internetReachability outlives a test, so the tests that change it restore
 * it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using EvleTra;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>
/// The launch (discovery, bundle, version check, maintenance) and the register and login jobs,
/// through the player's boot against the server stand-in.
/// </summary>
public class LaunchLoginTests
{
    /// <summary>A second client's socket, logged in with the user's guest credentials.</summary>
    static ClientWebSocket LogInElsewhere(User user)
    {
        // Opens a separate socket to the same host and port the launch asserts (9999) and blocks
        // on each task with Wait, so the login frame has been sent before the method returns. The
        // message reuses the user's DeviceId and GuestToken, so the server sees a second login for
        // the same guest account. The caller owns the socket and disposes it.
        var other = new ClientWebSocket();
        other.ConnectAsync(new Uri("wss://game-api.example:9999/endpoint"), CancellationToken.None).Wait();
        string login = "{\"name\":\"login\",\"data\":{\"method\":\"guest\",\"credential1\":\"" + user.DeviceId + "\",\"credential2\":\"" + user.GuestToken + "\"}}";
        other.SendAsync(Encoding.UTF8.GetBytes(login), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
        return other;
    }

    /// <summary>
    /// True when the output of the runner's screen command contains the text; the tests use it to
    /// wait for an alert by its title.
    /// </summary>
    static bool Shows(Runner player, string text) => player.Execute("screen").Contains(text);

    [Fact]
    public void ANewPlayerIsLaunchedThroughDiscoveryAndTheBundleToTheRegisterScene()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Play.FreshWorld();
            var player = new Runner();
            player.Boot();
            string loading = null;
            Assert.True(player.RunFrames(() =>
            {
                // FindObjectOfType returns null once the launch scene is gone, and the ?? then
                // keeps the last text read. The assert below therefore checks the final loading
                // text the launch scene showed, not null.
                loading = UnityEngine.Object.FindObjectOfType<LaunchSceneController>()?.LoadingText.text ?? loading;
                return Engine.ActiveScene == "RegisterLoginScene";
            }, Play.Timeout));

            Assert.Equal("Yükleniyor %100", loading);
            // The port comes from the discovery step and must match the endpoint the server
            // listens on.
            Assert.Equal("9999", LaunchManager.Instance.Port);
            player.Frame();
            Assert.Equal("okey_girl", UnityEngine.Object.FindObjectOfType<RegisterSceneController>().Girl.sprite.name);
        }
    }

    [Fact]
    public void MaintenanceShowsItsAlertAndKapatQuits()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { Maintenance = true }))
        {
            Play.FreshWorld();
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Shows(player, "BAKIM UYARISI"), Play.Timeout));
            // Counting exceptions before the click lets the test show that quitting raised none.
            // The scene must still be the launch scene, because a quit request leaves it in place.
            int errors = Engine.Exceptions.Count;

            player.Execute("click yesButton");

            Assert.True(Engine.QuitRequested);
            Assert.Equal(errors, Engine.Exceptions.Count);
            Assert.Equal("LaunchScene", Engine.ActiveScene);
        }
    }

    [Fact]
    public void AnOldVersionIsToldToUpdateAndTheAlertOpensTheStore()
    {
        // RequiredVersion is set to 99 so the running app counts as out of date, and the launch
        // stops at the update alert instead of moving on.
        using (ServerHandle server = Server.Start(new ServerSettings { RequiredVersion = "99" }))
        {
            Play.FreshWorld();
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Shows(player, "GÜNCELLEME VAR!"), Play.Timeout));
            // Play.Printed captures what the click writes to standard output; the URL opened must
            // be the StoreUrl the server settings carry.
            Assert.Contains("Application.OpenURL: " + server.Settings.StoreUrl, Play.Printed(player, "click yesButton"));
            Assert.Equal("LaunchScene", Engine.ActiveScene);
        }
    }

    [Fact]
    public void AGuestNamedInTheNickPanelIsRegisteredAndReachesTheMainScene()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Play.FreshWorld();
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Play.Timeout));
            player.Execute("call RegisterSceneController.RegisterAsGuest");
            Assert.True(player.RunFrames(() => Shows(player, "Lütfen kullanıcı adınızı giriniz"), Play.Timeout));
            NickInputPanel panel = UnityEngine.Object.FindObjectOfType<NickInputPanel>();

            // A nick of only spaces is refused: after the tap no activity indicator is on screen.
            panel.inputField.text = "   ";
            player.Execute("call NickInputPanel.didTapToContinue");
            Assert.DoesNotContain("SceneActivityIndicator", player.Execute("screen"));

            // The type command fills inputField the way a user would. The next tap then registers
            // the guest, and the run must reach the main scene with the profile loaded under that
            // name.
            player.Execute("type inputField Deniz");
            player.Execute("call NickInputPanel.didTapToContinue");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null, Play.Timeout));
            Assert.Equal("Deniz", ProfileViewModel.Instance.MyProfile.Name);
            Assert.Equal(OKConstants.LoginType.Guest, UserManager.Instance.Credentials.LoginType);
        }
    }

    [Fact]
    public void AFacebookSignInThatCannotConnectShowsTheFacebookError()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Play.FreshWorld();
            // Logging out of the Facebook SDK first keeps a Facebook session from carrying over
            // from an earlier test.
            Facebook.Unity.FB.LogOut();
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Play.Timeout));
            player.Execute("wait 0.3");
            // The network is cut only after the register scene is up, so the launch itself has
            // succeeded. The finally block puts reachability back to LAN for later tests.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                player.Execute("call RegisterSceneController.RegisterWithFacebook");
                Assert.True(player.RunFrames(() => Shows(player, "FACEBOOK HATASI"), Play.Timeout));
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
    }

    [Fact]
    public void AStoredLoginTheServerDoesNotKnowIsDroppedForTheRegisterScene()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Play.FreshWorld();
            // These credentials were never issued by this server, so the boot's login with them
            // fails. The stored registration is dropped, not retried, and IsRegistered ends false.
            UserManager.Instance.Credentials = new Credentials { LoginType = OKConstants.LoginType.Guest, Credential1 = "eski-cihaz", Credential2 = "eski-anahtar" };
            var player = new Runner();
            player.Boot();

            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Play.Timeout));
            Assert.False(RegisterLoginManager.Instance.IsRegistered);
        }
    }

    [Fact]
    public void AFacebookPlayerLogsOutFromTheSettingsToTheRegisterScene()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Play.FreshWorld();
            // The server gets an account whose FbId is the local Facebook user's id, and the
            // stored Facebook credentials point at it, so the boot logs straight into the main
            // scene.
            server.Do(s => s.NewUser("Yerel").FbId = Facebook.Unity.LocalFacebookUser.Id);
            UserManager.Instance.Credentials = new Credentials { LoginType = OKConstants.LoginType.Facebook, Credential1 = Facebook.Unity.LocalFacebookUser.Id, Credential2 = "belirteç" };
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null, Play.Timeout));

            // A tap on a notification, then a logout and a new sign-in: that login still reaches the main scene.
            player.Execute("wait 0.3");
            UTNotifications.Manager.Instance.Click(new UTNotifications.ReceivedNotification("", "", 0, new Dictionary<string, string> { ["type"] = "shop" }, "", 0));
            player.Execute("call MainSceneController.ShowSettings");
            // The settings panel must offer a LogoutButton for a Facebook login before its handler
            // is called directly.
            Assert.NotNull(GameObject.Find("LogoutButton"));
            player.Execute("call SettingsPanel.OnFBLogoutClick");

            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Play.Timeout));
            // After logout the device no longer counts as registered, which is what brings the
            // player back to the register scene.
            Assert.False(UserManager.Instance.IsRegistered());
            player.Execute("wait 0.3");
            player.Execute("call RegisterSceneController.RegisterWithFacebook");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene", Play.Timeout));
        }
    }

    [Fact]
    public void AFailedVersionCheckIsSentAgainUntilItAnswers()
    {
        // Unavailable lists request paths the server refuses. With /version in it, the bundle
        // still loads but the version check fails.
        using (ServerHandle server = Server.Start(new ServerSettings { Unavailable = { "/version" } }))
        {
            Play.FreshWorld();
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => LaunchManager.Instance.isBundleLoaded, Play.Timeout));
            // A second of frames after the bundle has loaded must not leave the launch scene. Once
            // the path is cleared, the check is sent again and the launch reaches the register
            // scene with no further input.
            player.Execute("wait 1");
            Assert.Equal("LaunchScene", Engine.ActiveScene);

            server.Do(s => s.Settings.Unavailable.Clear());
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Play.Timeout));
        }
    }

    [Fact]
    public void BackFromABriefPauseWhosePortRequestFailedTheSocketLogsInAgain()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Sevgi", out User user);
            player.Execute("pause");
            // Pause and resume make the app ask for the port again; with /port refused that
            // request fails, and a second later the socket is still down.
            server.Do(s => s.Settings.Unavailable.Add("/port"));
            player.Execute("resume");
            player.Execute("wait 1");
            Assert.False(WSAPI.Instance.IsConnected);

            server.Do(s => s.Settings.Unavailable.Clear());
            // Clearing the refusal is enough: the player retries on its own until it is logged in
            // again.
            Assert.True(player.RunFrames(() => RegisterLoginManager.Instance.isLoggedIn, Play.Timeout));

            // Back again while the servers are in maintenance: the launch scene shows its alert.
            player.Execute("pause");
            // This time resume meets maintenance, so the player must go back to the launch scene
            // and show the maintenance alert.
            server.Do(s => s.Settings.Maintenance = true);
            player.Execute("resume");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "LaunchScene" && Shows(player, "BAKIM UYARISI"), Play.Timeout));
        }
    }

    [Fact]
    public void AfterTheSwitchToAFacebookAccountADroppedSocketIsConnectedAgain()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            server.Do(s => s.NewUser("Yerel").FbId = Facebook.Unity.LocalFacebookUser.Id);
            Facebook.Unity.FB.LogOut();
            Runner player = Play.BootToMain(server, "Sevgi", out User user);
            player.Execute("call MainSceneController.ShowSettings");
            player.Execute("wait 0.5");
            player.Execute("call SettingsPanel.OnFBConnectClick");
            Assert.True(player.RunFrames(() => Shows(player, "Facebook İle Bağlan"), Play.Timeout));
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => RegisterLoginManager.Instance.isLoggedIn && ProfileViewModel.Instance.MyProfile.Name == "Yerel", Play.Timeout));

            // Past the connect loop's 3 s retry, the server drops the link.
            player.Execute("wait 4");
            // Every session the server holds is closed. The first wait sees the socket go down and
            // the second sees the player log back in, still with the Facebook account.
            server.Do(s => s.Sessions.ToList().ForEach(session => session.Close()));
            Assert.True(player.RunFrames(() => !WSAPI.Instance.IsConnected, Play.Timeout));
            Assert.True(player.RunFrames(() => RegisterLoginManager.Instance.isLoggedIn, Play.Timeout));
        }
    }

    [Fact]
    public void ASecondSessionShowsTheConnectionAlertAndOkLogsInAgain()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Sevgi", out User user);
            using (ClientWebSocket other = LogInElsewhere(user))
            {
                // The second login of the same account costs the player its session: the
                // connection alert shows and the socket is down.
                Assert.True(player.RunFrames(() => Shows(player, "BAĞLANTI SORUNU") && !WSAPI.Instance.IsConnected, Play.Timeout));
                // The predicate is always false, so this runs a full second, and the socket must
                // stay down: no reconnect happens until the alert's button is clicked.
                player.RunFrames(() => false, TimeSpan.FromSeconds(1));
                Assert.False(WSAPI.Instance.IsConnected);

                player.Execute("click yesButton");
                Assert.True(player.RunFrames(() => RegisterLoginManager.Instance.isLoggedIn, Play.Timeout));
            }
        }
    }
}

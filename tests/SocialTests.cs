using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvleTra;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>
/// The leaderboard, the friends center and the community, through the player's boot against the
/// server stand-in: the league and top 100, the friends ranking of a guest and of a Facebook
/// player, the league reward, a friend request accepted (also without a Facebook session), one
/// invite popup for a double tap, a community search and its filters, and an empty page after a
/// full one.
/// </summary>
public class SocialTests
{
    /// <summary>
    /// Every test takes its server from here with BotDelayMs at 300 and disposes it at the end of
    /// its using block.
    /// </summary>
    static ServerHandle Start()
    {
        return Server.Start(new ServerSettings { BotDelayMs = 300 });
    }

    static T Shown<T>(Runner player) where T : UnityEngine.Object
    {
        T shown = null;
        // The assignment inside the condition keeps the found object. RunFrames' result is
        // ignored, so on timeout this returns null and the caller fails on its own assert or on
        // the first use of the result.
        player.RunFrames(() => (shown = UnityEngine.Object.FindObjectOfType<T>()) != null, Play.Timeout);
        return shown;
    }

    /// <summary>How many screens the scene manager counts on screen (what AmIOnTop compares).</summary>
    static int Depth()
    {
        // Range(-10, 30) tries -10 through 19 and takes the first value AmIOnTop accepts. If none
        // is accepted, First throws InvalidOperationException and the test fails there.
        return Enumerable.Range(-10, 30).First(i => SceneManager.Instance.AmIOnTop(i));
    }

    /// <summary>A new player registers with Facebook and reaches the main scene with the profile.</summary>
    static Runner RegisterWithFacebook()
    {
        var player = new Runner();
        player.Boot();
        Assert.True(player.RunFrames(() => Engine.ActiveScene == "RegisterLoginScene", Play.Timeout));
        // The command names RegisterSceneController, so it is sent only once that scene is active.
        player.Execute("call RegisterSceneController.RegisterWithFacebook");
        // Scene and profile are checked in the same frame; the scene switch alone does not show
        // that the profile has arrived.
        Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null, Play.Timeout));
        return player;
    }

    static string[] Names(string screen, string label)
    {
        // Keeps the lines whose trimmed text begins with the label, a space and a quote, drops
        // those ending in an empty value, and returns the text between the quotes. With label
        // nameText, the line '  nameText "EMRE"' is trimmed, cut after 8 + 2 characters to 'EMRE"'
        // and stripped of its last quote to EMRE. A 'nameText ""' line is dropped, so empty cells
        // do not count.
        return screen.Split('\n').Where(l => l.TrimStart().StartsWith(label + " \"") && !l.EndsWith("\"\"")).Select(l => l.Trim().Substring(label.Length + 2).TrimEnd('"')).ToArray();
    }

    /// <summary>
    /// The player gets far more Xp than anyone, and one other user is moved to league 2. The league
    /// tab therefore lists every user but that one (all - 1 rows), with the player first. The top
    /// list, tab 2, lists all of them.
    /// </summary>
    [Fact]
    public void TheLeaderboardShowsTheLeagueThenTheTop100()
    {
        using (ServerHandle server = Start())
        {
            Runner player = Play.BootToMain(server, "Yusuf", out User user);
            int all = 0;
            server.Do(s =>
            {
                user.Xp = 1000000;
                s.FindUser("1001").League = 2;
                // Counted on the server together with the changes, so the row counts below compare
                // against the same set of users.
                all = s.Users.Count;
            });

            player.Execute("call MainSceneController.GotoLeaderboard");
            LeaderBoard board = Shown<LeaderBoard>(player);
            // The header text is awaited first; the league tab's other fields are read only once
            // it shows.
            Assert.True(player.RunFrames(() => board.HeaderText.text == "İLK 3'E GİR ÖDÜL KAZAN!", Play.Timeout));
            Assert.Equal("1.\nLİG", board.LeagueText.text);
            Assert.Equal(all - 1, board.GetNumberOfRowsForTableView(board.TableView));
            Assert.Equal("YUSUF", board.Top3[0].GetComponent<LeaderBoardCell>().Username.text);
            // The player's name must reach the screen dump too, not only the cell's label.
            Assert.Contains("Username \"YUSUF\"", player.Execute("screen"));

            player.Execute("call LeaderBoardTabPanel.SelectTab 2");
            // Switching tabs refills the table, so the row count is polled rather than read at
            // once.
            Assert.True(player.RunFrames(() => board.GetNumberOfRowsForTableView(board.TableView) == all, Play.Timeout));
            Assert.Equal("EN İYİLER ARASINDA YERİNİ AL!", board.HeaderText.text);

            // A second Escape while the board slides out does not leave the scene count a second time.
            int depth = Depth();
            player.Execute("key Escape");
            player.Execute("key Escape");
            Assert.True(player.RunFrames(() => board == null, Play.Timeout));
            // Depth was read before the first Escape; after both, the scene count must be exactly
            // one lower.
            Assert.Equal(depth - 1, Depth());
        }
    }

    /// <summary>
    /// Friendship is set on both sides, and friend 1007 gets 100 Xp more than the player. The
    /// friends tab, tab 1, must therefore hold two rows: the friend, shown as EMRE, first and the
    /// player second.
    /// </summary>
    [Fact]
    public void AGuestsFriendsRankingHoldsItsServerFriendsWithoutAskingFacebook()
    {
        using (ServerHandle server = Start())
        {
            Runner player = Play.BootToMain(server, "Yusuf", out User user);
            server.Do(s =>
            {
                user.Friends.Add("1007");
                s.FindUser("1007").Friends.Add(user.Id);
                s.FindUser("1007").Xp = user.Xp + 100;
            });

            player.Execute("call MainSceneController.GotoLeaderboard");
            LeaderBoard board = Shown<LeaderBoard>(player);
            Assert.True(player.RunFrames(() => board.HeaderText.text == "İLK 3'E GİR ÖDÜL KAZAN!", Play.Timeout));
            player.Execute("call LeaderBoardTabPanel.SelectTab 1");
            Assert.True(player.RunFrames(() => board.GetNumberOfRowsForTableView(board.TableView) == 2, Play.Timeout));
            Assert.Equal("EMRE", board.Top3[0].GetComponent<LeaderBoardCell>().Username.text);
            Assert.Equal("YUSUF", board.Top3[1].GetComponent<LeaderBoardCell>().Username.text);
            // The ranking must appear without this text on the screen; a guest's friends come from
            // the server.
            Assert.DoesNotContain("ARKADAŞ LİSTENE ULAŞAMADIK", player.Execute("screen"));
        }
    }

    /// <summary>
    /// A server user carries the Facebook id that LocalFacebookUser.Friends also lists, with 5000
    /// Xp. After a fresh Facebook registration, the friends tab must show two rows, with that user
    /// first as DENİZ, the Turkish upper-casing of its name.
    /// </summary>
    [Fact]
    public void AFacebookPlayerRanksAmongItsFacebookFriends()
    {
        using (ServerHandle server = Start())
        {
            Play.FreshWorld();
            server.Do(s =>
            {
                User friend = s.NewUser("Deniz");
                friend.FbId = "200000000000002";
                friend.Xp = 5000;
            });
            // Added before the player registers, so the client's Facebook friend list already
            // pairs this id with the server user's FbId.
            LocalFacebookUser.Friends.Add(new System.Collections.Generic.KeyValuePair<string, string>("200000000000002", "Deniz Ak"));
            try
            {
                Runner player = RegisterWithFacebook();

                player.Execute("call MainSceneController.GotoLeaderboard");
                LeaderBoard board = Shown<LeaderBoard>(player);
                Assert.True(player.RunFrames(() => board.HeaderText.text == "İLK 3'E GİR ÖDÜL KAZAN!", Play.Timeout));
                player.Execute("call LeaderBoardTabPanel.SelectTab 1");
                Assert.True(player.RunFrames(() => board.GetNumberOfRowsForTableView(board.TableView) == 2, Play.Timeout));
                Assert.Equal("DENİZ", board.Top3[0].GetComponent<LeaderBoardCell>().Username.text);
            }
            finally
            {
                // Cleared and logged out even when an assert fails, since the static friend list
                // and the Facebook session outlive this test.
                LocalFacebookUser.Friends.Clear();
                FB.LogOut();
            }
        }
    }

    /// <summary>
    /// The reward is granted before the client runs. A bot gets 1,000,000 Xp and the guest 999,999,
    /// so the guest ends second. LeagueEndsAt set to now makes the server close the league.
    /// </summary>
    [Fact]
    public void ThePlayerSecondInTheLeagueWhenItEndsIsShownTheRewardOnce()
    {
        using (ServerHandle server = Start())
        {
            User user = Play.StoreGuest(server, "Yusuf");
            server.Do(s =>
            {
                s.Users.Values.First(x => x.IsBot).Xp = 1000000;
                user.Xp = 999999;
                s.Settings.LeagueEndsAt = DateTime.UtcNow;
            });
            // Polls the server until it has written the guest's reward, so the boot that follows
            // finds it waiting.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { bool ended = false; server.Do(s => ended = user.LeaderboardReward != null); return ended; }, Play.Timeout));
            var player = new Runner();
            player.Boot();

            LeaderboardRewardPrefab reward = Shown<LeaderboardRewardPrefab>(player);
            // The rank text is awaited as the sign the popup has its data; header and prize are
            // read after it.
            Assert.True(player.RunFrames(() => reward.RankText.text == "2.", Play.Timeout));
            Assert.Equal("1. LİG", reward.HeaderText.text);
            Assert.Equal("20", reward.PrizeText.text);
            // The client profile no longer holds the reward once the popup is shown; this is the
            // "once" in the test's name.
            Assert.Null(ProfileViewModel.Instance.MyProfile.LeaderboardReward);
            // Closing the league also moved its next end more than six days ahead.
            server.Do(s => Assert.True(s.Settings.LeagueEndsAt > DateTime.UtcNow.AddDays(6)));
        }
    }

    /// <summary>
    /// Uses the same second-place setup as the reward test, but for a Facebook-linked user logged
    /// in through stored credentials. /upload_image is unavailable, so sharing the reward meets a
    /// failed upload.
    /// </summary>
    [Fact]
    public void ARewardShareWhoseImageUploadFailsTakesItsSpinnerAway()
    {
        using (ServerHandle server = Start())
        {
            Play.FreshWorld();
            User user = null;
            server.Do(s =>
            {
                user = s.NewUser("Yerel");
                user.FbId = LocalFacebookUser.Id;
                s.Users.Values.First(x => x.IsBot).Xp = 1000000;
                user.Xp = 999999;
                s.Settings.LeagueEndsAt = DateTime.UtcNow;
                s.Settings.Unavailable.Add("/upload_image");
            });
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { bool ended = false; server.Do(s => ended = user.LeaderboardReward != null); return ended; }, Play.Timeout));
            // Facebook credentials carrying the local Facebook id make the boot log in as the user
            // created above.
            UserManager.Instance.Credentials = new Credentials { LoginType = OKConstants.LoginType.Facebook, Credential1 = LocalFacebookUser.Id, Credential2 = "belirteç" };
            var player = new Runner();
            player.Boot();
            LeaderboardRewardPrefab reward = Shown<LeaderboardRewardPrefab>(player);
            Assert.True(player.RunFrames(() => reward.RankText.text == "2.", Play.Timeout));

            player.Execute("call LeaderboardRewardPrefab.Share");
            // The spinner must appear for the share and then be removed once the upload has
            // failed.
            Assert.NotNull(Shown<SceneActivityIndicator>(player));
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<SceneActivityIndicator>() == null, Play.Timeout));
        }
    }

    /// <summary>
    /// A friend request from 1007 lights the badge, and opening the friends center removes it. The
    /// request is then accepted from its row, and a double Escape must close the panel only once.
    /// </summary>
    [Fact]
    public void AFriendRequestLightsTheBadgeAndIsAcceptedInTheFriendsCenter()
    {
        using (ServerHandle server = Start())
        {
            Runner player = Play.BootToMain(server, "Yusuf", out User user);
            server.Do(s => s.SendFriendRequest(s.FindUser("1007"), user));
            Assert.True(player.RunFrames(() => GameObject.Find("FriendCenterNotification") != null, Play.Timeout));

            // A condition that is never true just runs frames for half a second, letting the main
            // scene settle before the counts are taken.
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            int depth = Depth();
            int errors = Engine.Exceptions.Count;
            // The server holds its answers while the panel opens and a search is typed, before its
            // friends have arrived.
            var held = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // The task blocks inside server.Do until release is set. held.Wait makes sure the
            // block is in place before the client acts.
            Task holding = Task.Run(() => server.Do(s => { held.Set(); release.Wait(); }));
            held.Wait();
            try
            {
                player.Execute("call MainSceneController.ShowFriends");
                Assert.Null(GameObject.Find("FriendCenterNotification"));
                player.RunFrames(() => true, Play.Timeout);
                player.Execute("type searchField em");
                player.Execute("call FriendsCenter.DidValueChanged");
            }
            finally
            {
                // Released in finally, so a failed step does not leave the server blocked;
                // holding.Wait then waits for the blocked call to end.
                release.Set();
                holding.Wait();
            }
            // Opening the panel and searching before the friends arrived must have raised no
            // exception.
            Assert.Equal(errors, Engine.Exceptions.Count);
            const string row = "TVMain/content/friendsCenterCellPrefab(Clone)";
            // The action buttons mark a row whose request is still pending, and the search for
            // "em" keeps only EMRE.
            Assert.True(player.RunFrames(() => GameObject.Find(row + "/ActionButtonPanel") != null, Play.Timeout));
            Assert.Equal(new[] { "EMRE" }, Names(player.Execute("screen"), "nameText"));

            player.Execute("call " + row + "/FriendsCenterCell.AcceptFriendRequest");
            // After accepting, the row stays but loses its buttons, and the server counts 1007 as
            // a friend.
            Assert.True(player.RunFrames(() => GameObject.Find(row + "/ActionButtonPanel") == null, Play.Timeout));
            server.Do(s => Assert.Contains("1007", user.Friends));
            Assert.NotNull(GameObject.Find(row));

            // A second Escape while the panel slides out closes it only once.
            int closed = 0;
            var listener = new GameObject("listener");
            // The listener object owns the observer; each FriendCenterClosed notification adds one
            // to closed.
            NotificationCenter.Instance.AddObserver(listener, OKConstants.NotificationType.FriendCenterClosed, n => closed++);
            player.Execute("key Escape");
            player.Execute("key Escape");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<FriendsCenter>() == null, Play.Timeout));
            // Runs half a second more so that a late second close would still be counted.
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.Equal(1, closed);
            // The scene count must return to its value from before the panel opened.
            Assert.Equal(depth, Depth());
            Assert.Equal(errors, Engine.Exceptions.Count);
        }
    }

    /// <summary>
    /// Tests a Facebook login with no Facebook session: FB.LogOut runs before the boot. A friend
    /// request must still light the badge without raising exceptions.
    /// </summary>
    [Fact]
    public void AFacebookPlayerWithoutAFacebookSessionStillHearsOfAFriendRequest()
    {
        using (ServerHandle server = Start())
        {
            Play.FreshWorld();
            FB.LogOut();
            User user = null;
            // Setting FbId to the local Facebook id pairs this server user with the credentials
            // below.
            server.Do(s => (user = s.NewUser("Yerel")).FbId = LocalFacebookUser.Id);
            UserManager.Instance.Credentials = new Credentials { LoginType = OKConstants.LoginType.Facebook, Credential1 = LocalFacebookUser.Id, Credential2 = "belirteç" };
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null, Play.Timeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));

            int errors = Engine.Exceptions.Count;
            server.Do(s => s.SendFriendRequest(s.FindUser("1007"), user));
            Assert.True(player.RunFrames(() => GameObject.Find("FriendCenterNotification") != null, Play.Timeout));
            Assert.Equal(errors, Engine.Exceptions.Count);
        }
    }

    /// <summary>
    /// Two invite taps 0.1 s apart must leave a single FriendsInvite. None of the exceptions raised
    /// since the first tap may come from FriendsInvite.OnDestroy.
    /// </summary>
    [Fact]
    public void ASecondTapOnInviteOpensOneInvitePopup()
    {
        using (ServerHandle server = Start())
        {
            Play.FreshWorld();
            try
            {
                Runner player = RegisterWithFacebook();
                player.Execute("call MainSceneController.ShowFriends");
                Shown<FriendsCenter>(player);

                int errors = Engine.Exceptions.Count;
                player.Execute("call FriendsCenter.InviteFacebookFriends");
                player.Execute("wait 0.1");
                player.Execute("call FriendsCenter.InviteFacebookFriends");
                player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
                Assert.Single(UnityEngine.Object.FindObjectsOfType<FriendsInvite>());
                // Skip(errors) keeps only the exceptions raised after the taps began.
                Assert.DoesNotContain(Engine.Exceptions.Skip(errors), e => e.StackTrace.Contains("FriendsInvite.OnDestroy"));
            }
            finally
            {
                FB.LogOut();
            }
        }
    }

    /// <summary>
    /// A guest tapping invite must be shown the Facebook connect text in fbButtonText, and no
    /// FriendsInvite may be created.
    /// </summary>
    [Fact]
    public void AGuestInvitingFacebookFriendsIsAskedToConnectFacebook()
    {
        using (ServerHandle server = Start())
        {
            Runner player = Play.BootToMain(server, "Yusuf", out User user);
            player.Execute("call MainSceneController.ShowFriends");
            Shown<FriendsCenter>(player);
            player.Execute("call FriendsCenter.InviteFacebookFriends");
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.Contains("fbButtonText \"FACEBOOK İLE BAĞLAN\"", player.Execute("screen"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<FriendsInvite>());
        }
    }

    /// <summary>
    /// The community first lists eight players. Searching "er" keeps DERYA, MERVE and SERKAN,
    /// compared after sorting so their order is not checked. An empty search brings back all eight.
    /// </summary>
    [Fact]
    public void ACommunitySearchShowsTheMatchesAndAnEmptySearchTheListAgain()
    {
        using (ServerHandle server = Start())
        {
            Runner player = Play.BootToMain(server, "Yusuf", out User user);
            player.Execute("call MainSceneController.ShowCommunity");
            Assert.True(player.RunFrames(() => Names(player.Execute("screen"), "playerName").Length == 8, Play.Timeout));

            player.Execute("type SearchField er");
            player.Execute("call CommunityList.DidTapToSearch");
            string[] expected = { "DERYA", "MERVE", "SERKAN" };
            Assert.True(player.RunFrames(() => Names(player.Execute("screen"), "playerName").OrderBy(n => n).SequenceEqual(expected), Play.Timeout));

            // A type command with no text leaves the field empty, so this search is the empty one.
            player.Execute("type SearchField");
            player.Execute("call CommunityList.DidTapToSearch");
            Assert.True(player.RunFrames(() => Names(player.Execute("screen"), "playerName").Length == 8, Play.Timeout));
        }
    }

    /// <summary>
    /// Scrolling to the end of a full page of 48 players brings in the next page. When that page is
    /// empty, only the footer row may go, both for the plain list and for a search.
    /// </summary>
    [Fact]
    public void AnEmptyPageAfterAFullOneKeepsThePlayersShown()
    {
        using (ServerHandle server = Start())
        {
            Runner player = Play.BootToMain(server, "Yusuf", out User user);
            server.Do(s =>
            {
                // Filling up to 48 accounts makes one full page; only 1007 gets a VIP end, 86400
                // past ServerState.Now().
                while (s.Users.Count < 48)
                {
                    s.NewUser("Oyuncu");
                }
                foreach (User x in s.Users.Values)
                {
                    x.VipEndsAt = x.Id == "1007" ? ServerState.Now() + 86400 : 0;
                }
            });
            player.Execute("call MainSceneController.ShowCommunity");
            CommunityList list = Shown<CommunityList>(player);
            // Twelve rows of four and the footer row, 120 high, at the bottom of the list.
            Assert.True(player.RunFrames(() => list.GetNumberOfRowsForTableView(list.TVMain) == 13, Play.Timeout));
            // Scrolls to the bottom of the content: 12 rows of 595 plus the 120 footer, less the
            // screen height. On a 1920-high screen that is 7140 + 120 - 1920 = 5340.
            player.Execute("call TVMain/TableView.set_scrollY " + (12 * 595 + 120 - Screen.height));
            // The footer goes and 12 rows stay. The count is checked again half a second later, so
            // a late reload that empties the list would fail.
            Assert.True(player.RunFrames(() => list.GetNumberOfRowsForTableView(list.TVMain) == 12, Play.Timeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.Equal(12, list.GetNumberOfRowsForTableView(list.TVMain));
            Assert.NotEmpty(Names(player.Execute("screen"), "playerName"));

            // One VIP player, a search with no match, then an empty search: the player again, no footer.
            player.Execute("call CommunityList.ShowFilter");
            // VIP slider at 0 limits the list to VIP players, here only EMRE.
            player.Execute("type VIPSlider 0");
            player.Execute("call CommunityFilter.SearchCommunity");
            Assert.True(player.RunFrames(() => Names(player.Execute("screen"), "playerName").SequenceEqual(new[] { "EMRE" }), Play.Timeout));
            player.Execute("type SearchField zzz");
            player.Execute("call CommunityList.DidTapToSearch");
            Assert.True(player.RunFrames(() => Names(player.Execute("screen"), "playerName").Length == 0, Play.Timeout));
            player.Execute("type SearchField");
            player.Execute("call CommunityList.DidTapToSearch");
            // Read without polling, so the filtered list must be back as soon as the call returns.
            Assert.Equal(new[] { "EMRE" }, Names(player.Execute("screen"), "playerName"));

            // A search that fills exactly one page keeps its results when the next page is empty.
            server.Do(s =>
            {
                // These 48 accounts are expected to make the search "kaan" fill exactly one page:
                // 12 rows and the footer.
                for (int i = 0; i < 48; i++)
                {
                    s.NewUser("Kaan" + i);
                }
            });
            player.Execute("type SearchField kaan");
            player.Execute("call CommunityList.DidTapToSearch");
            Assert.True(player.RunFrames(() => list.GetNumberOfRowsForTableView(list.TVMain) == 13, Play.Timeout));
            player.Execute("call TVMain/TableView.set_scrollY " + (12 * 595 + 120 - Screen.height));
            Assert.True(player.RunFrames(() => list.GetNumberOfRowsForTableView(list.TVMain) == 12, Play.Timeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.Equal(12, list.GetNumberOfRowsForTableView(list.TVMain));
        }
    }

    /// <summary>
    /// The expected list is built on the server: female VIP users ordered by coin, highest first,
    /// with names upper-cased the Turkish way. Reopening the filter must show the gender, VIP,
    /// online and dropdown choices as they were left.
    /// </summary>
    [Fact]
    public void TheCommunityFiltersAskForTheirPlayersAndShowThemAgainWhenReopened()
    {
        using (ServerHandle server = Start())
        {
            Runner player = Play.BootToMain(server, "Yusuf", out User user);
            string[] expected = null;
            server.Do(s => expected = s.Users.Values.Where(x => x.Gender == "female" && x.IsVip).OrderByDescending(x => x.Coin).Select(x => x.Name.ToUpperTR()).ToArray());
            player.Execute("call MainSceneController.ShowCommunity");
            Shown<CommunityList>(player);
            player.Execute("call CommunityList.ShowFilter");
            player.Execute("type GenderSlider 0");
            player.Execute("type VIPSlider 0");
            // Given how expected is sorted, dropdown item 1 must be the choice that orders by
            // coin.
            player.Execute("call CommunityFilterDropDown.SelectItem 1");
            player.Execute("call CommunityFilter.SearchCommunity");
            Assert.True(player.RunFrames(() => Names(player.Execute("screen"), "playerName").SequenceEqual(expected), Play.Timeout));

            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            player.Execute("call CommunityList.ShowFilter");
            string screen = player.Execute("screen");
            Assert.Contains("GenderSliderText \"KADIN\"", screen);
            Assert.Contains("VIPSliderText \"VIP\"", screen);
            // The online slider was not touched and must keep its default text.
            Assert.Contains("OnlineSliderText \"HEPSİ\"", screen);
            Assert.Contains("DrowDownText \"ALTIN\"", screen);
        }
    }
}

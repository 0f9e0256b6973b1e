using System;
using System.Linq;
using System.Threading;
using EvleTra;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;
using User = GameServer.User;

/// <summary>
/// Quick play, rooms and tables, invitations, sitting and starting a game, and the way back to the
/// last seat, through the player's boot against the server stand-in.
/// </summary>
public class TablesTests
{
    /// <summary>
    /// Null when no GameSceneController is in the scene, so reading Game.Me before GameScene loads
    /// throws.
    /// </summary>
    static GameSceneController Game => UnityEngine.Object.FindObjectOfType<GameSceneController>();

    /// <summary>
    /// First throws when no panel has the id, so call it only once that table is shown.
    /// </summary>
    static TablePanel Table(int id) => UnityEngine.Object.FindObjectsOfType<TablePanel>().First(t => t.id == id);

    /// <summary>
    /// Matches anywhere in the screen dump, markup included, which is why one check below looks for
    /// "1.000&lt;/color&gt;".
    /// </summary>
    static bool Shows(Runner player, string text) => player.Execute("screen").Contains(text);

    /// <summary>
    /// Boots with a stored guest whose account is arranged first, up to the main scene and a few
    /// frames on, when its objects have started.
    /// </summary>
    static Runner Boot(ServerHandle server, string name, out User user, Action<User> arrange = null)
    {
        // An out parameter cannot be used inside a lambda, so the closure takes the copy u.
        User u = user = Play.StoreGuest(server, name);
        // arrange runs on the server before the client boots, so the first login already sees the
        // changed account.
        server.Do(s => arrange?.Invoke(u));
        var player = new Runner();
        player.Boot();
        Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null, Play.Timeout));
        player.Execute("wait 0.3");
        return player;
    }

    static void ToRooms(Runner player)
    {
        player.Execute("call MainSceneController.SelectRoom");
        // BetText is awaited as well as the scene name, so the scene's contents are in place
        // before the caller goes on.
        Assert.True(player.RunFrames(() => Engine.ActiveScene == "RoomsScene" && GameObject.Find("BetText") != null, Play.Timeout));
    }

    /// <summary>
    /// Quick play must give the player a server seat and show that same seat on the client's own
    /// panel, with South hidden. The name, upper-cased the Turkish way, must be on screen.
    /// </summary>
    [Fact]
    public void QuickPlayFromTheMainSceneSeatsThePlayerAtATable()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = Boot(server, "Kerim", out User user);

            player.Execute("call MainSceneController.QuickPlay");

            Assert.True(player.RunFrames(() => Engine.ActiveScene == "GameScene" && Game.Me.isActiveAndEnabled && Game.Me.GetPlayer() != null, Play.Timeout));
            int seat = -1;
            server.Do(s => seat = user.Seat);
            Assert.True(seat >= 0);
            Assert.Equal(seat, Game.Me.GetPlayer().Seat);
            // While seated, the player's panel is Me; South shows again only after standing, as
            // the invitation test checks.
            Assert.False(Game.South.isActiveAndEnabled);
            Assert.True(Shows(player, "KERİM"));
        }
    }

    /// <summary>
    /// With no table bots and 500 coins, bot 1000 is seated at table 101 through InviteToTable,
    /// which blocks the rooms-scene North button until it stands. A second bot then sits and leaves
    /// at once. The North button must then put the player at table 101, seat 0.
    /// </summary>
    [Fact]
    public void ASeatChosenInTheRoomsSceneSeatsThePlayerAtThatTableAfterOthersSitAndStand()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, TableBots = 0 }))
        {
            Runner player = Boot(server, "Sevgi", out User user, u => u.Coin = 500);
            ToRooms(player);
            User bot = null;
            server.Do(s =>
            {
                bot = s.FindUser("1000");
                s.InviteToTable(bot, s.FindUser("1001"));
            });
            // The client upper-cases names the Turkish way, so the bot's name is converted the
            // same way before the screen is searched.
            string name = bot.Name.ToUpperTR();
            Assert.True(player.RunFrames(() => Shows(player, name), Play.Timeout));
            Assert.False(Table(101).NorthSitButton.IsActive());

            server.Do(s => s.Stand(bot));
            Assert.True(player.RunFrames(() => Table(101).NorthSitButton.IsActive(), Play.Timeout));
            Assert.False(Shows(player, name));

            // One who sits and leaves at once: the avatar asked for comes to an emptied seat.
            int errors = Engine.Exceptions.Count;
            server.Do(s =>
            {
                User passer = s.FindUser("1002");
                s.InviteToTable(passer, s.FindUser("1001"));
                s.LeaveTable(passer);
            });
            // One second of frames lets the sit and leave arrive; no new exception may come from
            // them.
            player.RunFrames(() => false, TimeSpan.FromSeconds(1));
            Assert.Equal(errors, Engine.Exceptions.Count);

            // Invokes the button's onClick as a tap would.
            Table(101).NorthSitButton.onClick.Invoke();

            Assert.True(player.RunFrames(() => Engine.ActiveScene == "GameScene" && Game.Me.GetPlayer() != null, Play.Timeout));
            int table = 0, seat = -1;
            server.Do(s => { table = user.Table.Id; seat = user.Seat; });
            Assert.Equal(101, table);
            Assert.Equal(0, seat);
        }
    }

    /// <summary>
    /// With a 1000 ms countdown and two table bots, quick play leads to the start panel. The
    /// owner's start brings the countdown text and then the deck, after which the seats and piles
    /// are checked from seat 0.
    /// </summary>
    [Fact]
    public void TheOwnerStartsAndThePlayerSitsSouthBetweenTheNeighboursPiles()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, CountdownMs = 1000, TableBots = 2 }))
        {
            Runner player = Boot(server, "Orhan", out User user);
            player.Execute("call MainSceneController.QuickPlay");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "GameScene" && Game.Deck.StartGamePanel.activeInHierarchy && Game.East.GetPlayer() != null && Game.North.GetPlayer() != null, Play.Timeout));

            player.Execute("call Deck.OnStartClicked");
            Assert.True(player.RunFrames(() => Shows(player, "sn içinde başlıyor"), Play.Timeout));
            Assert.True(player.RunFrames(() => Game.Deck.IsInitialized, Play.Timeout));

            // Quick play took seat 0; the bots sat at 1 and 2. Seen from seat 0, the next seat is
            // East, the one after it North, and West (seat 3) is empty.
            GameSceneController game = Game;
            Assert.Equal(0, game.Me.GetPlayer().Seat);
            Assert.Equal(1, game.East.GetPlayer().Seat);
            Assert.Equal(2, game.North.GetPlayer().Seat);
            Assert.Null(game.West.GetPlayer());
            // I throw on the pile East draws from and draw from the one North, the seat before
            // mine, throws on.
            Assert.Same(game.SouthEast, game.Me.Next);
            Assert.Same(game.Me.Next, game.East.Prev);
            Assert.Same(game.SouthWest, game.Me.Prev);
            Assert.Same(game.Me.Prev, game.North.Next);
            Assert.Equal(OKConstants.SideType.Throwable, game.SouthEast.Type);
            Assert.Equal(OKConstants.SideType.Receivable, game.SouthWest.Type);
        }
    }

    /// <summary>
    /// Uses default settings and 5000 coins. RemoveRange(1, 5) leaves the second room, Rooms[1],
    /// with only its first table, and needs at least six tables there. Clicking room1 must then
    /// show table 101, and a slide stopped halfway must not stop the next slide from showing table
    /// 103.
    /// </summary>
    [Fact]
    public void AfterARoomOfOneTableTheNextRoomsTablesShowAndAStoppedSlideLetsTheNextOneGo()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            // With 5.000 coins the player is first taken to the second room, here of one table.
            Runner player = Boot(server, "Ece", out User user, u => u.Coin = 5000);
            server.Do(s => s.Rooms[1].Tables.RemoveRange(1, 5));
            player.Execute("call MainSceneController.SelectRoom");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RoomsScene" && GameObject.Find("room1") != null, Play.Timeout));
            // Before room1 is clicked, the server already holds the player in the room with Id 2.
            server.Do(s => Assert.Equal(2, user.Room.Id));

            player.Execute("click room1");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectsOfType<TablePanel>().Any(t => t.id == 101), Play.Timeout));

            // A slide stopped halfway leaves the buttons working: the next one shows the next table.
            Slider slider = UnityEngine.Object.FindObjectOfType<Slider>();
            player.Execute("call Slider.toRightButton");
            player.Execute("call Slider.stopSliding");
            player.Execute("call Slider.toRightButton");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectsOfType<TablePanel>().Any(t => t.id == 103), Play.Timeout));
            // The scroll rect must still scroll horizontally after the stopped slide.
            Assert.True(slider.scrollRect.horizontal);
        }
    }

    /// <summary>
    /// With 50 coins, quick play shows the YETERSİZ ALTIN prompt and its yes opens the shop. A
    /// second later, the client must still be in the main scene with no server table.
    /// </summary>
    [Fact]
    public void WithTooFewCoinsQuickPlayOffersTheShopInsteadOfATable()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Boot(server, "Nazlı", out User user, u => u.Coin = 50);

            player.Execute("call MainSceneController.QuickPlay");

            Assert.True(player.RunFrames(() => Shows(player, "YETERSİZ ALTIN"), Play.Timeout));
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => GameObject.Find("ShopPanel(Clone)") != null, Play.Timeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(1));
            Assert.Equal("MainScene", Engine.ActiveScene);
            server.Do(s => Assert.Null(user.Table));
        }
    }

    /// <summary>
    /// With every room's tables cleared, quick play shows MASA YOK and the client stays in the main
    /// scene.
    /// </summary>
    [Fact]
    public void QuickPlayWithNoTableLeftSaysSo()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Boot(server, "Yavuz", out User user);
            server.Do(s => s.Rooms.ForEach(r => r.Tables.Clear()));

            player.Execute("call MainSceneController.QuickPlay");

            Assert.True(player.RunFrames(() => Shows(player, "MASA YOK"), Play.Timeout));
            Assert.Equal("MainScene", Engine.ActiveScene);
        }
    }

    /// <summary>
    /// MaxUserCount 0 makes every room full, so selecting a room shows ODA DOLU! and no BetText.
    /// Raising it to 200 before the yes lets the retry reach the rooms scene, with a server room
    /// set.
    /// </summary>
    [Fact]
    public void AFullRoomSaysSoAndItsOkTriesAgain()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Boot(server, "Berk", out User user);
            server.Do(s => s.Rooms.ForEach(r => r.MaxUserCount = 0));
            player.Execute("call MainSceneController.SelectRoom");
            Assert.True(player.RunFrames(() => Shows(player, "ODA DOLU!"), Play.Timeout));
            Assert.Null(GameObject.Find("BetText"));

            server.Do(s => s.Rooms.ForEach(r => r.MaxUserCount = 200));
            player.Execute("click yesButton");

            Assert.True(player.RunFrames(() => GameObject.Find("BetText") != null, Play.Timeout));
            server.Do(s => Assert.NotNull(user.Room));
        }
    }

    /// <summary>
    /// Room 4's table is awaited by its bet label. An East seat there must be refused with the
    /// Sadece VIP prompt, and the yes must open the shop.
    /// </summary>
    [Fact]
    public void AVipTableRefusesANonVipSeatAndOffersVip()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = Boot(server, "Cansu", out User user);
            ToRooms(player);
            player.Execute("click room4");
            Assert.True(player.RunFrames(() => Shows(player, "1.000</color>"), Play.Timeout));

            player.Execute("click EastSitButton");

            Assert.True(player.RunFrames(() => Shows(player, "Sadece VIP"), Play.Timeout));
            Assert.Equal("GameScene", Engine.ActiveScene);
            // Me has no player, so the client only watches the table; the server keeps the seat at
            // -1.
            Assert.Null(Game.Me.GetPlayer());
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => GameObject.Find("ShopPanel(Clone)") != null, Play.Timeout));
            server.Do(s => Assert.Equal(-1, user.Seat));
        }
    }

    /// <summary>
    /// Bot 1002 invites the player, and accepting lands it at the bot's table with the bot North,
    /// watching with the stand button disabled. Sitting West takes seat 1, while standing and
    /// leaving each need a yes. Each step is checked on the server.
    /// </summary>
    [Fact]
    public void AnAcceptedInvitationJoinsTheInvitersTableWhereThePlayerSitsStandsAndLeaves()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, TableBots = 0 }))
        {
            Runner player = Boot(server, "Tuna", out User user);
            User bot = null;
            server.Do(s => s.InviteToTable(bot = s.FindUser("1002"), user));

            Assert.True(player.RunFrames(() => Shows(player, "DAVET"), Play.Timeout));
            Assert.True(Shows(player, bot.Name.ToUpperTR() + " seni"));
            player.Execute("click yesButton");

            Assert.True(player.RunFrames(() => Engine.ActiveScene == "GameScene" && Game.North.GetPlayer() != null, Play.Timeout));
            Assert.Equal(bot.Id, Game.North.GetPlayer().Id);
            server.Do(s => Assert.Same(bot.Table, user.Table));
            Assert.False(Game.Menu.StandButton.enabled);

            // A watcher sits on an empty seat, stands and leaves.
            Game.West.SitPanel.OnClick();
            Assert.True(player.RunFrames(() => Game.Me.GetPlayer() != null, Play.Timeout));
            Assert.Equal(1, Game.Me.GetPlayer().Seat);
            Assert.True(Game.Menu.StandButton.enabled);
            Game.Menu.StandTable();
            player.Execute("click yesButton");
            // Standing swaps the panels back: South shows and Me is hidden.
            Assert.True(player.RunFrames(() => Game.South.isActiveAndEnabled && !Game.Me.isActiveAndEnabled, Play.Timeout));
            server.Do(s => Assert.Equal(-1, user.Seat));
            Game.Menu.LeaveTable();
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RoomsScene" && GameObject.Find("BetText") != null, Play.Timeout));
            server.Do(s => Assert.Null(user.Table));
        }
    }

    /// <summary>
    /// With no coins and no gems, an accepted invitation gets the YETERSİZ ALTIN answer. The answer
    /// must stay up after the invitation's window has gone, and its yes must open the shop.
    /// </summary>
    [Fact]
    public void AnInvitationToATableThePlayerCannotAffordOffersTheShopAndTheOfferStays()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, TableBots = 0 }))
        {
            Runner player = Boot(server, "Ece", out User user, u => { u.Coin = 0; u.Gem = 0; });
            server.Do(s => s.InviteToTable(s.FindUser("1002"), user));
            Assert.True(player.RunFrames(() => Shows(player, "DAVET"), Play.Timeout));
            player.Execute("click yesButton");

            // The answer comes while the invitation's window is still sliding out.
            Assert.True(player.RunFrames(() => Shows(player, "YETERSİZ ALTIN"), Play.Timeout));
            // 0.6 s covers the slide-out; the message must still be there after it, so closing the
            // invitation did not take it down.
            player.Execute("wait 0.6");
            Assert.True(Shows(player, "YETERSİZ ALTIN"));
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => GameObject.Find("ShopPanel(Clone)") != null, Play.Timeout));
        }
    }

    /// <summary>
    /// With one table bot, quick play seats the player at 0 and the bot at 1 (East). The server
    /// closes the session and the bot stands while the player is away. After reconnecting, the
    /// client must show East empty, a new server session, seat 0 and GameScene.
    /// </summary>
    [Fact]
    public void AfterADroppedConnectionThePlayerIsBackAtTheSameSeat()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, TableBots = 1 }))
        {
            Runner player = Boot(server, "Deniz", out User user);
            player.Execute("call MainSceneController.QuickPlay");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "GameScene" && Game.East.GetPlayer() != null, Play.Timeout));
            Session first = null;
            User bot = null;
            // Seats[1] is the bot's seat, the East panel as seen from seat 0.
            server.Do(s => { first = user.Session; bot = user.Table.Seats[1]; });

            // While the player is away the bot leaves; only the table the server sends back on
            // go_last_seat can tell.
            server.Do(s => first.Close());
            // Waits until the server has cleared the session, so the table changes below happen
            // while the player is away.
            Assert.True(SpinWait.SpinUntil(() => { bool gone = false; server.Do(s => gone = user.Session == null); return gone; }, Play.Timeout));
            // TableBots drops to 0 before the bot stands; the test then expects East to stay
            // empty.
            server.Do(s => { s.Settings.TableBots = 0; s.Stand(bot); });

            Assert.True(player.RunFrames(() => Game.East.GetPlayer() == null, Play.Timeout));
            // The reconnection must have opened a new server session.
            server.Do(s => Assert.NotSame(first, user.Session));
            Assert.Equal(0, Game.Me.GetPlayer().Seat);
            Assert.Equal("GameScene", Engine.ActiveScene);
        }
    }
}

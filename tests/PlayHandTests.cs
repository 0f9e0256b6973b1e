/*
 * The server-backed tests boot to the main scene, rig every table on the server through server.Do
 * (its Dealer seat, and NextDeck for a stacked deal) and start QuickPlay. They then drive the rack
 * with runner commands such as drag, click and call, checking both the player's view and the
 * server's table. The other tests build a GameSceneController held inactive with Scene, fill its
 * Deck with SetData and call the rack, drop-target and view-model methods directly, stepping
 * Engine.Frame where a layout needs a frame. Tiles are Tile(type, value) on the server and Card on
 * the player; C and Key convert between them, and Row prints a row of cells with _ for an empty
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using EvleTra;
using GameServer;
using Newtonsoft.Json.Linq;
using OKConstants;
using UnityEngine;
using UnityPlayer;
using Xunit;
using Tile = GameServer.Tile;

/// <summary>
/// Tile play at the game table: a hand played through the player against the server stand-in's
/// opponents to the game end panel, and the rules the rack, the drop targets and the view model rest on.
/// </summary>
public class PlayHandTests
{
    /// <summary>
    /// Sign is the first tile of every stacked deck below. The asserted keys show type 1 as Black,
    /// 2 Blue, 3 Red, 4 Yellow and 0 the false joker, so Sign is Yellow-5.
    /// </summary>
    static readonly Tile Sign = new Tile(4, 5);
    /// <summary>
    /// Black 1 to 4, Blue 5 to 7, Red 9 to 11 and Yellow 10 to 12; Last (Yellow-13) extends the
    /// yellow run to four.
    /// </summary>
    static readonly Tile[] Runs = { new Tile(1, 1), new Tile(1, 2), new Tile(1, 3), new Tile(1, 4), new Tile(2, 5), new Tile(2, 6), new Tile(2, 7), new Tile(3, 9), new Tile(3, 10), new Tile(3, 11), new Tile(4, 10), new Tile(4, 11), new Tile(4, 12) };
    static readonly Tile[] Spares = { new Tile(2, 1), new Tile(3, 3) };
    static readonly Tile Last = new Tile(4, 13);

    [Fact]
    public void AHandIsSortedThrownDrawnFromBothPilesAndFinished()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { TableBots = 3, BotDelayMs = 300, CountdownMs = 500 }))
        {
            Runner player = Play.BootToMain(server, "Ali", out User user);
            // A fresh table seats me first; I start (the dealer sits before me) with four runs short of
            // one tile and two spares; the seventh tile the deck gives after the deal is that tile.
            List<Tile> rest = Enumerable.Range(0, 106).Select(i => i < 2 ? new Tile(0, 0) : new Tile(1 + (i - 2) / 26, 1 + (i - 2) / 2 % 13)).ToList();
            // rest starts as the full 106-tile set. Indices 0 and 1 are the two false jokers; from
            // i = 2 on, the type is 1 + (i - 2) / 26 and the value 1 + (i - 2) / 2 % 13. So i = 2
            // and 3 both give Black-1, i = 27 gives Black-13 and i = 28 starts Blue at 1.
            // List.Remove then drops the first equal tile for each of the 17 rigged ones, leaving
            // 89.
            foreach (Tile t in Runs.Concat(Spares).Append(Sign).Append(Last))
            {
                rest.Remove(t);
            }
            // The order is Sign at index 0, my 15 tiles at 1 to 15, 48 tiles of rest at 16 to 63,
            // Last at 64 and the other 41 after it, so the deck keeps all 106 tiles.
            List<Tile> stacked = Runs.Prepend(Sign).Concat(Spares).Concat(rest.Take(48)).Append(Last).Concat(rest.Skip(48)).ToList();
            // Every table of every room gets the same Dealer and deck, so whichever table
            // QuickPlay joins is rigged.
            server.Do(s => s.Rooms.SelectMany(r => r.Tables).ToList().ForEach(t => { t.Dealer = 2; t.NextDeck = stacked; }));
            player.Execute("call MainSceneController.QuickPlay");
            GameSceneController scene = null;
            // scene is captured inside the predicate; 15 tiles on the rack means the deal has
            // arrived.
            Assert.True(player.RunFrames(() => (scene = Object.FindObjectOfType<GameSceneController>()) != null && scene.Deck.GetHand().Count == 15, Play.Timeout));
            Deck deck = scene.Deck;

            Assert.Equal(0, user.Seat);

            // Unsorted, the rack is one long group: the finish is refused and the tile comes back.
            player.Execute("drag TopCells0/CardPanel(Clone) Middle");
            // The wait ends when the refused tile has stopped moving and the hand still has 15;
            // the key shows it is the same Black-1 back in TopCells[0].
            Assert.True(player.RunFrames(() => deck.TopCells[0].CardPanel?.IsMoving == false && deck.GetHand().Count == 15, Play.Timeout));
            Assert.Equal("Black-1", deck.TopCells[0].CardPanel.GetCard().Key());

            player.Execute("click OrderSerial");
            player.Execute("wait 0.1");
            // After OrderSerial the top row holds three runs with a gap after each. The bottom row
            // holds the yellow run on the left and the two spares at the right end, in 13 cells
            // per row.
            Assert.Equal("Black-1 Black-2 Black-3 Black-4 _ Blue-5 Blue-6 Blue-7 _ Red-9 Red-10 Red-11 _", Row(deck.TopCells));
            Assert.Equal("Yellow-10 Yellow-11 Yellow-12 _ _ _ _ _ _ _ _ Blue-1 Red-3", Row(deck.BottomCells));

            // Blue-1 from cell 11 goes onto my throw pile, ending my first turn before the emoji
            // is sent.
            player.Execute("drag BottomCells11/CardPanel(Clone) SouthEast");
            player.Execute("click TableEmojiChatPanel/EmojiBtns0");
            var emojis = new HashSet<EmojiPanel>();
            // Each frame's EmojiPanel objects go into a set, so the wait ends once two distinct
            // panels have been seen, even if they never exist at the same time.
            Assert.True(player.RunFrames(() => { emojis.UnionWith(Object.FindObjectsOfType<EmojiPanel>()); return emojis.Count == 2; }, Play.Timeout));
            Assert.Equal("", player.Execute("call ChatButtonScript.ShowChatPanel"));

            // Their turns: each opponent draws and throws; the one before me throws on my left pile.
            Assert.True(player.RunFrames(() => scene.Middle.TurnState == TurnState.CardDraw && scene.SouthWest.stack.Count == 1, Play.Timeout));
            // 58 tiles are dealt (the sign, my 15 and 14 to each of three opponents), which leaves
            // 48 in the deck; three opponent draws bring it to 45, and three more put Last up as
            // the seventh draw.
            Assert.Equal("45", scene.Middle.DeckCards.text);
            Assert.Equal("Blue-1", scene.SouthEast.stack.Peek().GetCard().Key());
            // I take it onto my last cell; the tile there moves aside into the gap.
            player.Execute("drag SouthWest/CardPanel(Clone) BottomCells12");
            // Both conditions matter: the taken tile must have settled in cell 12 and the
            // displaced Red-3 must have stopped in cell 11 before their keys are read.
            Assert.True(player.RunFrames(() => deck.BottomCells[12].CardPanel?.IsDraggable == true && deck.BottomCells[11].CardPanel?.IsMoving == false, Play.Timeout));
            Assert.Empty(scene.SouthWest.stack);
            Assert.Equal("Red-3", deck.BottomCells[11].CardPanel.GetCard().Key());
            Card taken = deck.BottomCells[12].CardPanel.GetCard();
            // The server's LastTaken must be the same tile, rebuilt from the Card's type and
            // value.
            server.Do(s => Assert.Equal(user.Table.LastTaken, new Tile((int)taken.CardType, taken.CardValue)));
            // That tile cannot be thrown: it comes back (its warning waits while the one for the finish
            // shows, one of a kind at a time).
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains("PERLERİN DOĞRU DİZİLMİŞ"), Play.Timeout));
            // The tile just taken from the left pile is refused as a throw. The server still
            // counts 15 tiles in seat 0's hand, so the throw did not go through.
            player.Execute("drag BottomCells12/CardPanel(Clone) SouthEast");
            Assert.True(player.RunFrames(() => deck.BottomCells[12].CardPanel?.IsDraggable == true && !deck.BottomCells[12].CardPanel.IsMoving, Play.Timeout));
            server.Do(s => Assert.Equal(15, user.Table.Hands[0].Count));
            // Red-3, now in cell 11, is thrown instead, which leaves two tiles on my pile.
            player.Execute("drag BottomCells11/CardPanel(Clone) SouthEast");
            Assert.True(player.RunFrames(() => scene.SouthEast.stack.Count == 2, Play.Timeout));

            // Going double is confirmed with the alert's yes button, after which my pile shows its
            // ShowCardsButton and ShowCards 2 opens a panel with two children.
            player.Execute("call GameSceneController.OnGoDoubleClicked");
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => scene.SouthEast.ShowCardsButton.gameObject.activeInHierarchy, Play.Timeout));
            player.Execute("call GameSceneController.ShowCards 2");
            Assert.Equal(2, GameObject.Find("ViewCardsPanel(Clone)").transform.childCount);

            Assert.True(player.RunFrames(() => scene.Middle.TurnState == TurnState.CardDraw, Play.Timeout));
            // Dragging the middle onto cell 3 draws from the deck. The drawn Yellow-13 completes
            // the yellow run, and the tile left in cell 12 then goes to the middle as the
            // finishing throw.
            player.Execute("drag Middle BottomCells3");
            Assert.True(player.RunFrames(() => deck.BottomCells[3].CardPanel?.IsDraggable == true, Play.Timeout));
            Assert.Equal("Yellow-13", deck.BottomCells[3].CardPanel.GetCard().Key());
            player.Execute("drag BottomCells12/CardPanel(Clone) Middle");
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains("TEBRİKLER, SEN KAZANDIN!"), Play.Timeout));
            Deck winning = scene.GameOverPopup.WinnerDeck;
            // The popup's winner deck shows the completed yellow run in its bottom row.
            Assert.Equal("Yellow-10 Yellow-11 Yellow-12 Yellow-13 _ _ _ _ _ _ _ _ _", Row(winning.BottomCells));
            int coin = 0;
            server.Do(s => coin = user.Coin);
            // The coin text must equal the server's coin count for the user, formatted with
            // FormatTR.
            Assert.Equal(coin.FormatTR(), scene.GameOverPopup.CoinText.text);

            player.Execute("click GameEndPanel/EmojiBtns0");
            var reactions = new HashSet<GameEndEmoji>();
            // As with the table emoji, distinct GameEndEmoji objects collect over frames until two
            // have been seen.
            Assert.True(player.RunFrames(() => { reactions.UnionWith(Object.FindObjectsOfType<GameEndEmoji>()); return reactions.Count == 2; }, Play.Timeout));
            player.Execute("call GameEndPanel.Close");
            // Closing the end panel leads to the next deal's shuffle text, with the popup hidden.
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains("TAŞLAR KARIŞTIRILIYOR"), Play.Timeout));
            Assert.False(scene.GameOverPopup.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void AFacebookWinnerWhoBreaksThePotWithTheFalseJokerSharesAPotWin()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { TableBots = 3, BotDelayMs = 300, CountdownMs = 500 }))
        {
            Play.FreshWorld();
            server.Do(s => s.NewUser("Yerel").FbId = Facebook.Unity.LocalFacebookUser.Id);
            UserManager.Instance.Credentials = new Credentials { LoginType = LoginType.Facebook, Credential1 = Facebook.Unity.LocalFacebookUser.Id, Credential2 = "belirteç" };
            var player = new Runner();
            player.Boot();
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null, Play.Timeout));
            // I start with four runs, the last tile of one and the false joker, and finish at once
            // by throwing the joker, which stands for the okey.
            List<Tile> mine = Runs.Append(Last).Append(new Tile(0, 0)).ToList();
            // This is the same 106-tile set as above. Taking out my 15 tiles and Sign leaves 90,
            // and the deck is Sign, my tiles, then those 90.
            List<Tile> rest = Enumerable.Range(0, 106).Select(i => i < 2 ? new Tile(0, 0) : new Tile(1 + (i - 2) / 26, 1 + (i - 2) / 2 % 13)).ToList();
            foreach (Tile t in mine.Append(Sign))
            {
                rest.Remove(t);
            }
            server.Do(s => s.Rooms.SelectMany(r => r.Tables).ToList().ForEach(t => { t.Dealer = 2; t.NextDeck = mine.Prepend(Sign).Concat(rest).ToList(); }));
            player.Execute("call MainSceneController.QuickPlay");
            GameSceneController scene = null;
            Assert.True(player.RunFrames(() => (scene = Object.FindObjectOfType<GameSceneController>()) != null && scene.Deck.GetHand().Count == 15, Play.Timeout));
            player.Execute("click OrderSerial");
            player.Execute("wait 0.1");
            // After OrderSerial the false joker sits in the last bottom cell, which is where the
            // drag below takes it from.
            Assert.Equal("Joker-0", scene.Deck.BottomCells[12].CardPanel.GetCard().Key());
            player.Execute("drag BottomCells12/CardPanel(Clone) Middle");
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains("TEBRİKLER, ÇANAĞI KIRDIN!"), Play.Timeout));

            // Once the pot has flown off, the share is still a pot win.
            Assert.True(player.RunFrames(() => scene.GameOverPopup.WinnerPotAnimated.gameObject.activeInHierarchy, Play.Timeout));
            // The share is only tried once the pot animation object is active.
            player.Execute("call GameEndPanel.ShareClicked");
            string shared = null;
            // The share uploads one file to the server. SingleOrDefault waits for it and throws if
            // more than one appears, and the key must end with the PotWon post type.
            Assert.True(player.RunFrames(() => { server.Do(s => shared = s.Uploads.Keys.SingleOrDefault()); return shared != null; }, Play.Timeout));
            Assert.EndsWith("-" + FBWallPostType.PotWon, shared);
        }
    }

    [Fact]
    public void ATimeoutThrowsTheTileTheRackLosesAndTheLastTileEndsTheHandWithNoWinner()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { TableBots = 3, BotDelayMs = 300, CountdownMs = 300, TurnTimeoutMs = 3000 }))
        {
            Runner player = Play.BootToMain(server, "Ali", out User user);
            server.Do(s => s.Rooms.SelectMany(r => r.Tables).ToList().ForEach(t => t.Dealer = 2));
            player.Execute("call MainSceneController.QuickPlay");
            GameSceneController scene = null;
            Assert.True(player.RunFrames(() => (scene = Object.FindObjectOfType<GameSceneController>()) != null && scene.Deck.GetHand().Count == 15, Play.Timeout));
            // TurnTimeoutMs 3000 gives my first turn a time limit, and its timer panel is shown
            // while the turn lasts.
            Assert.True(scene.Deck.timerPanel.activeInHierarchy);

            // When the time runs out, one tile lands on my pile and the rack drops to 14. Both
            // must match the server, where Sides[0][0] is the thrown tile and Hands[0] the rest,
            // compared as sorted key lists.
            Assert.True(player.RunFrames(() => scene.SouthEast.stack.Count == 1 && scene.Deck.GetHand().Count == 14, Play.Timeout));
            string thrown = null, hand = null;
            server.Do(s => { thrown = Key(user.Table.Sides[0][0]); hand = string.Join(" ", user.Table.Hands[0].Select(Key).OrderBy(k => k)); });
            Assert.Equal(thrown, scene.SouthEast.stack.Peek().GetCard().Key());
            Assert.Equal(hand, string.Join(" ", scene.Deck.GetHand().Select(p => p.GetCard().Key()).OrderBy(k => k)));
            Assert.False(scene.Deck.timerPanel.activeInHierarchy);

            // Down to its last tile, the deck ends the hand at the next throw with no winner.
            server.Do(s => user.Table.Deck.RemoveRange(1, user.Table.Deck.Count - 1));
            // RemoveRange from index 1 keeps only the first deck tile, so a deck of 40 becomes 1.
            // The hand then ends with the end text and an empty rack.
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains("MAÇ BİTTİ"), Play.Timeout));
            Assert.Empty(scene.Deck.GetHand());
        }
    }

    [Fact]
    public void AnOpponentWhoFinishesIsNamedWithItsHand()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { TableBots = 2, BotDelayMs = 300, CountdownMs = 300, BotFinishTurns = 1 }))
        {
            Runner player = Play.BootToMain(server, "Ali", out User user);
            // The deal passes from the empty seat 3 to me, so the bot after me starts and finishes at its first turn.
            server.Do(s => s.Rooms.SelectMany(r => r.Tables).ToList().ForEach(t => t.Dealer = 3));
            player.Execute("call MainSceneController.QuickPlay");
            GameSceneController scene = null;
            // Start is clicked only once the start panel shows and the North seat has its player.
            Assert.True(player.RunFrames(() => (scene = Object.FindObjectOfType<GameSceneController>()) != null && scene.Deck.StartGamePanel.activeInHierarchy && scene.North.GetPlayer() != null, Play.Timeout));
            player.Execute("call Deck.OnStartClicked");
            Assert.True(player.RunFrames(() => scene.GameOverPopup.gameObject.activeInHierarchy, Play.Timeout));

            string name = null, hand = null;
            // Seats[1] is the seat after mine. Its server hand must equal the winner deck's top
            // and bottom cells plus the thrown card, as sorted keys, and WinText starts with its
            // name upper-cased by ToUpperTR.
            server.Do(s => { name = user.Table.Seats[1].Name; hand = string.Join(" ", user.Table.Hands[1].Select(Key).OrderBy(k => k)); });
            Assert.Equal(name.ToUpperTR() + " KAZANDI!", scene.GameOverPopup.WinText.text);
            Deck winning = scene.GameOverPopup.WinnerDeck;
            IEnumerable<CardPanel> shown = winning.TopCells.Concat(winning.BottomCells).Select(c => c.CardPanel).Where(c => c != null).Append(scene.GameOverPopup.ThrownCard);
            Assert.Equal(hand, string.Join(" ", shown.Select(c => c.GetCard().Key()).OrderBy(k => k)));
            // It declared pairs: the room's jug is its, told at the table.
            Assert.True(player.RunFrames(() => player.Execute("screen").Contains(name.ToUpperTR() + " ÇÖMLEĞİ KIRDI."), Play.Timeout));
        }
    }

    [Fact]
    public void SortingLaysOutRunsSetsAndPairsWithTheFalseJokerAsTheOkey()
    {
        GameSceneController scene = Scene();
        Deck deck = scene.Deck;
        // 14 tiles, including the false joker C(0, 0) and two Black-2.
        Card[] hand = { C(2, 5), C(3, 13), C(1, 9), C(0, 0), C(3, 12), C(4, 9), C(1, 2), C(3, 9), C(2, 6), C(3, 1), C(4, 4), C(1, 2), C(1, 10), C(3, 3) };
        deck.SetData(hand, null, null, null);

        // OrderSerial gets Blue-6. In the expected rows the joker follows Blue-5 Blue-6, Red-1
        // follows Red-13, the three 9s form a set, and the unmatched tiles fill the bottom row
        // from the right.
        deck.OrderSerial(C(2, 6));
        Engine.Frame();
        Assert.Equal("Blue-5 Blue-6 Joker-0 _ Red-12 Red-13 Red-1 _ Black-9 Red-9 Yellow-9 _ _", Row(deck.TopCells));
        Assert.Equal("_ _ _ _ _ _ _ _ Black-2 Black-2 Red-3 Yellow-4 Black-10", Row(deck.BottomCells));
        // GetHandPairs(null) returns the groups as laid out. Passing the panel in TopCells[5]
        // (Red-13) leaves that tile out, which splits its run into Red-12 and Red-1 on their own.
        Assert.Equal(new[] { "Blue-5 Blue-6 Joker-0", "Red-12 Red-13 Red-1", "Black-9 Red-9 Yellow-9", "Black-2 Black-2 Red-3 Yellow-4 Black-10" }, Groups(deck.GetHandPairs(null)));
        Assert.Equal(new[] { "Blue-5 Blue-6 Joker-0", "Red-12", "Red-1", "Black-9 Red-9 Yellow-9", "Black-2 Black-2 Red-3 Yellow-4 Black-10" }, Groups(deck.GetHandPairs(deck.TopCells[5].CardPanel)));

        // OrderDouble lifts the Black-2 pair to the top row and lays the other 12 tiles in the
        // bottom row by value, the joker after Blue-6, with one empty cell in front.
        deck.OrderDouble(C(2, 6));
        Engine.Frame();
        Assert.Equal("Black-2 Black-2 _ _ _ _ _ _ _ _ _ _ _", Row(deck.TopCells));
        Assert.Equal("_ Red-1 Red-3 Yellow-4 Blue-5 Blue-6 Joker-0 Black-9 Red-9 Yellow-9 Black-10 Red-12 Red-13", Row(deck.BottomCells));

        // A double tap turns the okey face down and back; any other tile stays.
        scene.Middle.SignCard.Initialize(C(3, 12));
        // With Red-12 as the indicator, the tile that flips is Red-13 in cell 12, while Red-12 in
        // cell 11 stays face up.
        deck.BottomCells[12].CardPanel.OnDoubleTap = scene.OnCardDoubleTapped;
        deck.BottomCells[11].CardPanel.OnDoubleTap = scene.OnCardDoubleTapped;
        Tap(deck.BottomCells[12].CardPanel, 2);
        Tap(deck.BottomCells[11].CardPanel, 2);
        Assert.True(deck.BottomCells[12].CardPanel.IsReversed);
        Assert.False(deck.BottomCells[11].CardPanel.IsReversed);
        Tap(deck.BottomCells[12].CardPanel, 2);
        Assert.False(deck.BottomCells[12].CardPanel.IsReversed);
    }

    [Fact]
    public void TheDropTargetsTakeATileOnlyWhenTheTurnAllowsIt()
    {
        GameSceneController scene = Scene();
        Deck deck = scene.Deck;
        // The hand is C(1, 1 + v % 13) for v from 1 to 14: Black-2 to Black-13, then Black-1 and
        // Black-2.
        deck.SetData(Enumerable.Range(1, 14).Select(v => C(1, 1 + v % 13)).ToArray(), null, null, null);
        var me = new Player { Seat = 1 };

        // The rack: a full row takes no more tiles; a tile from the piles needs my turn.
        Assert.False(deck.TopCells[3].Validate(me, 1, TurnState.CardDraw, CardOrigin.Deck, deck));
        // TopCells[3] refuses any tile because that row is full. In the bottom row a rack tile
        // (origin Deck) can move even when it is not my turn, but a pile tile (Side) cannot.
        Assert.False(deck.TopCells[3].Validate(me, 1, TurnState.CardDraw, CardOrigin.Side, deck));
        Assert.True(deck.BottomCells[0].Validate(me, 0, TurnState.NotMyTurn, CardOrigin.Deck, deck));
        Assert.True(deck.BottomCells[0].Validate(me, 1, TurnState.CardDraw, CardOrigin.Middle, deck));
        Assert.False(deck.BottomCells[4].Validate(me, 0, TurnState.NotMyTurn, CardOrigin.Side, deck));

        // My throwable pile: my turn, after drawing, not the tile from the left.
        scene.SouthEast.Type = SideType.Throwable;
        scene.SouthWest.Type = SideType.Receivable;
        Assert.True(scene.SouthEast.Validate(me, 1, TurnState.CardThrow, CardOrigin.Deck, deck));
        Assert.False(scene.SouthEast.Validate(me, 1, TurnState.CardThrow, CardOrigin.Side, deck));
        Assert.False(scene.SouthEast.Validate(me, 1, TurnState.CardDraw, CardOrigin.Deck, deck));
        Assert.False(scene.SouthEast.Validate(me, 0, TurnState.CardThrow, CardOrigin.Deck, deck));
        Assert.False(scene.SouthWest.Validate(me, 1, TurnState.CardThrow, CardOrigin.Deck, deck));

        // The middle (a finish): my turn, after drawing.
        Assert.True(scene.Middle.Validate(me, 1, TurnState.CardThrow, CardOrigin.Side, deck));
        Assert.False(scene.Middle.Validate(me, 1, TurnState.CardDraw, CardOrigin.Deck, deck));
        Assert.False(scene.Middle.Validate(me, 3, TurnState.CardThrow, CardOrigin.Deck, deck));
    }

    [Fact]
    public void ATileSentToTheRackOrAPileSaysSoOnArrivalAndTheTileTheServerAddsIsTheOneTaken()
    {
        GameSceneController scene = Scene();
        Deck deck = scene.Deck;
        Card[] hand = Enumerable.Range(1, 14).Select(v => C(1, 1 + v % 13)).ToArray();
        var dropped = new List<CardHolderPanel>();
        // The drop callback records every zone a tile lands in.
        deck.SetData(hand, (cp, zone) => dropped.Add((CardHolderPanel)zone), null, null);
        new GameObject("Canvas").AddComponent<Canvas>();
        var player = new Runner();
        int done = 0;
        CardPanel tile = Object.Instantiate(Resources.Load<CardPanel>("CardPanel"));
        tile.Initialize(C(2, 7));

        tile.MoveToDeck(deck, () => done++);
        // The 14-tile hand leaves BottomCells[1] as the first free cell, and that is where
        // MoveToDeck puts the tile.
        Assert.True(player.RunFrames(() => done == 1, Play.Timeout));
        Assert.Equal(new[] { deck.BottomCells[1] }, dropped);
        // A move to a pile started over a move back ends with its own callback only.
        tile.MoveToOrigin(Vector2.zero, () => done += 100);
        // done is 1 here. MoveToDropZone replaces the move back, so only its +10 runs and done
        // ends at 11, never 111 or 101.
        tile.MoveToDropZone(scene.SouthEast, () => done += 10);
        Assert.True(player.RunFrames(() => !tile.IsMoving, Play.Timeout));
        Assert.Equal(11, done);

        // The server's 15-tile hand brings the drawn tile into the first free cell.
        deck.UpdateHand(hand.Append(C(3, 8)).ToArray());
        // UpdateHand with 15 cards finds the one not on the rack (Red-8) and places it in
        // BottomCells[1], which LastCardTaken then points at.
        Assert.Same(deck.BottomCells[1].CardPanel, deck.LastCardTaken);
        Assert.Equal("Red-8", deck.LastCardTaken.GetCard().Key());
    }

    [Fact]
    public void TheTableTurnsSoIAmSouthAndALeftDrawTakesThePileOfTheSeatBefore()
    {
        Play.FreshWorld();
        // The profile id me is how the view model finds my seat among the players.
        ProfileViewModel.Instance.MyProfile = new Profile { Id = "me" };
        // Side n is the pile of seat n: Side0 holds a Black-1 and Side3 a Yellow-4.
        var sides = new TableSides { Side0 = new Stack<Card>(new[] { C(1, 1) }), Side1 = new Stack<Card>(), Side2 = new Stack<Card>(), Side3 = new Stack<Card>(new[] { C(4, 4) }) };
        var table = new EvleTra.Table
        {
            Status = 1, Turn = 1, Users = new List<Profile>(), TableSides = sides,
            TableSeats = new TableSeats { Seat0 = new Player { Id = "a", Seat = 0 }, Seat1 = new Player { Id = "me", Seat = 1, Hand = new Card[15] }, Seat3 = new Player { Id = "c", Seat = 3 } }
        };
        var gm = ScriptableObject.CreateInstance<Assets.Scripts.Helpers.GameManager>();
        gm.TableJoined = g => { };
        gm.TurnChanged = (g, nt) => { };
        gm.GoingDouble = (g, p) => { };
        gm.GameEnded = (g, god) => { };
        gm.GameStarted = g => { };
        // My seat 1 turns to South, and the offset (seat - 1) mod 4 picks South, East, North,
        // West: seat 2 is East (empty), seat 3 North and seat 0 West.
        gm.Initialize(table, -1);
        GameViewModel gvm = gm.GetViewModel();

        Assert.Equal(new[] { "c", "a", null, "me" }, new[] { gvm.NorthPlayer, gvm.WestPlayer, gvm.EastPlayer, gvm.SouthPlayer }.Select(p => p?.Id));
        Assert.True(gvm.IsMyTurn());
        Assert.Equal(TurnState.CardThrow, gm.TurnState);

        // A left draw takes the pile of the seat before: seat 1 empties Side0 and seat 0 empties
        // Side3.
        gvm.PlayMove(new NextMoveData(JToken.Parse("{\"seat\": 1, \"type\": \"get_card_left\", \"deck_card_count\": 40}")));
        gvm.PlayMove(new NextMoveData(JToken.Parse("{\"seat\": 0, \"type\": \"get_card_left\", \"deck_card_count\": 40}")));
        Assert.Empty(sides.Side0);
        Assert.Empty(sides.Side3);

        // Turn builds a throw_card by seat that passes the turn. The thrown Red-5 lands on the
        // thrower's own pile, Side1, and with the turn at 3 it is not my move.
        NotificationCenter.Instance.PostNotification(null, NotificationType.NextTurn, Turn(1, 3));
        Assert.Equal("Red-5", sides.Side1.Peek().Key());
        Assert.Equal(TurnState.NotMyTurn, gm.TurnState);
        NotificationCenter.Instance.PostNotification(null, NotificationType.NextTurn, Turn(3, 0));
        NotificationCenter.Instance.PostNotification(null, NotificationType.NextTurn, Turn(0, 1));
        Assert.Equal(TurnState.CardDraw, gm.TurnState);

        // The seats a player going double and the game's winner come back in are the ones the
        // compass and the ring show.
        var doubling = new Player { Id = "a", Seat = 0, GoingDouble = true };
        // Each notification hands over a new Player object, and Assert.Same shows the view model
        // puts that very object into the seat positions.
        NotificationCenter.Instance.PostNotification(null, NotificationType.PlayerGoingDouble, doubling);
        Assert.Same(doubling, gvm.WestPlayer);
        Assert.Same(doubling, gvm.Me.Previous.Value);
        var winner = new Player { Id = "me", Seat = 1, Profile = new Profile { Id = "me", Coin = 900 } };
        NotificationCenter.Instance.PostNotification(null, NotificationType.GameOver, new GameOverData { Result = 1, Player = winner, Pot = new Pot() });
        Assert.Same(winner, gvm.SouthPlayer);
        Assert.Same(winner, gvm.FilledSeats.First.Next.Value);

        // The next game starts on another seat: I wait with my 14 tiles.
        var next = new EvleTra.Table
        {
            Status = 1, Turn = 3, Users = new List<Profile>(), TableSides = new TableSides { Side0 = new Stack<Card>(), Side1 = new Stack<Card>(), Side2 = new Stack<Card>(), Side3 = new Stack<Card>() },
            TableSeats = new TableSeats { Seat0 = new Player { Id = "a", Seat = 0 }, Seat1 = new Player { Id = "me", Seat = 1, Hand = new Card[14] }, Seat3 = new Player { Id = "c", Seat = 3 } }
        };
        // The new table has Turn 3 and gives me a 14-card hand, so the state resets to NotMyTurn.
        NotificationCenter.Instance.PostNotification(null, NotificationType.StartGame, next);
        Assert.Equal(TurnState.NotMyTurn, gm.TurnState);
    }

    /// <summary>The game table as the player builds it, held inactive: no server behind it and nothing started.</summary>
    static GameSceneController Scene()
    {
        // The holder is deactivated before AddFilled, so the controller is built but not started.
        Play.FreshWorld();
        Runner.Install();
        ProfileViewModel.Instance.MyProfile = new Profile { Id = "me", Card = new Item(), Cue = new Item() };
        var holder = new GameObject("GameSceneController");
        holder.SetActive(false);
        return (GameSceneController)Engine.AddFilled(holder, typeof(GameSceneController));
    }

    static Card C(int type, int value)
    {
        // The int is cast straight to CardType; 0 to 4 print as Joker, Black, Blue, Red and Yellow
        // in the keys the tests assert.
        return new Card { CardType = (CardType)type, CardValue = value };
    }

    static NextTurnData Turn(int seat, int turn)
    {
        // The move's card is type 3, value 5, which is the Red-5 the table test expects on the
        // thrower's pile.
        return new NextTurnData(JToken.Parse("{\"seat\": " + seat + ", \"turn\": " + turn + ", \"type\": \"throw_card\", \"card\": {\"type\": 3, \"value\": 5}}"));
    }

    static void Tap(CardPanel tile, int times)
    {
        // Two clicks in one go are what the panel takes as a double tap.
        for (int i = 0; i < times; i++)
        {
            tile.OnPointerClick(null);
        }
    }

    static IEnumerable<string> Groups(Card[][] groups)
    {
        return groups.Select(g => string.Join(" ", g.Select(c => c.Key())));
    }

    static string Key(Tile tile)
    {
        // The server's Tile is rebuilt as a Card so both sides compare with the same key text.
        return C(tile.Type, tile.Value).Key();
    }

    static string Row(CardHolderPanel[] cells)
    {
        // A cell with no panel or no card prints _, so positions stay aligned across the 13 cells.
        return string.Join(" ", cells.Select(c => c.CardPanel?.GetCard()?.Key() ?? "_"));
    }
}

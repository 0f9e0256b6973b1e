/*
 * Exercises core client services directly, with no server: NotificationCenter delivery, posting
 * from another thread, the SceneManager overlay id stack, and the turn phases GameManager sets as
 * moves arrive. Each test starts with Engine.Reset before taking singletons such as
 * NotificationCenter.Instance, then builds only the objects it needs.
 */
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts.Helpers;
using EvleTra;
using Newtonsoft.Json.Linq;
using OKConstants;
using UnityEngine;
using Xunit;

/// <summary>The hub, the overlay stack and the turn phases that every screen rests on.</summary>
public class FoundationTests
{
    [Fact]
    public void HandlersMayPostSubscribeAndUnsubscribeWhileANotificationIsDelivered()
    {
        Engine.Reset();
        NotificationCenter hub = NotificationCenter.Instance;
        var log = new List<string>();
        var a = new GameObject("a");
        var b = new GameObject("b");
        var c = new GameObject("c");
        var d = new GameObject("d");
        // On the first LoggedIn, a removes b, adds d and posts LoggedOut from inside its own
        // handler.
        hub.AddObserver(a, NotificationType.LoggedIn, n =>
        {
            log.Add("a" + n.Data);
            if (log.Count == 1)
            {
                hub.RemoveObserver(b, NotificationType.LoggedIn);
                hub.AddObserver(d, NotificationType.LoggedIn, m => log.Add("d"));
                hub.PostNotification(null, NotificationType.LoggedOut);
            }
        });
        hub.AddObserver(b, NotificationType.LoggedIn, n => log.Add("b"));
        hub.AddObserver(c, NotificationType.LoggedOut, n => log.Add("c"));

        hub.PostNotification(null, NotificationType.LoggedIn, 1);
        // b, removed during delivery, is skipped; d, added during it, waits for the next post; the
        // nested LoggedOut reaches c before this post returns.
        Assert.Equal(new[] { "a1", "c" }, log);

        hub.PostNotification(null, NotificationType.LoggedIn, 2);
        // The second post reaches a and then d; a changes nothing now because log.Count is no
        // longer 1.
        Assert.Equal(new[] { "a1", "c", "a2", "d" }, log);
    }

    [Fact]
    public void APostFromTheSocketThreadIsHandledOnTheMainThreadInTheNextFrame()
    {
        Engine.Reset();
        UnityThreadHelper.EnsureHelper();
        NotificationCenter hub = NotificationCenter.Instance;
        int handledOn = -1;
        hub.AddObserver(new GameObject("observer"), NotificationType.SocketConnected, n => handledOn = Thread.CurrentThread.ManagedThreadId);

        var socketThread = new Thread(() => hub.PostNotification(null, NotificationType.SocketConnected));
        socketThread.Start();
        socketThread.Join();
        // Join has finished the thread, yet the handler has not run: the post from another thread
        // was queued rather than delivered.
        Assert.Equal(-1, handledOn);

        // One frame on the test thread delivers it, on that thread.
        Engine.Frame();
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, handledOn);
    }

    [Fact]
    public void OverlayIdsStackUpAndStartOverInTheNextScene()
    {
        Engine.Reset();
        EvleTra.SceneManager scenes = EvleTra.SceneManager.Instance;
        scenes.WakeUp();
        InfoMessageManager.Instance.WakeUp();

        int friends = scenes.AddToOnScreenList();
        int profile = scenes.AddToOnScreenList();
        Assert.True(scenes.AmIOnTop(profile));
        Assert.False(scenes.AmIOnTop(friends));
        // Removes the top id, profile, leaving friends on top.
        scenes.RemoveFromSceneList();
        Assert.True(scenes.AmIOnTop(friends));

        scenes.GotoMainScene();
        // GotoMainScene clears the stack, so the old id is no longer on top and a newly added id
        // is.
        Assert.False(scenes.AmIOnTop(friends));
        Assert.True(scenes.AmIOnTop(scenes.AddToOnScreenList()));
    }

    [Fact]
    public void TheTurnPhasesGameManagerSetsLetThePlayerDrawThenThrow()
    {
        Engine.Reset();
        ProfileViewModel.Instance.MyProfile = new Profile { Id = "me" };
        // Turn 0 is the seat of me (Id "me", seat 0), so the player is the one to move.
        var table = new Table
        {
            Status = 1,
            Turn = 0,
            Users = new List<Profile>(),
            TableSeats = new TableSeats
            {
                Seat0 = new Player { Id = "me", Seat = 0, Hand = new Card[14] },
                Seat1 = new Player { Id = "other", Seat = 1, Hand = new Card[14] }
            },
            TableSides = new TableSides { Side0 = new Stack<Card>(), Side1 = new Stack<Card>(), Side2 = new Stack<Card>(), Side3 = new Stack<Card>() }
        };
        var gm = ScriptableObject.CreateInstance<GameManager>();
        // Empty callbacks give Initialize and the move handling something to call.
        gm.TableJoined = gvm => { };
        gm.IPlayed = (gvm, move) => { };
        var middle = new GameObject("Middle").AddComponent<TableGamePanel>();
        var mySide = new GameObject("Next").AddComponent<SidePanel>();
        mySide.Type = SideType.Throwable;

        gm.Initialize(table, 0);
        Assert.Equal(TurnState.CardDraw, gm.TurnState);
        // In CardDraw a deck card cannot be placed on the middle panel.
        Assert.False(middle.Validate(gm.Me, gm.Turn, gm.TurnState, CardOrigin.Deck, null));

        // The player's draw from the deck (seat 0, get_card_deck) moves the phase to CardThrow.
        NextMoveData drawn = new NextMoveData(JToken.Parse("{\"seat\": 0, \"type\": \"get_card_deck\", \"card\": {\"type\": 2, \"value\": 7}, \"deck_card_count\": 40}"));
        NotificationCenter.Instance.PostNotification(null, NotificationType.NextMove, drawn);
        Assert.Equal(TurnState.CardThrow, gm.TurnState);
        Assert.True(middle.Validate(gm.Me, gm.Turn, gm.TurnState, CardOrigin.Deck, null));
        // In CardThrow both the middle panel and the player's Throwable side accept the card.
        Assert.True(mySide.Validate(gm.Me, gm.Turn, gm.TurnState, CardOrigin.Deck, null));
    }
}

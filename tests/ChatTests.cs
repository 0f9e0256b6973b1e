/*
 * Drives the game client through a Runner with text commands (call, type, click, screen, wait)
 * against a ServerHandle started per test with its own settings. Each test then uses RunFrames to
 * wait until the screen text or the server state matches. AtTable and OpenRequest are the shared
 * setups: the first boots, quick-plays and opens the table chat panel, and the second seeds a
 * requesting user on the server and opens that session in the private chat. Server state is read
 * and changed inside server.Do callbacks, and values captured there are checked on the player side
 * afterwards.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using EvleTra;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>
/// Table chat (UIChat in the game scene) and private chat (UIPrivateChat, from a profile's chat
/// button and from the table chat's private tab), through the player against the server stand-in.
/// </summary>
public class ChatTests
{
    /// <summary>
    /// Wait passed to RunFrames instead of Play.Timeout where the check is an info message
    /// (MessageText) that a refused send shows.
    /// </summary>
    static readonly TimeSpan InfoTimeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Searches the whole text of the screen command, so a fragment such as a name plus its opening
    /// quote matches any label that starts with it; counting rows needs the line splits used
    /// elsewhere.
    /// </summary>
    static bool Shows(Runner player, string text) => player.Execute("screen").Contains(text);

    /// <summary>Scrolls the list to its top, as a finger holding it there, and tells whether that message shows.</summary>
    static bool ScrolledUp(Runner player, Prinovio.TableView list, string message)
    {
        // Called from inside RunFrames predicates, so scrollY is reset every polled frame and the
        // list stays at its top even when the wanted row loads late.
        list.scrollY = 0;
        return Shows(player, "_labelMessage \"" + message + "\"");
    }

    /// <summary>Boots to the main scene, plays quick and waits until the table chat lists the bots joining.</summary>
    static Runner AtTable(ServerHandle server, string name, out User me, Action<ServerState> arrange = null)
    {
        // me is filled by BootToMain and handed back so callers can reach the player's user on the
        // server, for example me.Table.
        Runner player = Play.BootToMain(server, name, out me);
        // arrange runs on the server before QuickPlay, so anything it seeds, such as table chat
        // history, already exists when the table is joined; a null arrange does nothing through
        // ?.Invoke.
        server.Do(s => arrange?.Invoke(s));
        player.Execute("call MainSceneController.QuickPlay");
        // Being in GameScene is not enough: waiting for the join text in the chat makes sure the
        // table chat is already listing before the panel is opened.
        Assert.True(player.RunFrames(() => Engine.ActiveScene == "GameScene" && Shows(player, "masaya katıldı"), Play.Timeout));
        // Opens the chat panel so tests can reach UIChat, its input and its rows.
        player.Execute("call ChatButtonScript.ShowChatPanel");
        return player;
    }

    /// <summary>A player who is not at my table and has sent me a chat request, and its row opened from the private tab.</summary>
    static User OpenRequest(ServerHandle server, Runner player, User me, Action<ServerState, User> arrange = null)
    {
        // Assigned inside the server.Do closure and returned once that call has run.
        User kaan = null;
        server.Do(s =>
        {
            kaan = s.NewUser("Kaan");
            // Kaan writes first, so the chat is started by Kaan, Merhaba is its oldest message,
            // and tests find it by Starter == kaan.Id.
            s.AddChatMessage(kaan, me, "text", "Merhaba", -1);
            // arrange runs after Merhaba, so whatever it adds (a block, more messages) comes after
            // that first message.
            arrange?.Invoke(s, kaan);
        });
        // The chat button's notification icon turning on shows that the client got the request
        // before the private tab is opened.
        Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<ChatButtonScript>().NotificationIcon.gameObject.activeInHierarchy, Play.Timeout));
        player.Execute("call UIChat.ShowPrivateChat");
        // Names are shown upper-cased in the session list, KAAN for Kaan.
        Assert.True(player.RunFrames(() => Shows(player, "UserName \"KAAN\""), Play.Timeout));
        player.Execute("call ChatSessionPanel.OnClick");
        return kaan;
    }

    [Fact]
    public void ATableMessageIsListedWithTheEarlierOnesAndShownInABalloon()
    {
        // Bots act after 300 ms, so a table message newer than the player's arrives well within
        // the timeout.
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = AtTable(server, "Deniz", out User me, s =>
            {
                // Any bot serves as the author; every table of every room is filled because the
                // table QuickPlay picks is only known after joining.
                User cem = s.Users.Values.First(u => u.IsBot);
                foreach (GameServer.Table t in s.Rooms.SelectMany(r => r.Tables))
                {
                    // Twenty-five old messages, numbered 0 to 24, more than the page of 20, so
                    // Eski mesaj 0 is only listed once the older page is loaded.
                    for (int i = 0; i < 25; i++)
                    {
                        t.Chat.Add(s.ChatJson(s.NextMessageId(), cem, t.Id.ToString(), "text", "Eski mesaj " + i, -1));
                    }
                }
            });

            // The newest seeded message showing means the first page of history has loaded.
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Eski mesaj 24\""), Play.Timeout));
            player.Execute("type _inputField Merhaba millet");
            player.Execute("call UIChat.OnClickSendMessageButton");

            // The sent text must show both as a list row (_labelMessage) and in a balloon
            // (MessageText).
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Merhaba millet\"") && Shows(player, "MessageText \"Merhaba millet\""), Play.Timeout));
            string reply = null;
            Assert.True(player.RunFrames(() =>
            {
                // Reads the latest table message on the server each frame; it stays the player's
                // text until someone else writes, and that reply must then show in both places as
                // well.
                server.Do(s => reply = (string)me.Table.Chat.Last()["body"]);
                return reply != "Merhaba millet" && Shows(player, "_labelMessage \"" + reply + "\"") && Shows(player, "MessageText \"" + reply + "\"");
            }, Play.Timeout));

            // Held at the top, row 0 asks for the page before the newest 20.
            Assert.True(player.RunFrames(() => ScrolledUp(player, UnityEngine.Object.FindObjectOfType<UIChat>().MessageList, "Eski mesaj 0"), Play.Timeout));
        }
    }

    [Fact]
    public void BelowTheMinimumLevelTheTableChatInputIsLocked()
    {
        // Table chat needs level 3; the test expects the new player Deniz to be below it.
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, MinLevelForTableChat = 3 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);

            // Switches to the table tab so its placeholder and input field are on screen.
            player.Execute("call UIChat.ShowChat");

            Assert.True(Shows(player, "PlaceHolder \"Masa sohbeti, seviye 3'de açılır!\""));
            // The type command answers with this text when no input field takes typing, which is
            // how the lock is checked.
            Assert.StartsWith("No active input field", player.Execute("type _inputField Merhaba"));
        }
    }

    [Fact]
    public void WithTheChatSwitchedOffNothingIsSentListedOrShown()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);

            // One toggle from the default switches the table chat off and saves 0 to ChatStatus.
            player.Execute("call UIChat.ToggleChatSlider");
            // A bot at the player's own table speaks, so its line would be listed if the chat were
            // on.
            server.Do(s => s.TableSay(me.Table.Seats.First(u => u != null && u.IsBot), "Duyan var mı?"));
            // A predicate that never holds just runs a second of frames, giving the message time
            // to arrive.
            player.RunFrames(() => false, TimeSpan.FromSeconds(1));

            Assert.True(Shows(player, "Kapalı"));
            Assert.False(Shows(player, "Duyan var mı?"));
            Assert.StartsWith("No active input field", player.Execute("type _inputField Merhaba"));
            // The off state is kept in PlayerPrefs, which is what carries it to the next table.
            Assert.Equal(0, PlayerPrefs.GetInt("ChatStatus"));

            // Saved off, the chat of the next table is switched on there and shows what it hears.
            UnityEngine.Object.FindObjectOfType<GameSceneController>().Menu.LeaveTable();
            // Confirms the leave prompt opened by LeaveTable.
            player.Execute("click yesButton");
            // Waits for BetText so the rooms screen is built before its QuickPlay is called.
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RoomsScene" && GameObject.Find("BetText") != null, Play.Timeout));
            player.Execute("call RoomSceneController.QuickPlay");
            User bot = null;
            Assert.True(player.RunFrames(() =>
            {
                // me.Table can be null between tables, hence ?.; waiting for a seated bot gives
                // the test someone to make speak.
                server.Do(s => bot = me.Table?.Seats.FirstOrDefault(u => u != null && u.IsBot));
                // Kapalı showing again proves the saved off state was applied at the new table.
                return Engine.ActiveScene == "GameScene" && Shows(player, "Kapalı") && bot != null;
            }, Play.Timeout));
            player.Execute("wait 1");
            player.Execute("call ChatButtonScript.ShowChatPanel");
            // A second toggle switches it on, so the bot's next line must be listed.
            player.Execute("call UIChat.ToggleChatSlider");
            server.Do(s => s.TableSay(bot, "Şimdi duyan var mı?"));
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Şimdi duyan var mı?\""), Play.Timeout));
        }
    }

    [Fact]
    public void APrivateConversationFromAProfileKeepsItsPlayerAfterATapElsewhere()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = Play.BootToMain(server, "Deniz", out User me);
            // Makes Deniz VIP for 86400 seconds (one day) from now, in Unix seconds; the emoji
            // sent later needs it, as the not_vip case shows.
            server.Do(s => me.VipEndsAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400);
            player.Execute("call MainSceneController.ShowCommunity");
            string[] names = null;
            // Keeps only the playerName lines, in screen order, and retries until AYŞE is among
            // them; the kept array gives the row index used next.
            Assert.True(player.RunFrames(() => (names = player.Execute("screen").Split('\n').Where(l => l.Contains("playerName \"")).ToArray()).Any(l => l.Contains("\"AYŞE\"")), Play.Timeout));
            // AYŞE's position among the playerName lines is passed as the row index to
            // DidTapProfile.
            player.Execute("call CommunityList.DidTapProfile " + Array.FindIndex(names, l => l.Contains("\"AYŞE\"")));
            // The profile is open and no private chat header is shown yet.
            Assert.True(player.RunFrames(() => Shows(player, "nameText \"AYŞE\"") && !Shows(player, "MessageHeader"), Play.Timeout));

            player.Execute("call PrivateChatButtonScript.ShowChatPanel");
            // Opened from a profile, the panel goes straight to Ayşe's conversation and leaves out
            // the session list.
            Assert.True(player.RunFrames(() => Shows(player, "MessageHeader \"AYŞE\"") && !Shows(player, "SessionContainer"), Play.Timeout));
            UIPrivateChat chat = UnityEngine.Object.FindObjectOfType<UIPrivateChat>();
            // Whitespace-only input is sent first; the later count of 2 (the greeting and one
            // reply) shows it added no message.
            chat.InputField.text = "   ";
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");
            player.Execute("type InputField Selam Ayşe");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");
            JsonObject[] messages = null;
            // sent(n) reloads messages with every message of the chats Deniz started and tells
            // whether there are exactly n; callers then index into that snapshot.
            Func<int, bool> sent = n =>
            {
                server.Do(s => messages = s.Chats.Values.Where(c => c.Starter == me.Id).SelectMany(c => c.Messages).ToArray());
                return messages.Length == n;
            };
            // messages[1] is the reply to Selam Ayşe, read from the server so the test need not
            // know its text.
            Assert.True(player.RunFrames(() => sent(2) && Shows(player, "_labelMessage \"Selam Ayşe\"")
                && Shows(player, "_labelMessage \"" + (string)messages[1]["body"] + "\""), Play.Timeout));

            // Bots now wait a minute, so no further reply can change the counts 3 and 4 below.
            server.Do(s => s.Settings.BotDelayMs = 60000);
            // Tapping the name behind the panel hides the chat; reopening must bring back Ayşe's
            // conversation.
            player.Execute("click nameText");
            Assert.True(player.RunFrames(() => !chat.gameObject.activeInHierarchy, Play.Timeout));
            player.Execute("call PrivateChatButtonScript.ShowChatPanel");
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Selam Ayşe\""), Play.Timeout));
            player.Execute("type InputField Yine ben");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");
            Assert.True(player.RunFrames(() => sent(3), Play.Timeout));
            // The first emoji button sends an emoji, the fourth message of the chat.
            player.Execute("click PrivateChatPanel/EmojiChatPanel/EmojiBtns0");
            Assert.True(player.RunFrames(() => sent(4) && Shows(player, "_labelMessage \"Yine ben\""), Play.Timeout));
            Assert.Equal("Yine ben", (string)messages[2]["body"]);
            Assert.Equal("emoji", (string)messages[3]["type"]);

            // Ayşe writes while the panel is hidden: the message comes once, with the history, when it reopens.
            player.Execute("click nameText");
            Assert.True(player.RunFrames(() => !chat.gameObject.activeInHierarchy, Play.Timeout));
            // Exceptions are counted before the hidden panel receives a message, so any exception
            // thrown while handling it fails the test.
            int errors = Engine.Exceptions.Count;
            server.Do(s => s.AddChatMessage(s.Users.Values.Single(u => u.Name == "Ayşe"), me, "text", "Neredesin?", -1));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            Assert.Equal(errors, Engine.Exceptions.Count);
            player.Execute("call PrivateChatButtonScript.ShowChatPanel");
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Neredesin?\""), Play.Timeout));
            // Exactly one row: the message that arrived while hidden and the reloaded history must
            // not both add it.
            Assert.Single(player.Execute("screen").Split('\n').Where(l => l.Contains("_labelMessage \"Neredesin?\"")));
        }
    }

    [Fact]
    public void ASecondMessageBeforeTheRequestIsAcceptedIsRefusedAndTheFirstStaysOnce()
    {
        using (ServerHandle server = Server.Start(new ServerSettings()))
        {
            Runner player = Play.BootToMain(server, "Deniz", out User me);
            // Burcu is created on the server before the community screen opens, so the search can
            // find her.
            server.Do(s => s.NewUser("Burcu"));
            player.Execute("call MainSceneController.ShowCommunity");
            Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<CommunityList>() != null, Play.Timeout));
            player.Execute("type SearchField Burcu");
            player.Execute("call CommunityList.DidTapToSearch");
            Assert.True(player.RunFrames(() => Shows(player, "playerName \"BURCU\""), Play.Timeout));
            // Searching for Burcu leaves her as row 0.
            player.Execute("call CommunityList.DidTapProfile 0");
            Assert.True(player.RunFrames(() => Shows(player, "nameText \"BURCU\""), Play.Timeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            player.Execute("call PrivateChatButtonScript.ShowChatPanel");
            Assert.True(player.RunFrames(() => Shows(player, "MessageHeader \"BURCU\""), Play.Timeout));
            // The panel slides in and asks for the conversation, still empty.
            player.RunFrames(() => false, TimeSpan.FromSeconds(1));
            player.Execute("type InputField Selam Burcu");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");
            // The first message to someone who has not yet accepted is allowed and listed.
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Selam Burcu\""), Play.Timeout));

            player.Execute("type InputField Orada mısın");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");

            // The second is refused with an info message, so this waits with InfoTimeout.
            Assert.True(player.RunFrames(() => Shows(player, "MessageText \"KULLANICI SOHBET İSTEĞİNİ KABUL ETMEDEN YENİ MESAJ GÖNDEREMEZSİN.\""), InfoTimeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            // The refusal must neither repeat nor drop the first row.
            Assert.Single(player.Execute("screen").Split('\n').Where(l => l.Contains("_labelMessage \"Selam Burcu\"")));
            // On the server, the chat Deniz started still holds only the first message.
            server.Do(s => Assert.Single(s.Chats.Values.Single(c => c.Starter == me.Id).Messages));
        }
    }

    [Fact]
    public void AChatRequestLightsTheChatButtonIsAcceptedAnsweredAndDeleted()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);
            User kaan = OpenRequest(server, player, me);

            Assert.True(player.RunFrames(() => Shows(player, "ChatRequestText \"KAAN sana sohbet isteği gönderdi.\""), Play.Timeout));
            // Before the request is accepted the input is locked.
            Assert.StartsWith("No active input field", player.Execute("type InputField Selam"));
            player.Execute("call UIPrivateChat.AcceptRequest");
            player.Execute("type InputField Selam Kaan");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");

            // LastMessage shows that the session row in the list was updated as well.
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Selam Kaan\"") && Shows(player, "LastMessage \"Selam Kaan\""), Play.Timeout));
            // Accepting and then answering leaves Kaan's chat marked Accepted on the server.
            server.Do(s => Assert.True(s.Chats.Values.Single(c => c.Starter == kaan.Id).Accepted));

            player.Execute("call UIPrivateChat.DeleteSession");
            // With the only session deleted, NoSessionPanel shows and Kaan's row is gone.
            Assert.True(player.RunFrames(() => Shows(player, "NoSessionPanel") && !Shows(player, "UserName \"KAAN\""), Play.Timeout));
        }
    }

    [Fact]
    public void ScrollingToTheTopOfAConversationLoadsItsOlderMessages()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);
            OpenRequest(server, player, me, (s, kaan) =>
            {
                // Thirty messages after Merhaba make 31 in all; the first page shows Mesaj 30 but
                // not Merhaba.
                for (int i = 1; i <= 30; i++)
                {
                    s.AddChatMessage(kaan, me, "text", "Mesaj " + i, -1);
                }
            });
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Mesaj 30\""), Play.Timeout));
            Assert.False(Shows(player, "_labelMessage \"Merhaba\""));

            // The top row shows, goes and shows again while the server is slow to answer: the
            // older page is asked for and added once.
            UIPrivateChat chat = UnityEngine.Object.FindObjectOfType<UIPrivateChat>();
            // The three frames run inside a single server.Do callback; the test relies on this to
            // keep the older page's answer from arriving between them.
            server.Do(s =>
            {
                chat.MessageList.scrollY = 0;
                player.Frame();
                // In a Unity ScrollRect a verticalNormalizedPosition of 0 is the bottom, which
                // takes the top row off screen.
                chat.MessageList.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 0;
                player.Frame();
                chat.MessageList.scrollY = 0;
                player.Frame();
            });
            Assert.True(player.RunFrames(() => ScrolledUp(player, chat.MessageList, "Merhaba"), Play.Timeout));
            player.RunFrames(() => false, TimeSpan.FromSeconds(0.5));
            // 31 rows, the 30 numbered messages plus Merhaba, each once, so the repeated top row
            // added the older page only once.
            Assert.Equal(31, chat.GetNumberOfRowsForTableView(chat.MessageList));
        }
    }

    /// <summary>
    /// Each case gives the refusal cause, the info text expected, whether the input still takes
    /// typing and whether Merhaba is listed.
    /// </summary>
    [Theory]
    [InlineData("insufficient_xp", "MESAJ ATABİLMEK İÇİN EN AZ 3. SEVİYE VEYA VIP ÜYESİ OLMAN GEREKLİ", false, false)]
    [InlineData("blocked", "BU KULLANICI TARAFINDAN BLOKLANDIĞIN İÇİN MESAJ ATAMAZSIN.", false, true)]
    [InlineData("not_vip", "YALNIZCA VIP ÜYELERİ ÖZEL SOHBETTE İFADE GÖNDEREBİLİR.", true, true)]
    public void UIPrivateChatSaysWhyItCannotSend(string cause, string message, bool canType, bool showsConversation)
    {
        // Only insufficient_xp raises the private chat level to 3; the other cases keep it at 1.
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, MinLevelForPrivateChat = cause == "insufficient_xp" ? 3 : 1 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);
            User kaan = OpenRequest(server, player, me, (s, k) =>
            {
                if (cause == "blocked")
                {
                    // Kaan blocks Deniz right after sending Merhaba.
                    k.Blocked.Add(me.Id);
                }
            });
            // not_vip needs an accepted chat and an emoji from a player without VIP; the other
            // refusals show as soon as the request opens.
            if (cause == "not_vip")
            {
                Assert.True(player.RunFrames(() => Shows(player, "ChatRequestText \"KAAN"), Play.Timeout));
                player.Execute("call UIPrivateChat.AcceptRequest");
                UnityEngine.Object.FindObjectOfType<UIPrivateChat>().EmojiChatPanel.EmojiBtns[0].onClick.Invoke();
            }

            Assert.True(player.RunFrames(() => Shows(player, "MessageText \"" + message + "\""), InfoTimeout));
            // type returns an empty string when it typed, so comparing it with empty tells whether
            // the input is enabled.
            Assert.Equal(canType, player.Execute("type InputField Selam") == "");
            Assert.Equal(showsConversation, Shows(player, "_labelMessage \"Merhaba\""));

            // A message from Kaan joins a shown conversation; one whose history is not loaded
            // leaves it for that history.
            int errors = Engine.Exceptions.Count;
            server.Do(s => s.AddChatMessage(kaan, me, "text", "Orada mısın?", -1));
            // With the conversation shown, the new message is listed within two seconds; otherwise
            // RunFrames gives up after two seconds and returns false.
            Assert.Equal(showsConversation, player.RunFrames(() => Shows(player, "_labelMessage \"Orada mısın?\""), TimeSpan.FromSeconds(2)));
            Assert.Equal(errors, Engine.Exceptions.Count);
        }
    }
}

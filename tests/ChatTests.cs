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
    static readonly TimeSpan InfoTimeout = TimeSpan.FromSeconds(30);

    static bool Shows(Runner player, string text) => player.Execute("screen").Contains(text);

    /// <summary>Scrolls the list to its top, as a finger holding it there, and tells whether that message shows.</summary>
    static bool ScrolledUp(Runner player, Prinovio.TableView list, string message)
    {
        list.scrollY = 0;
        return Shows(player, "_labelMessage \"" + message + "\"");
    }

    /// <summary>Boots to the main scene, plays quick and waits until the table chat lists the bots joining.</summary>
    static Runner AtTable(ServerHandle server, string name, out User me, Action<ServerState> arrange = null)
    {
        Runner player = Play.BootToMain(server, name, out me);
        server.Do(s => arrange?.Invoke(s));
        player.Execute("call MainSceneController.QuickPlay");
        Assert.True(player.RunFrames(() => Engine.ActiveScene == "GameScene" && Shows(player, "masaya katıldı"), Play.Timeout));
        player.Execute("call ChatButtonScript.ShowChatPanel");
        return player;
    }

    /// <summary>A player who is not at my table and has sent me a chat request, and its row opened from the private tab.</summary>
    static User OpenRequest(ServerHandle server, Runner player, User me, Action<ServerState, User> arrange = null)
    {
        User kaan = null;
        server.Do(s =>
        {
            kaan = s.NewUser("Kaan");
            s.AddChatMessage(kaan, me, "text", "Merhaba", -1);
            arrange?.Invoke(s, kaan);
        });
        Assert.True(player.RunFrames(() => UnityEngine.Object.FindObjectOfType<ChatButtonScript>().NotificationIcon.gameObject.activeInHierarchy, Play.Timeout));
        player.Execute("call UIChat.ShowPrivateChat");
        Assert.True(player.RunFrames(() => Shows(player, "UserName \"KAAN\""), Play.Timeout));
        player.Execute("call ChatSessionPanel.OnClick");
        return kaan;
    }

    [Fact]
    public void ATableMessageIsListedWithTheEarlierOnesAndShownInABalloon()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = AtTable(server, "Deniz", out User me, s =>
            {
                User cem = s.Users.Values.First(u => u.IsBot);
                foreach (GameServer.Table t in s.Rooms.SelectMany(r => r.Tables))
                {
                    for (int i = 0; i < 25; i++)
                    {
                        t.Chat.Add(s.ChatJson(s.NextMessageId(), cem, t.Id.ToString(), "text", "Eski mesaj " + i, -1));
                    }
                }
            });

            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Eski mesaj 24\""), Play.Timeout));
            player.Execute("type _inputField Merhaba millet");
            player.Execute("call UIChat.OnClickSendMessageButton");

            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Merhaba millet\"") && Shows(player, "MessageText \"Merhaba millet\""), Play.Timeout));
            string reply = null;
            Assert.True(player.RunFrames(() =>
            {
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
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, MinLevelForTableChat = 3 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);

            player.Execute("call UIChat.ShowChat");

            Assert.True(Shows(player, "PlaceHolder \"Masa sohbeti, seviye 3'de açılır!\""));
            Assert.StartsWith("No active input field", player.Execute("type _inputField Merhaba"));
        }
    }

    [Fact]
    public void WithTheChatSwitchedOffNothingIsSentListedOrShown()
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);

            player.Execute("call UIChat.ToggleChatSlider");
            server.Do(s => s.TableSay(me.Table.Seats.First(u => u != null && u.IsBot), "Duyan var mı?"));
            player.RunFrames(() => false, TimeSpan.FromSeconds(1));

            Assert.True(Shows(player, "Kapalı"));
            Assert.False(Shows(player, "Duyan var mı?"));
            Assert.StartsWith("No active input field", player.Execute("type _inputField Merhaba"));
            Assert.Equal(0, PlayerPrefs.GetInt("ChatStatus"));

            // Saved off, the chat of the next table is switched on there and shows what it hears.
            UnityEngine.Object.FindObjectOfType<GameSceneController>().Menu.LeaveTable();
            player.Execute("click yesButton");
            Assert.True(player.RunFrames(() => Engine.ActiveScene == "RoomsScene" && GameObject.Find("BetText") != null, Play.Timeout));
            player.Execute("call RoomSceneController.QuickPlay");
            User bot = null;
            Assert.True(player.RunFrames(() =>
            {
                server.Do(s => bot = me.Table?.Seats.FirstOrDefault(u => u != null && u.IsBot));
                return Engine.ActiveScene == "GameScene" && Shows(player, "Kapalı") && bot != null;
            }, Play.Timeout));
            player.Execute("wait 1");
            player.Execute("call ChatButtonScript.ShowChatPanel");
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
            server.Do(s => me.VipEndsAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400);
            player.Execute("call MainSceneController.ShowCommunity");
            string[] names = null;
            Assert.True(player.RunFrames(() => (names = player.Execute("screen").Split('\n').Where(l => l.Contains("playerName \"")).ToArray()).Any(l => l.Contains("\"AYŞE\"")), Play.Timeout));
            player.Execute("call CommunityList.DidTapProfile " + Array.FindIndex(names, l => l.Contains("\"AYŞE\"")));
            Assert.True(player.RunFrames(() => Shows(player, "nameText \"AYŞE\"") && !Shows(player, "MessageHeader"), Play.Timeout));

            player.Execute("call PrivateChatButtonScript.ShowChatPanel");
            Assert.True(player.RunFrames(() => Shows(player, "MessageHeader \"AYŞE\"") && !Shows(player, "SessionContainer"), Play.Timeout));
            UIPrivateChat chat = UnityEngine.Object.FindObjectOfType<UIPrivateChat>();
            chat.InputField.text = "   ";
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");
            player.Execute("type InputField Selam Ayşe");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");
            JsonObject[] messages = null;
            Func<int, bool> sent = n =>
            {
                server.Do(s => messages = s.Chats.Values.Where(c => c.Starter == me.Id).SelectMany(c => c.Messages).ToArray());
                return messages.Length == n;
            };
            Assert.True(player.RunFrames(() => sent(2) && Shows(player, "_labelMessage \"Selam Ayşe\"")
                && Shows(player, "_labelMessage \"" + (string)messages[1]["body"] + "\""), Play.Timeout));

            server.Do(s => s.Settings.BotDelayMs = 60000);
            player.Execute("click nameText");
            Assert.True(player.RunFrames(() => !chat.gameObject.activeInHierarchy, Play.Timeout));
            player.Execute("call PrivateChatButtonScript.ShowChatPanel");
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Selam Ayşe\""), Play.Timeout));
            player.Execute("type InputField Yine ben");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");
            Assert.True(player.RunFrames(() => sent(3), Play.Timeout));
            player.Execute("click PrivateChatPanel/EmojiChatPanel/EmojiBtns0");
            Assert.True(player.RunFrames(() => sent(4) && Shows(player, "_labelMessage \"Yine ben\""), Play.Timeout));
            Assert.Equal("Yine ben", (string)messages[2]["body"]);
            Assert.Equal("emoji", (string)messages[3]["type"]);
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
            Assert.StartsWith("No active input field", player.Execute("type InputField Selam"));
            player.Execute("call UIPrivateChat.AcceptRequest");
            player.Execute("type InputField Selam Kaan");
            player.Execute("call UIPrivateChat.OnClickSendMessageButton");

            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Selam Kaan\"") && Shows(player, "LastMessage \"Selam Kaan\""), Play.Timeout));
            server.Do(s => Assert.True(s.Chats.Values.Single(c => c.Starter == kaan.Id).Accepted));

            player.Execute("call UIPrivateChat.DeleteSession");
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
                for (int i = 1; i <= 30; i++)
                {
                    s.AddChatMessage(kaan, me, "text", "Mesaj " + i, -1);
                }
            });
            Assert.True(player.RunFrames(() => Shows(player, "_labelMessage \"Mesaj 30\""), Play.Timeout));
            Assert.False(Shows(player, "_labelMessage \"Merhaba\""));

            Assert.True(player.RunFrames(() => ScrolledUp(player, UnityEngine.Object.FindObjectOfType<UIPrivateChat>().MessageList, "Merhaba"), Play.Timeout));
        }
    }

    [Theory]
    [InlineData("insufficient_xp", "MESAJ ATABİLMEK İÇİN EN AZ 3. SEVİYE VEYA VIP ÜYESİ OLMAN GEREKLİ", false, false)]
    [InlineData("blocked", "BU KULLANICI TARAFINDAN BLOKLANDIĞIN İÇİN MESAJ ATAMAZSIN.", false, true)]
    [InlineData("not_vip", "YALNIZCA VIP ÜYELERİ ÖZEL SOHBETTE İFADE GÖNDEREBİLİR.", true, true)]
    public void UIPrivateChatSaysWhyItCannotSend(string cause, string message, bool canType, bool showsConversation)
    {
        using (ServerHandle server = Server.Start(new ServerSettings { BotDelayMs = 300, MinLevelForPrivateChat = cause == "insufficient_xp" ? 3 : 1 }))
        {
            Runner player = AtTable(server, "Deniz", out User me);
            OpenRequest(server, player, me, (s, kaan) =>
            {
                if (cause == "blocked")
                {
                    kaan.Blocked.Add(me.Id);
                }
            });
            if (cause == "not_vip")
            {
                Assert.True(player.RunFrames(() => Shows(player, "ChatRequestText \"KAAN"), Play.Timeout));
                player.Execute("call UIPrivateChat.AcceptRequest");
                UnityEngine.Object.FindObjectOfType<UIPrivateChat>().EmojiChatPanel.EmojiBtns[0].onClick.Invoke();
            }

            Assert.True(player.RunFrames(() => Shows(player, "MessageText \"" + message + "\""), InfoTimeout));
            Assert.Equal(canType, player.Execute("type InputField Selam") == "");
            Assert.Equal(showsConversation, Shows(player, "_labelMessage \"Merhaba\""));
        }
    }
}

// Player stand-in: the scene table, the frame loop and the typed commands that stand for touches.
// Tests boot the game through this class.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    /// <summary>Boots the game, steps frames at 30 per second and carries out typed commands.</summary>
    public class Runner
    {
        public const int FramesPerSecond = 30;

        /// <summary>The scenes: each is a root "Canvas" holding one object with the scene's controller.</summary>
        public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>
        {
            ["LaunchScene"] = typeof(LaunchSceneController),
            ["RegisterLoginScene"] = typeof(RegisterSceneController),
            ["MainScene"] = typeof(MainSceneController),
            ["LobbyScene"] = typeof(LobbySceneController),
            ["RoomsScene"] = typeof(RoomSceneController),
            ["GameScene"] = typeof(GameSceneController)
        };

        /// <summary>Array lengths that a scene file would hold, by "Type.field"; other arrays get one element; 0 on an object field: the scene leaves it empty (the code, or a scene value below, fills it).</summary>
        public static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>
        {
            ["RegisterSceneController.nickInputPanel"] = 0,
            ["UIPrivateChat.Self"] = 0,
            ["Deck.TopCells"] = 13,
            ["Deck.BottomCells"] = 13,
            ["SevenDayPupop.States"] = 7,
            ["HintsPanel.Arrows"] = 12,
            ["DBPopup.States"] = 7,
            ["DBStatePanel.StateChests"] = 7,
            ["LeaderBoard.Top3"] = 3,
            ["LeaderBoardCell.PrizeSprites"] = 3,
            ["LeaderBoardCell.CrownSprites"] = 3,
            ["LeaderBoardCell.IndicatorSprites"] = 3,
            ["LeaderboardRewardPrefab.CrownSprites"] = 3,
            ["LeaderboardRewardPrefab.WingSprites0"] = 3,
            ["LeaderboardRewardPrefab.WingSprites1"] = 3,
            ["LeaderboardRewardPrefab.WingSprites2"] = 3,
            ["LeaderboardRewardPrefab.LeftWings"] = 3,
            ["LeaderboardRewardPrefab.RightWings"] = 3,
            ["GameEndPanel.PotSprites"] = 4
        };

        /// <summary>Objects, by "Type.field", that a scene file holds inactive until the game shows them.</summary>
        public static readonly HashSet<string> Inactive = new HashSet<string>
        {
            "MainSceneController.DBPopup", "MainSceneController.SDayPopup", "MainSceneController.SettingsPopup",
            "MainSceneController.DailybonusHint", "MainSceneController.PotPanelHint", "MainSceneController.CommunityHint",
            "GameSceneController.GoDoubleHint", "GameSceneController.DisplayThrownCardsHint", "GameSceneController.PotNotAvailableHint",
            "ProfilPanel.UpgradeHint", "ProfilPanel.PotHint", "DBPopup.RewardPanel", "SevenDayPupop.RewardPanel", "AdPanel.GoldImage",
            "ProfilPanel.reportPopup", "ProfilPanel.SettingsPopup", "ShopPanel.itemsScrollRect", "ShopPanel.vipScrollRect",
            "ProfilPanel.PrivateChatPanel", "SDStatePanel.ClaimedOverlay", "ShopPanel.indicator"
        };

        /// <summary>Fields, by "Type.field", that hold a prefab rather than an object of the scene.</summary>
        public static readonly HashSet<string> Prefabs = new HashSet<string>
        {
            "SettingsPanel.ContactPanelInstance", "RegisterSceneController.nickInputPanelInstance",
            "ShopPanel.sectionPrefab", "ShopPanel.itemsSectionPrefab", "ShopPanel.potDetailInstance", "ShopPanel.BoughtItemPanel",
            "ShopSectionItems.shopItemPrefab", "ItemSectionItems.itemPrefab", "ShopVIPContainer.shopVIPPrefab",
            "RoomSceneController.TabBar", "ScrollableTabBar.TabItemInstance", "AvatarPanel.AvatarItemPrefab",
            "ProfilPanel.inventoryItemPrefab", "ProfilPanel.inventoryItemVipPrefab", "ProfilPanel.inventorySeparator",
            "ProfilPanel.inventorySeparatorVip", "ProfilPanel.upgradedItemReward", "GiftList.SectionInstance", "ProfilPanel.SectionInstance",
            "GiftListSection.ItemInstance", "Dropdown.DropdownItem", "GameSceneController.ChatBalloonInstance",
            "GameSceneController.SendingGift", "GameSceneController.GameStartingPopup"
        };

        /// <summary>Fields, by "Type.field", that refer to another object of the scene, by its name.</summary>
        public static readonly Dictionary<string, string> Links = new Dictionary<string, string> { ["OKDBPanel.Popup"] = "DBPopup" };

        /// <summary>Tags of prefabs, by prefab name.</summary>
        public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>
        {
            ["JugCruseInfoPanel"] = "PotJugCruse", ["PotJugPanel"] = "Notification"
        };

        /// <summary>Parts a scene file holds beside the controller that no field names (the header's panels).</summary>
        public static readonly Dictionary<string, Type[]> SceneParts = new Dictionary<string, Type[]>
        {
            ["MainScene"] = new[] { typeof(OKDBPanel), typeof(OkCrusePanel), typeof(EvleTra.OKGemPanel), typeof(EvleTra.OKPotPanel), typeof(EvleTra.LevelPanel) }
        };

        /// <summary>Other values a scene file would hold, by the type of the component they are set on once it is filled.</summary>
        public static readonly Dictionary<string, Action<Component>> SceneValues = new Dictionary<string, Action<Component>>
        {
            ["GameSceneController"] = c => SetTable((GameSceneController)c),
            ["RoomTabButton"] = c => c.gameObject.AddComponent<Toggle>().isOn = false,
            ["UIPrivateChat"] = c => SetPrivateChat((UIPrivateChat)c),
            ["ContactPanel"] = c => SetContactForm((ContactPanel)c)
        };

        /// <summary>The function an animation state's clip calls, by state name.</summary>
        public static readonly Dictionary<string, string> AnimationEvents = new Dictionary<string, string>
        {
            ["GameEndAnimation"] = "SetupPotAnimation",
            ["GameEndReverse"] = "Erdem"
        };

        /// <summary>
        /// The private emoji panel is flagged as such; the panel itself is what slides in and out and
        /// bounds its own taps; a profile's chat panel holds one conversation, not the session list.
        /// </summary>
        static void SetPrivateChat(UIPrivateChat chat)
        {
            chat.EmojiChatPanel.IsPrivate = true;
            chat.Self = chat.gameObject;
            if (Engine.Components(chat.transform.parent.gameObject).OfType<ProfilPanel>().Any())
            {
                chat.PanelMode = (OKConstants.ChatMode)1;
            }
        }

        /// <summary>The contact form's name, e-mail and subject are the texts of its input fields.</summary>
        static void SetContactForm(ContactPanel contact)
        {
            foreach (Text text in new[] { contact.NameText, contact.EmailText, contact.SubjectText })
            {
                text.gameObject.AddComponent<InputField>().textComponent = text;
            }
        }

        /// <summary>
        /// The rack's cells know their row and column, no tile is taken yet, both sort buttons act on
        /// the rack, the table chat holds the table's emoji buttons and has its open button beside it,
        /// the game end panel has its name, and the header's jackpot panel is the cruise one.
        /// </summary>
        static void SetTable(GameSceneController scene)
        {
            scene.Cruse.Type = OKConstants.JackPotType.CRUSE;
            for (int i = 0; i < scene.Deck.TopCells.Length; i++)
            {
                scene.Deck.TopCells[i].IsTop = true;
                scene.Deck.TopCells[i].Index = scene.Deck.BottomCells[i].Index = i;
            }
            foreach (OrderPanel order in new[] { scene.OrderSerial, scene.OrderDouble })
            {
                UnityEngine.Object.Destroy(order.Deck.gameObject);
                order.Deck = scene.Deck;
            }
            scene.OrderDouble.Type = (OKConstants.OrderType)1;
            UnityEngine.Object.Destroy(scene.Deck.LastCardTaken.gameObject);
            scene.Deck.LastCardTaken = null;
            var emojis = new GameObject("TableEmojiChatPanel");
            emojis.transform.SetParent(scene.ChatUI.ChatPanel.transform, false);
            Engine.AddFilled(emojis, typeof(EmojiChatPanel));
            scene.ChatUI.ChatButton.transform.SetParent(scene.ChatUI.transform.parent, false);
            scene.GameOverPopup.gameObject.name = "GameEndPanel";
        }

        readonly Stopwatch pace = Stopwatch.StartNew();
        TimeSpan nextFrame;

        /// <summary>Installs the scene table and loads LaunchScene.</summary>
        public void Boot()
        {
            Install();
            Engine.LoadSceneNow("LaunchScene");
        }

        /// <summary>Hands the engine the scene table and what scene files would hold.</summary>
        public static void Install()
        {
            Engine.SceneBuilder = Build;
            Engine.ArrayLength = f => ArrayLengths.TryGetValue(f.DeclaringType.Name + "." + f.Name, out int n) ? n : 1;
            Engine.StartsInactive = f => Inactive.Contains(f.DeclaringType.Name + "." + f.Name);
            Engine.HoldsPrefab = f => Prefabs.Contains(f.DeclaringType.Name + "." + f.Name);
            Engine.LinkedTo = f => Links.TryGetValue(f.DeclaringType.Name + "." + f.Name, out string name) ? name : null;
            Engine.PrefabTag = name => Tags.TryGetValue(name, out string tag) ? tag : null;
            Engine.Filled = c => SceneValues.GetValueOrDefault(c.GetType().Name)?.Invoke(c);
            Engine.AnimationEvent = state => AnimationEvents.GetValueOrDefault(state);
        }

        static bool Build(string scene)
        {
            if (!Scenes.TryGetValue(scene, out Type controller))
            {
                return false;
            }
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            var holder = new GameObject(controller.Name);
            holder.transform.SetParent(canvas.transform, false);
            Engine.AddFilled(holder, controller);
            foreach (Type part in SceneParts.TryGetValue(scene, out Type[] parts) ? parts : System.Type.EmptyTypes)
            {
                var go = new GameObject(part.Name);
                go.transform.SetParent(canvas.transform, false);
                Engine.AddFilled(go, part);
            }
            return true;
        }

        /// <summary>Runs one frame, waiting first so that frames come 30 to a second.</summary>
        public void Frame()
        {
            TimeSpan wait = nextFrame - pace.Elapsed;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
            nextFrame = pace.Elapsed + TimeSpan.FromSeconds(1.0 / FramesPerSecond);
            Engine.Frame();
        }

        /// <summary>Runs frames until the condition holds (checked after each frame), Quit, or the timeout; true when the condition held.</summary>
        public bool RunFrames(Func<bool> until, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            do
            {
                Frame();
                if (until())
                {
                    return true;
                }
            }
            while (watch.Elapsed < timeout && !Engine.QuitRequested);
            return false;
        }

        /// <summary>Carries out one command line and returns what it prints.</summary>
        public string Execute(string commandLine)
        {
            string[] words = (commandLine ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            string rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "screen": return Screen();
                    case "click": return Click(rest);
                    case "call": return Call(rest);
                    case "type": return Type(rest);
                    case "drag": return Drag(rest);
                    case "key": return Key(rest);
                    case "pause": Engine.Pause(true); return "";
                    case "resume": Engine.Pause(false); return "";
                    case "wait": return Wait(rest);
                    case "push": return Push(rest);
                    case "quit": Application.Quit(); return "";
                    default: return $"Unknown command '{words[0]}' (screen, click, call, type, drag, key, pause, resume, wait, push, quit)\n";
                }
            }
            catch (Exception e)
            {
                Engine.LogException(e is TargetInvocationException t ? t.InnerException : e);
                return "";
            }
        }

        /// <summary>The active objects of the scene, indented by depth, with what each shows.</summary>
        static string Screen()
        {
            var text = new StringBuilder();
            foreach (GameObject root in Engine.SceneRoots())
            {
                Print(root, 0, text);
            }
            return text.ToString();
        }

        static void Print(GameObject go, int depth, StringBuilder text)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            text.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in Engine.Components(go))
            {
                switch (c)
                {
                    case Text label: text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"'); break;
                    case InputField field: text.Append(" [input \"").Append(field.text).Append("\"]"); break;
                    case Toggle toggle: text.Append(toggle.isOn ? " [on]" : " [off]"); break;
                    case UnityEngine.UI.Slider slider: text.Append(" [").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append(']'); break;
                    case Button _: text.Append(" [button]"); break;
                    case Image image when image.enabled && (image.overrideSprite ?? image.sprite) != null: text.Append(" <").Append((image.overrideSprite ?? image.sprite).name).Append('>'); break;
                }
            }
            text.Append('\n');
            foreach (Transform child in go.transform)
            {
                Print(child.gameObject, depth + 1, text);
            }
        }

        static GameObject Find(string name) => GameObject.Find(name);

        static string Missing(string what, string name) => $"No active {what} named '{name}'\n";

        static string Click(string name)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                return Missing("object", name);
            }
            Component[] parts = Engine.Components(go);
            Engine.PressMouse(go);
            var pointer = new PointerEventData { position = go.transform.position, pressPosition = go.transform.position };
            bool done = false;
            foreach (Component c in parts)
            {
                if (c is Button button && button.isActiveAndEnabled && button.interactable)
                {
                    button.onClick.Invoke();
                    done = true;
                }
                else if (c is Toggle toggle && toggle.isActiveAndEnabled && toggle.interactable)
                {
                    toggle.isOn = !toggle.isOn;
                    done = true;
                }
            }
            foreach (Component c in parts)
            {
                (c as IPointerDownHandler)?.OnPointerDown(pointer);
                (c as IPointerUpHandler)?.OnPointerUp(pointer);
                if (c is IPointerClickHandler handler)
                {
                    handler.OnPointerClick(pointer);
                    done = true;
                }
            }
            return done ? "" : $"'{name}' has nothing to click\n";
        }

        static string Call(string text)
        {
            string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int dot = words.Length == 0 ? -1 : words[0].LastIndexOf('.');
            if (dot < 0)
            {
                return "Usage: call TYPE.METHOD [ARGS]\n";
            }
            string typeName = words[0].Substring(0, dot);
            string methodName = words[0].Substring(dot + 1);
            string[] args = words.Skip(1).ToArray();
            // "PATH/TYPE.METHOD" picks the component on that object (a list row), not the first of its type.
            int slash = typeName.LastIndexOf('/');
            GameObject on = slash < 0 ? null : Find(typeName.Substring(0, slash));
            if (slash >= 0 && on == null)
            {
                return Missing("object", typeName.Substring(0, slash));
            }
            typeName = typeName.Substring(slash + 1);
            MonoBehaviour target = (on == null ? UnityEngine.Object.FindObjectsOfType<MonoBehaviour>() : Engine.Components(on).OfType<MonoBehaviour>())
                .FirstOrDefault(b => b.isActiveAndEnabled && (b.GetType().Name == typeName || b.GetType().FullName == typeName));
            if (target == null)
            {
                return Missing("component of type", typeName);
            }
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                return $"{typeName} has no public method '{methodName}' taking {args.Length} argument(s)\n";
            }
            object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            method.Invoke(target, values);
            return "";
        }

        static object Convert(string text, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, text, true) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static string Type(string text)
        {
            string[] words = text.Split(new[] { ' ' }, 2);
            GameObject go = Find(words[0]);
            InputField field = go == null ? null : Engine.Components(go).OfType<InputField>().FirstOrDefault(f => f.enabled);
            UnityEngine.UI.Slider slider = go == null ? null : Engine.Components(go).OfType<UnityEngine.UI.Slider>().FirstOrDefault();
            if (field == null && slider != null && words.Length > 1)
            {
                slider.value = float.Parse(words[1], CultureInfo.InvariantCulture);
                return "";
            }
            if (field == null)
            {
                return Missing("input field", words[0]);
            }
            field.text = words.Length > 1 ? words[1] : "";
            field.onEndEdit.Invoke(field.text);
            return "";
        }

        static string Drag(string text)
        {
            string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            GameObject source = words.Length > 0 ? Find(words[0]) : null;
            GameObject target = words.Length > 1 ? Find(words[1]) : null;
            // A touch reaches the object drawn on top: of active siblings named like the source, the last one.
            if (source != null && source.transform.parent != null)
            {
                source = source.transform.parent.Cast<Transform>().Last(t => t.name == source.name && t.gameObject.activeInHierarchy).gameObject;
            }
            if (source == null || target == null)
            {
                return Missing("object", source == null ? words.FirstOrDefault() : words[1]);
            }
            var pointer = new PointerEventData { pointerDrag = source, pressPosition = source.transform.position, position = target.transform.position };
            Engine.Components(source).OfType<IBeginDragHandler>().ToList().ForEach(h => h.OnBeginDrag(pointer));
            // A begin-drag handler may hand the drag to another object, which gets the rest of it.
            GameObject dragged = pointer.pointerDrag ?? source;
            Engine.Components(dragged).OfType<IDragHandler>().ToList().ForEach(h => h.OnDrag(pointer));
            Engine.Components(target).OfType<IDropHandler>().ToList().ForEach(h => h.OnDrop(pointer));
            Engine.Components(dragged).OfType<IEndDragHandler>().ToList().ForEach(h => h.OnEndDrag(pointer));
            return "";
        }

        string Key(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
            {
                return $"Unknown key '{name}' ({string.Join(", ", Enum.GetNames(typeof(KeyCode)))})\n";
            }
            Engine.PressKey(key);
            Frame();
            return "";
        }

        /// <summary>A push notification arrives on the device with the given KEY=VALUE data.</summary>
        static string Push(string text)
        {
            var data = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(w => w.Split(new[] { '=' }, 2))
                .ToDictionary(kv => kv[0], kv => kv.Length > 1 ? kv[1] : "");
            UTNotifications.Manager.Instance.Receive(new UTNotifications.ReceivedNotification("", "", 0, data, "", 0));
            return "";
        }

        string Wait(string seconds)
        {
            if (!double.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out double s))
            {
                return "Usage: wait SECONDS\n";
            }
            RunFrames(() => false, TimeSpan.FromSeconds(s));
            return "";
        }
    }
}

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

        /// <summary>Array lengths that a scene file would hold, by "Type.field"; other arrays get one element.</summary>
        public static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>
        {
            ["Deck.TopCells"] = 13,
            ["Deck.BottomCells"] = 13,
            ["SevenDayPupop.States"] = 7,
            ["HintsPanel.Arrows"] = 12
        };

        /// <summary>Values a scene file would set on what a field holds, by "Type.field.member".</summary>
        public static readonly Dictionary<string, object> FieldValues = new Dictionary<string, object>
        {
            ["UIPrivateChat.EmojiChatPanel.IsPrivate"] = true
        };

        readonly Stopwatch pace = Stopwatch.StartNew();
        TimeSpan nextFrame;

        /// <summary>Installs the scene table and loads LaunchScene.</summary>
        public void Boot()
        {
            Engine.SceneBuilder = Build;
            Engine.ArrayLength = f => ArrayLengths.TryGetValue(f.DeclaringType.Name + "." + f.Name, out int n) ? n : 1;
            Engine.Filled = (f, o) =>
            {
                foreach (KeyValuePair<string, object> v in FieldValues.Where(v => o != null && v.Key.StartsWith(f.DeclaringType.Name + "." + f.Name + ".")))
                {
                    o.GetType().GetField(v.Key.Substring(v.Key.LastIndexOf('.') + 1)).SetValue(o, v.Value);
                }
            };
            Engine.LoadSceneNow("LaunchScene");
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
                    case "quit": Application.Quit(); return "";
                    default: return $"Unknown command '{words[0]}' (screen, click, call, type, drag, key, pause, resume, wait, quit)\n";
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
                    case Button _: text.Append(" [button]"); break;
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
            MonoBehaviour target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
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
            if (source == null || target == null)
            {
                return Missing("object", source == null ? words.FirstOrDefault() : words[1]);
            }
            var pointer = new PointerEventData { pointerDrag = source, pressPosition = source.transform.position, position = target.transform.position };
            Engine.Components(source).OfType<IBeginDragHandler>().ToList().ForEach(h => h.OnBeginDrag(pointer));
            Engine.Components(source).OfType<IDragHandler>().ToList().ForEach(h => h.OnDrag(pointer));
            Engine.Components(target).OfType<IDropHandler>().ToList().ForEach(h => h.OnDrop(pointer));
            Engine.Components(source).OfType<IEndDragHandler>().ToList().ForEach(h => h.OnEndDrag(pointer));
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

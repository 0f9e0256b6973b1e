// Engine stand-in: the runtime behind the Unity API (object registry, messages, frames, coroutines,
// scene loading, generic prefab/scene filling) and the hooks the player stand-in and tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Not a Unity type: the player loop. The player sets <see cref="SceneBuilder"/>, calls
    /// <see cref="Frame"/> repeatedly and stops when <see cref="QuitRequested"/>.
    /// </summary>
    public static class Engine
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Engine).Assembly;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, Type> projectTypes = new Dictionary<string, Type>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int building;
        static string pendingScene;

        /// <summary>Builds the named scene's objects; false when the scene is unknown.</summary>
        public static Func<string, bool> SceneBuilder;

        /// <summary>How many elements a serialized array or list of objects gets when filled.</summary>
        public static Func<FieldInfo, int> ArrayLength = f => 1;

        /// <summary>Called with each object field filled and what it holds, so that values a scene file would set can be set.</summary>
        public static Action<FieldInfo, Object> Filled = (f, o) => { };

        /// <summary>Exceptions the engine caught from game code (and logged), as Unity's console shows them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        public static int FrameCount { get; private set; }

        public static string ActiveScene { get; private set; }

        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        internal static float Now => (float)clock.Elapsed.TotalSeconds;

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) => KeysDown.Add(key);

        /// <summary>Sends OnApplicationPause(paused) to every live script.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken && b.owner.activeInHierarchy)
                {
                    Send(b, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary>The root objects of the loaded scene (not those kept across loads), active or not.</summary>
        public static GameObject[] SceneRoots() => objects.Where(o => o.transform.parentTransform == null && !o.keep && !o.destroyed).ToArray();

        /// <summary>An object's components as they are (GetComponent may add one to a blank object).</summary>
        public static Component[] Components(GameObject go) => go.components.Where(c => !c.destroyed).ToArray();

        /// <summary>Adds a component as a scene or prefab file would hold it: serialized fields filled.</summary>
        public static Component AddFilled(GameObject go, Type type) => Create(go, type, true);

        /// <summary>Unloads the current scene and builds the named one at once.</summary>
        public static void LoadSceneNow(string name)
        {
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => o.transform.parentTransform == null && !o.keep).ToArray())
            {
                DestroyNow(go);
            }
            ActiveScene = name;
            bool found;
            building++;
            try
            {
                found = SceneBuilder != null && SceneBuilder(name);
            }
            finally
            {
                building--;
            }
            WakePending();
            if (!found)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it is not in the scene table.");
            }
        }

        internal static void LoadScene(string name) => pendingScene = name;

        /// <summary>One frame: Start, FixedUpdate and Update, coroutines, end of frame, destruction, scene load.</summary>
        public static void Frame()
        {
            float now = Now;
            Time.deltaTime = FrameCount == 0 ? 1f / 30 : now - Time.time;
            Time.time = now;
            FrameCount++;
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] starting = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour b in starting)
                {
                    if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] live = behaviours.ToArray();
            foreach (string message in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour b in live)
                {
                    if (b.started && !b.destroyed && b.isActiveAndEnabled)
                    {
                        Send(b, message);
                    }
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready())
                {
                    Step(c);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.wait is WaitForEndOfFrame)
                {
                    Step(c);
                }
            }
            KeysDown.Clear();
            Object[] dying = doomed.ToArray();
            doomed.Clear();
            foreach (Object o in dying)
            {
                DestroyNow(o);
            }
            if (pendingScene != null)
            {
                LoadSceneNow(pendingScene);
            }
        }

        /// <summary>For tests: forget every object (DontDestroyOnLoad ones too) without messages, and all state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            pendingAwake.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            doomed.Clear();
            Exceptions.Clear();
            KeysDown.Clear();
            Resources.Clear();
            pendingScene = null;
            ActiveScene = null;
            QuitRequested = false;
            building = 0;
        }

        internal static void Quit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
            PlayerPrefs.Save();
        }

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Live objects, the active scene's first, then those kept across loads.</summary>
        internal static IEnumerable<GameObject> Objects()
        {
            GameObject[] all = objects.Where(o => !o.destroyed).ToArray();
            return all.Where(o => !o.transform.Root().gameObject.keep).Concat(all.Where(o => o.transform.Root().gameObject.keep));
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            IEnumerable<GameObject> active = Objects().Where(o => o.activeInHierarchy);
            if (type == typeof(GameObject))
            {
                return active;
            }
            return active.SelectMany(o => o.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        /// <summary>Calls a message by name: the most-derived declaration, public or not; logs what it throws.</summary>
        internal static void Send(Object target, string message, params object[] args)
        {
            MethodInfo method = Message(target.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour b)
                {
                    StartCoroutine(b, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        static MethodInfo Message(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (!messages.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t.Assembly != engine; t = t.BaseType)
                {
                    found = t.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                messages[key] = found;
            }
            return found;
        }

        /// <summary>Logs an exception from game code to standard error and keeps it in <see cref="Exceptions"/>.</summary>
        public static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        /// <summary>Makes a component; within a build (scene, prefab, clone) Awake waits until the build ends.</summary>
        internal static Component Create(GameObject go, Type type, bool fill)
        {
            Component c;
            building++;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
                c.owner = go;
                go.components.Add(c);
                if (fill)
                {
                    Fill(c);
                }
                if (c is MonoBehaviour b && !go.asset)
                {
                    behaviours.Add(b);
                    pendingAwake.Add(b);
                }
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            finally
            {
                building--;
            }
            WakePending();
            return c;
        }

        static void WakePending()
        {
            if (building > 0)
            {
                return;
            }
            MonoBehaviour[] waking = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (MonoBehaviour b in waking)
            {
                if (!b.destroyed && !b.awoken && b.owner.activeInHierarchy)
                {
                    Wake(b);
                }
            }
        }

        static void Wake(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
            if (b.isEnabled && !b.destroyed && b.owner.activeInHierarchy)
            {
                Enable(b);
            }
        }

        static void Enable(MonoBehaviour b)
        {
            Send(b, "OnEnable");
            if (!b.started)
            {
                pendingStart.Add(b);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b.awoken && b.owner.activeInHierarchy)
            {
                if (b.isEnabled)
                {
                    Enable(b);
                }
                else
                {
                    Send(b, "OnDisable");
                }
            }
        }

        /// <summary>Walks a subtree whose active state flipped: wakes or enables, or disables and stops coroutines.</summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.destroyed)
                {
                    continue;
                }
                if (active && !b.awoken)
                {
                    Wake(b);
                }
                else if (active && b.isEnabled)
                {
                    Enable(b);
                }
                else if (!active && b.awoken)
                {
                    StopCoroutines(b);
                    if (b.isEnabled)
                    {
                        Send(b, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void Destroy(Object o)
        {
            if (!ReferenceEquals(o, null) && !doomed.Contains(o))
            {
                doomed.Add(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                Farewell(go, go.activeInHierarchy);
            }
            else if (o is Component c && !(o is Transform))
            {
                Farewell(c, c.owner.activeInHierarchy);
                c.owner.components.Remove(c);
            }
            else if (o is ScriptableObject)
            {
                Send(o, "OnDisable");
                Send(o, "OnDestroy");
            }
            o.destroyed = true;
        }

        static void Farewell(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                Farewell(c, active);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Farewell(child.gameObject, active && child.gameObject.activeSelf);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Farewell(Component c, bool active)
        {
            if (c is MonoBehaviour b && b.awoken && !b.destroyed)
            {
                StopCoroutines(b);
                if (active && b.isEnabled)
                {
                    Send(b, "OnDisable");
                }
                Send(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner)
                {
                    c.done = true;
                }
            }
        }

        /// <summary>Runs a coroutine to its next wait: nested enumerators run inside it.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.owner.activeInHierarchy)
                {
                    c.done = true;
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.Wait(current);
                return;
            }
        }

        /// <summary>Makes a fresh copy of an object's GameObject tree; references inside the tree point at the copies.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            building++;
            try
            {
                GameObject copy = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, (Component)pair.Value, map);
                    }
                }
                copy.name = source.name + "(Clone)";
                if (parent != null)
                {
                    copy.transform.SetParent(parent, worldPositionStays);
                }
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                }
            }
            finally
            {
                building--;
            }
            WakePending();
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { activeSelf = source.activeSelf, blank = source.blank, tag = source.tag };
            map[source] = copy;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.rotation = from.rotation;
            to.sizeDelta = from.sizeDelta;
            to.pivot = from.pivot;
            to.offsetMin = from.offsetMin;
            to.offsetMax = from.offsetMax;
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.owner = copy;
                copy.components.Add(made);
                map[c] = made;
                if (made is MonoBehaviour b)
                {
                    behaviours.Add(b);
                    pendingAwake.Add(b);
                }
            }
            foreach (Transform child in from.children)
            {
                GameObject made = CopyTree(child.gameObject, map);
                made.transform.parentTransform = to;
                to.children.Add(made.transform);
            }
            return copy;
        }

        /// <summary>Copies what Unity would: serialized fields of game scripts, the state of engine components.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).isEnabled = b.isEnabled;
            }
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (t.Assembly == engine ? !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) : Serialized(f))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        /// <summary>
        /// Fills serialized fields as a scene file would: strings get "", objects a component already on
        /// this object or an ancestor, else a new child named after the field; sprites, clips and
        /// textures blank placeholders named after the field.
        /// </summary>
        static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All).Where(Serialized))
                {
                    object value = f.GetValue(c);
                    Type type = f.FieldType;
                    if (type == typeof(string))
                    {
                        f.SetValue(c, value ?? "");
                    }
                    else if (value != null && !(value is Object o && o == null))
                    {
                        continue;
                    }
                    else if (type.IsArray && Fillable(type.GetElementType()))
                    {
                        Array array = Array.CreateInstance(type.GetElementType(), ArrayLength(f));
                        for (int i = 0; i < array.Length; i++)
                        {
                            array.SetValue(Make(c, type.GetElementType(), f.Name + i), i);
                        }
                        f.SetValue(c, array);
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Fillable(type.GetGenericArguments()[0]))
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        for (int i = 0; i < ArrayLength(f); i++)
                        {
                            list.Add(Make(c, type.GetGenericArguments()[0], f.Name + i));
                        }
                        f.SetValue(c, list);
                    }
                    else if (Fillable(type))
                    {
                        f.SetValue(c, Make(c, type, f.Name));
                        Filled(f, (Object)f.GetValue(c));
                    }
                }
            }
        }

        static bool Fillable(Type type)
        {
            return type == typeof(GameObject) || type == typeof(Sprite) || type == typeof(AudioClip) || typeof(Texture).IsAssignableFrom(type)
                || typeof(Component).IsAssignableFrom(type);
        }

        static Object Make(Component owner, Type type, string name)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                return Resources.Blank(type, name);
            }
            if (typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type))
            {
                for (Transform t = owner.transform; t != null; t = t.parentTransform)
                {
                    Component found = t.gameObject.components.FirstOrDefault(type.IsInstanceOfType);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            Type make = type == typeof(GameObject) ? type : Concrete(type);
            if (make == null)
            {
                return null;
            }
            GameObject child = Child(owner.transform, name);
            if (make == typeof(GameObject))
            {
                return child;
            }
            return typeof(Transform).IsAssignableFrom(make) ? (Object)child.transform : Create(child, make, true);
        }

        /// <summary>A new blank child, part of a prefab when its parent is.</summary>
        internal static GameObject Child(Transform parent, string name)
        {
            var child = new GameObject(name, parent.gameObject.asset) { blank = true };
            child.transform.parentTransform = parent;
            parent.children.Add(child.transform);
            return child;
        }

        /// <summary>A component type that can be made for a request of this type: itself, or the one project type implementing it.</summary>
        internal static Type Concrete(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) && !type.IsInterface)
            {
                return null;
            }
            if (!type.IsAbstract)
            {
                return type;
            }
            Type[] makers = ProjectTypes().Where(t => !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && type.IsAssignableFrom(t)).ToArray();
            return makers.Length == 1 ? makers[0] : null;
        }

        /// <summary>A type of the game's assemblies by its name.</summary>
        internal static Type ProjectType(string name)
        {
            if (!projectTypes.TryGetValue(name, out Type found))
            {
                found = ProjectTypes().FirstOrDefault(t => t.Name == name);
                projectTypes[name] = found;
            }
            return found;
        }

        static IEnumerable<Type> ProjectTypes()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == engine || a.IsDynamic || !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    yield return t;
                }
            }
        }
    }
}

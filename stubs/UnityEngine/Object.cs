// Engine stand-in: UnityEngine.Object and ScriptableObject (destroyed objects compare equal to null).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns; a destroyed object equals null.</summary>
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public string name
        {
            get { return this is Component c && c.gameObject is GameObject go && !ReferenceEquals(go, this) ? go.name : objectName; }
            set
            {
                if (this is Component c && c.gameObject is GameObject go)
                {
                    go.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.Root().gameObject.keep = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Engine.Clone(original, parent, worldPositionStays, null);
        }

        /// <summary>
        /// The rotation argument is ignored in this stub and only the position is passed on, unlike
        /// Unity, which applies both to the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, false, position);
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Engine.Clone(original, parent, instantiateInWorldSpace, null);
        }

        public static Object FindObjectOfType(Type type) => Engine.FindAll(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T)).Cast<T>().ToArray();
    }

    /// <summary>A data object outside the scene; gets Awake/OnEnable when created, OnDisable/OnDestroy when destroyed.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(string className) => CreateInstance(Engine.ProjectType(className));

        static ScriptableObject CreateInstance(Type type)
        {
            if (type == null)
            {
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}

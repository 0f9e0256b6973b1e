// Engine stand-in: GameObject with its components, active state, names and tags.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An object in the scene: a named, tagged node holding components under a Transform.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool asset;
        internal bool blank;
        internal bool keep;

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject() : this("New Game Object", false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            transform = new RectTransform { owner = this };
            components.Add(transform);
            if (!asset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        /// <summary>Set by the editor's tag field in Unity; here by whoever builds the object.</summary>
        public string tag { get; set; } = "Untagged";

        public bool activeInHierarchy => !destroyed && !asset && activeSelf && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
            {
                Engine.ActiveChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.Create(this, componentType, false);

        /// <summary>The first component that is a T; a blank prefab object lacking one is given one.</summary>
        public T GetComponent<T>()
        {
            object found = components.FirstOrDefault(c => c is T && !c.destroyed);
            if (found == null && blank && Engine.Concrete(typeof(T)) is Type make)
            {
                found = Engine.Create(this, make, true);
            }
            return found is T t ? t : default;
        }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));

        /// <summary>The first component of the type here or below; a blank prefab object lacking one is given one.</summary>
        public Component GetComponentInChildren(Type type)
        {
            Component found = FindInChildren(type);
            return found == null && blank && activeInHierarchy && Engine.Concrete(type) is Type make ? Engine.Create(this, make, true) : found;
        }

        Component FindInChildren(Type type)
        {
            if (!activeInHierarchy)
            {
                return null;
            }
            Component own = components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                Component found = child.gameObject.FindInChildren(type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The first active object with this name (a path "a/b" walks children).</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Engine.Objects())
            {
                if (go.name == path[0] && go.activeInHierarchy)
                {
                    Transform t = go.transform;
                    foreach (string part in path.Skip(1))
                    {
                        t = t?.children.Find(c => c.gameObject.name == part);
                    }
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}

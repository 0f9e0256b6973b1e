// Engine stand-in: Component, Behaviour, MonoBehaviour, Transform and the plain engine components.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A part attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public T GetComponent<T>() => owner.GetComponent<T>();

        /// <summary>The first T on this object or, failing that, on its parents.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (c is T found && !c.destroyed)
                    {
                        return found;
                    }
                }
            }
            return default;
        }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && owner != null && owner.activeInHierarchy;
    }

    /// <summary>Base of game scripts: gets the engine's messages by name and runs coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        /// <summary>As in Unity, stops only coroutines started by name, and none are.</summary>
        public void StopCoroutine(string methodName)
        {
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    /// <summary>Position, scale and place in the hierarchy; positions add up without rotation.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            if (was != gameObject.activeInHierarchy)
            {
                Engine.ActiveChanged(gameObject, !was);
            }
        }

        internal Transform Root() => parentTransform == null ? this : parentTransform.Root();

        public Transform GetChild(int index) => children[index];

        /// <summary>A child by name, or by a path "a/b" of names; a blank prefab object lacking it gets it.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform parentNode = t;
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null && parentNode.gameObject.blank)
                {
                    t = Engine.Child(parentNode, part).transform;
                }
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                List<Transform> list = parentTransform.children;
                list.Remove(this);
                list.Insert(index < 0 ? 0 : index > list.Count ? list.Count : index, this);
            }
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        /// <summary>No renderer looks at rotation here, so turning changes nothing.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
        }

        public void Translate(Vector3 translation) => localPosition += translation;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>A UI transform: anchored position (the local x/y), size and pivot.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = new Vector3(p.x + r.x, p.y + r.y, p.z);
            fourCornersArray[1] = new Vector3(p.x + r.x, p.y + r.y + r.height, p.z);
            fourCornersArray[2] = new Vector3(p.x + r.x + r.width, p.y + r.y + r.height, p.z);
            fourCornersArray[3] = new Vector3(p.x + r.x + r.width, p.y + r.y, p.z);
        }
    }

    /// <summary>Screen-space helpers; nothing is laid out here, so the pointer is inside a rect when the object last touched lies within it.</summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            for (Transform t = Engine.Touched?.transform; t != null && rect != null; t = t.parent)
            {
                if (t == rect)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>The root of a UI tree.</summary>
    public class Canvas : Behaviour
    {
    }

    /// <summary>Alpha and raycast blocking for a UI subtree.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;

        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Per-element render state: only its alpha.</summary>
    public class CanvasRenderer : Component
    {
        float value = 1;

        public float GetAlpha() => value;

        public void SetAlpha(float alpha) => value = alpha;
    }

    /// <summary>An animation state machine: remembers the state played and its float parameters.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float speed { get; set; } = 1;

        internal string state;

        /// <summary>Plays a state; the function its clip calls (Engine.AnimationEvent) is called on the object's scripts a frame later.</summary>
        public void Play(string stateName)
        {
            state = stateName;
            MonoBehaviour script = owner.components.OfType<MonoBehaviour>().FirstOrDefault();
            if (Engine.AnimationEvent(stateName) is string function && script != null && owner.activeInHierarchy)
            {
                Engine.StartCoroutine(script, Event(function));
            }
        }

        IEnumerator Event(string function)
        {
            yield return null;
            foreach (MonoBehaviour script in owner.components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Send(script, function);
            }
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;

        public void SetFloat(string name, float value) => floats[name] = value;
    }

    /// <summary>A camera; nothing is rendered.</summary>
    public class Camera : Behaviour
    {
    }

    /// <summary>Sound output; there is no sound device, so clips are not played.</summary>
    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }
}

// Engine stand-in: UnityEngine.UI components holding their values; events are real UnityEvents.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Something drawn: colour and alpha.</summary>
    public abstract class Graphic : UIBehaviour
    {
        internal float alpha = 1;

        public virtual Color color { get; set; } = Color.white;

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>Fades the object's CanvasRenderer, at once (nothing is drawn).</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            this.alpha = alpha;
            (gameObject.GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>()).SetAlpha(alpha);
        }

        public virtual void SetNativeSize()
        {
        }
    }

    /// <summary>A text label.</summary>
    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";

        public TextAnchor alignment { get; set; }

        public bool supportRichText { get; set; } = true;
    }

    /// <summary>A picture.</summary>
    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced
        }

        public Sprite sprite { get; set; }

        public Sprite overrideSprite { get; set; }

        public float fillAmount { get; set; } = 1;

        public Type type { get; set; }

        public bool preserveAspect { get; set; }
    }

    /// <summary>A texture shown as is.</summary>
    public class RawImage : Graphic
    {
    }

    /// <summary>A control that can be interacted with.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual void Select()
        {
        }
    }

    /// <summary>A button; the player's "click" invokes onClick.</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>An on/off switch; setting isOn to a new value invokes onValueChanged.</summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on = true;

        public Graphic graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    /// <summary>Groups toggles.</summary>
    public class ToggleGroup : UIBehaviour
    {
    }

    /// <summary>A text entry; setting text to a new value invokes onValueChanged, the player's "type" also onEndEdit.</summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        string value = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public bool readOnly { get; set; }

        /// <summary>The Text that shows what is typed.</summary>
        public Text textComponent { get; set; }

        public string text
        {
            get { return value; }
            set
            {
                string text = value ?? "";
                if (this.value != text)
                {
                    this.value = text;
                    if (textComponent != null)
                    {
                        textComponent.text = text;
                    }
                    onValueChanged.Invoke(text);
                }
            }
        }

        public void ActivateInputField()
        {
        }
    }

    /// <summary>A scrolling view's position and settings.</summary>
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public RectTransform content;

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public MovementType movementType { get; set; } = MovementType.Elastic;

        public float horizontalNormalizedPosition { get; set; }

        public float verticalNormalizedPosition { get; set; } = 1;

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }

        public Vector2 velocity { get; set; }
    }

    /// <summary>A value slider.</summary>
    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    /// <summary>Layout size hints.</summary>
    public class LayoutElement : UIBehaviour
    {
        public virtual float minWidth { get; set; } = -1;

        public virtual float minHeight { get; set; } = -1;

        public virtual float preferredWidth { get; set; } = -1;
    }

    /// <summary>Lays out children in a column.</summary>
    public class VerticalLayoutGroup : UIBehaviour
    {
    }

    /// <summary>Lays out children in a grid.</summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public int constraintCount { get; set; } = 2;
    }

    /// <summary>Sizes an object to its content.</summary>
    public class ContentSizeFitter : UIBehaviour
    {
    }
}

// Stand-in for UnityEngine.UI: graphics, selectables (Button.onClick invokes its listeners when clicked), toggles, text, scroll rects, layout groups.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public abstract class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition
        {
            None,
            ColorTint
        }

        bool isInteractable = true;

        public bool interactable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        public Transition transition { get; set; } = Transition.ColorTint;

        public virtual bool IsInteractable() => isInteractable && isActiveAndEnabled;

        // Navigation neighbours come from the layout on screen; the stand-in has none.
        public virtual Selectable FindSelectableOnUp() => null;

        public virtual Selectable FindSelectableOnDown() => null;

        public virtual void Select()
        {
            // Assumes an EventSystem is current; Unity's Select returns without selecting when
            // there is none.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here because eventData is ignored, while Unity's Button
            // reacts only to the left button.
            if (IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        /// <summary>
        /// Changing isOn never shows or hides this graphic, while Unity fades it in or out.
        /// </summary>
        public Graphic graphic { get; set; }

        public bool isOn
        {
            get { return on; }
            set { Set(value, true); }
        }

        void Set(bool value, bool notify)
        {
            if (on == value)
            {
                return;
            }
            on = value;
            if (notify)
            {
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string current = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            ActivateInputField();
        }

        /// <summary>
        /// Empty, so clicking never starts editing and text changes only when set from code, unlike
        /// Unity, where this focuses the field for typing.
        /// </summary>
        public void ActivateInputField()
        {
        }
    }

    public class Dropdown : Selectable
    {
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        /// <summary>
        /// Stored only; setting these moves no content, unlike Unity's ScrollRect.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
        public float horizontalNormalizedPosition { get; set; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ScaleWithScreenSize
        }

        public enum ScreenMatchMode
        {
            Expand
        }

        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter
    }
}

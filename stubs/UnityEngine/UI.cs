// Stand-in for the Unity engine (UnityEngine.UI): not the real engine; just what the game code calls.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }

    // Holds what a UI element would draw; nothing is drawn.
    public abstract class Graphic : UIBehaviour
    {
        Color m_color = Color.white;
        Material m_material;

        public virtual Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public virtual Material material
        {
            get { return m_material; }
            set { m_material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite m_sprite;
        float m_fillAmount = 1f;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public float fillAmount
        {
            get { return m_fillAmount; }
            set { m_fillAmount = Mathf.Clamp01(value); }
        }

        // The element takes the sprite's size in pixels.
        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_sprite != null && rt != null)
            {
                rt.anchorMax = rt.anchorMin;
                // Unity divides this size by the sprite's pixels per unit over the canvas's
                // reference pixels per unit, but this stub leaves that factor out, so the two
                // agree only when those values are equal.
                rt.sizeDelta = new Vector2(m_sprite.rect.width, m_sprite.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_texture;

        public Texture texture
        {
            get { return m_texture; }
            set { m_texture = value; }
        }
    }

    public class Mask : UIBehaviour
    {
    }

    public class LayoutElement : UIBehaviour
    {
        bool m_ignoreLayout;

        public bool ignoreLayout
        {
            get { return m_ignoreLayout; }
            set { m_ignoreLayout = value; }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        bool m_interactable = true;
        Transition m_transition = Transition.ColorTint;
        SpriteState m_spriteState;
        Graphic m_targetGraphic;

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        public Transition transition
        {
            get { return m_transition; }
            set { m_transition = value; }
        }

        public SpriteState spriteState
        {
            get { return m_spriteState; }
            set { m_spriteState = value; }
        }

        public Image image
        {
            get { return m_targetGraphic as Image; }
            set { m_targetGraphic = value; }
        }

        protected virtual void Awake()
        {
            if (m_targetGraphic == null)
            {
                m_targetGraphic = GetComponent<Graphic>();
            }
        }

        // Interactable unless a CanvasGroup above says no (up to one that ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!m_interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    stop |= group.enabled && group.ignoreParentGroups;
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // readonly: a clone gets its own event, as the runtime listeners are not copied.
        readonly ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_onClick; }
        }
    }

    public class Toggle : Selectable
    {
        bool m_isOn;

        public bool isOn
        {
            get { return m_isOn; }
            // This only stores the value, whereas Unity's setter also raises onValueChanged and
            // lets a toggle group switch its other toggles off.
            set { m_isOn = value; }
        }
    }

    // The range is set in the scene; here the value is held as set.
    public class Slider : Selectable
    {
        float m_value;

        public virtual float value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }

    public class Scrollbar : Selectable
    {
        float m_value;

        public float value
        {
            get { return m_value; }
            set { m_value = Mathf.Clamp01(value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        float m_verticalNormalizedPosition;

        public float verticalNormalizedPosition
        {
            get { return m_verticalNormalizedPosition; }
            // This only stores the number, whereas Unity moves the content to that position and
            // reads the value back from the content, so nothing scrolls here.
            set { m_verticalNormalizedPosition = value; }
        }
    }
}

// Stand-in for Unity's UnityEngine.UI: Image, Text, Button, Slider, Mask and ScrollRect, without a
// renderer. What they show is kept in public or [SerializeField] fields so Instantiate copies it;
// Button and ScrollRect take the pointer events the host's EventSystem sends.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>What draws on the canvas; the UI raycast hits only objects that have one.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>Sizes the RectTransform to the sprite's pixel size; nothing without a sprite.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            RectTransform rect = transform as RectTransform;
            if (rect == null)
            {
                rect = gameObject.AddComponent<RectTransform>();
            }
            rect.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    /// <summary>Invokes onClick when clicked. The listeners are not copied by Instantiate.</summary>
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            m_OnClick.Invoke();
        }
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField]
        private float m_Value;

        /// <summary>Clamped to 0..1.</summary>
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }

    /// <summary>Clips its children to its rect while enabled (for the UI raycast; nothing is drawn).</summary>
    public class Mask : MonoBehaviour
    {
    }

    /// <summary>
    /// A horizontal scroll view. The viewport is content's parent; horizontalNormalizedPosition 0
    /// lines content's left edge up with the viewport's, 1 its right edge, clamped to 0..1:
    /// content.localPosition.x = hidden / 2 - position * hidden, hidden = content width - viewport width.
    /// A drag moves the content with the pointer, within that range.
    /// </summary>
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private RectTransform m_Content;

        private bool m_Dragging;
        private Vector2 m_PointerStart;
        private Vector3 m_ContentStart;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                float hidden = HiddenWidth();
                if (m_Content == null || Mathf.Abs(hidden) < 1e-4f)
                {
                    return 0f;
                }
                return (hidden / 2 - m_Content.localPosition.x) / hidden;
            }
            set
            {
                if (m_Content == null)
                {
                    return;
                }
                float hidden = HiddenWidth();
                Vector3 p = m_Content.localPosition;
                m_Content.localPosition = new Vector3(hidden / 2 - Mathf.Clamp01(value) * hidden, p.y, p.z);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (m_Content == null)
            {
                return;
            }
            m_Dragging = true;
            m_PointerStart = eventData.position;
            m_ContentStart = m_Content.localPosition;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || m_Content == null)
            {
                return;
            }
            float hidden = HiddenWidth();
            if (Mathf.Abs(hidden) < 1e-4f)
            {
                return;
            }
            Transform viewport = m_Content.parent;
            float scale = viewport != null ? viewport.lossyScale.x : 1f;
            if (scale == 0f)
            {
                scale = 1f;
            }
            float x = m_ContentStart.x + (eventData.position.x - m_PointerStart.x) / scale;
            horizontalNormalizedPosition = (hidden / 2 - x) / hidden;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        /// <summary>How much wider the content is than the viewport (content's parent).</summary>
        private float HiddenWidth()
        {
            if (m_Content == null)
            {
                return 0f;
            }
            RectTransform viewport = m_Content.parent as RectTransform;
            return m_Content.sizeDelta.x - (viewport != null ? viewport.sizeDelta.x : 0f);
        }
    }
}

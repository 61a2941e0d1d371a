// Stands in for Unity's UnityEngine.UI: Image, Text, Button, Slider, Mask and ScrollRect, drawing nothing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public Color color { get => m_Color; set => m_Color = value; }

        public void SetNativeSize()
        {
            if (m_Sprite != null)
            {
                ((RectTransform)transform).sizeDelta = m_Sprite.rect.size;
            }
        }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField]
        private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Not serialized, so a copy made by Instantiate starts without listeners.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>
        /// Invokes onClick without checking which pointer button was used or the component's state,
        /// unlike Unity's Button, which answers only a left click while it is active and
        /// interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField]
        private float m_Value;

        /// <summary>
        /// Clamps to 0–1 and raises no event, unlike Unity's Slider, which uses its minValue and
        /// maxValue and invokes onValueChanged.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Mask : MonoBehaviour { }

    // Horizontal only; the viewport is content's parent. 0 shows content's left edge, 1 its right edge.
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        [SerializeField]
        private RectTransform m_Content;
        private float m_PointerStart, m_Start;

        public RectTransform content { get => m_Content; set => m_Content = value; }

        private float Hidden => m_Content.sizeDelta.x - ((RectTransform)m_Content.parent).sizeDelta.x;

        public float horizontalNormalizedPosition
        {
            get => Hidden > 0 ? (Hidden / 2 - m_Content.localPosition.x) / Hidden : 0;
            set
            {
                Vector3 p = m_Content.localPosition;
                m_Content.localPosition = new Vector3(Hidden / 2 - Mathf.Clamp01(value) * Hidden, p.y, p.z);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_PointerStart = eventData.position.x;
            m_Start = horizontalNormalizedPosition;
        }

        // The content follows the pointer.
        public void OnDrag(PointerEventData eventData)
        {
            if (Hidden > 0)
            {
                float moved = (eventData.position.x - m_PointerStart) / m_Content.parent.lossyScale.x;
                horizontalNormalizedPosition = m_Start - moved / Hidden;
            }
        }
    }
}

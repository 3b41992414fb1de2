// Plain stand-in for Unity's UnityEngine.UI.ScrollRect: holds content and the normalized scroll position; a change of position fires onValueChanged; the host's drag moves it.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Vector2 velocity { get; set; }

        Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (value.x == m_NormalizedPosition.x && value.y == m_NormalizedPosition.y)
                    return;
                m_NormalizedPosition = value;
                onValueChanged.Invoke(m_NormalizedPosition);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        /// <summary>A finger dragging the list by <paramref name="delta"/> screen pixels: the content follows it, so the position
        /// moves against the drag by the drag over the view's size, within 0..1.</summary>
        internal void Drag(Vector2 delta)
        {
            var size = ((RectTransform)transform).rect.size;
            normalizedPosition = new Vector2(Mathf.Clamp01(m_NormalizedPosition.x - delta.x / size.x), Mathf.Clamp01(m_NormalizedPosition.y - delta.y / size.y));
        }

        public virtual void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }
}

// Stand-in for Unity's ScrollRect: keeps its scroll axes and normalized position; changing the position invokes onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 _normalizedPosition;

        public bool horizontal { get; set; } = true;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set
            {
                if (_normalizedPosition == value)
                    return;
                // The value is stored as set and fired at once; Unity moves the content and fires
                // from LateUpdate.
                _normalizedPosition = value;
                onValueChanged.Invoke(_normalizedPosition);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return _normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, _normalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
        }
    }
}

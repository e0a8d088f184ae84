using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QuabeRex.UI
{
    /// <summary>
    /// A graphic stretched over its whole parent that catches every touch on it, so the UI under
    /// it can't be reached; a click calls clickHandler.
    /// </summary>
    public class ModalOverlay : MaskableGraphic, IPointerClickHandler
    {
        public Action clickHandler;

        protected override void Awake()
        {
            base.Awake();
            raycastTarget = true;
            RectTransform rect = rectTransform;
            if (rect != null)
            {
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickHandler != null)
            {
                clickHandler();
            }
        }
    }
}

// Stand-in for Unity's Button: a Selectable whose click invokes onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unlike Unity, this does not check whether a parent CanvasGroup blocks interaction.
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !interactable)
                return;
            onClick.Invoke();
        }
    }
}

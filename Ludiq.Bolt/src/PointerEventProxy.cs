/*
 * Implements the EventSystem pointer enter, exit, down, up and click handlers plus scroll, and
 * republishes each on its own EventBus hook for this GameObject with the PointerEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class PointerEventProxy : EventProxy, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IScrollHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnPointerEnter, gameObject, eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnPointerExit, gameObject, eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnPointerDown, gameObject, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnPointerUp, gameObject, eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnPointerClick, gameObject, eventData);
        }

        /// <summary>
        /// This uses the same OnScroll hook as ScrollEventProxy, so if both components sit on one
        /// GameObject, each scroll raises the hook once per component.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnScroll, gameObject, eventData);
        }
    }
}

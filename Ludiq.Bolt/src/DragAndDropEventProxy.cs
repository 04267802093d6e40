/*
 * Implements the EventSystem drag-and-drop handler interfaces and republishes begin, drag, end and
 * drop on EventBus for this GameObject, with the PointerEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class DragAndDropEventProxy : EventProxy, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        public void OnBeginDrag(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnBeginDrag, gameObject, eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnDrag, gameObject, eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnEndDrag, gameObject, eventData);
        }

        public void OnDrop(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnDrop, gameObject, eventData);
        }
    }
}

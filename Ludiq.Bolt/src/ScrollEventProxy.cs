/*
 * Implements only IScrollHandler and republishes scroll events on EventBus for this GameObject,
 * with the PointerEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class ScrollEventProxy : EventProxy, IScrollHandler
    {
        public void OnScroll(PointerEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnScroll, gameObject, eventData);
        }
    }
}

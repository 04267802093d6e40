/*
 * Implements the EventSystem select and deselect handlers and republishes each on its own EventBus
 * hook for this GameObject, with the BaseEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
	public sealed class SelectionEventProxy : EventProxy, ISelectHandler, IDeselectHandler
    {
        public void OnSelect(BaseEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnSelect, gameObject, eventData);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnDeselect, gameObject, eventData);
        }
    }
}

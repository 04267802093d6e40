/*
 * Implements the EventSystem submit and cancel handlers and republishes each on its own EventBus
 * hook for this GameObject, with the BaseEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
	public sealed class SubmitEventProxy : EventProxy, ISubmitHandler, ICancelHandler
    {
        public void OnSubmit(BaseEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnSubmit, gameObject, eventData);
        }

        public void OnCancel(BaseEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnCancel, gameObject, eventData);
        }
    }
}

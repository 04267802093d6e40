/*
 * Implements IMoveHandler so that EventSystem navigation moves reach EventBus for this GameObject,
 * with the AxisEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class MoveEventProxy : EventProxy, IMoveHandler
    {
        public void OnMove(AxisEventData eventData)
        {
            EventBus.Invoke(UnityEvents.OnMove, gameObject, eventData);
        }
    }
}

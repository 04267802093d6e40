/*
 * Relays Unity's 3D trigger enter, exit and stay messages to the event bus, targeting this game
 * object and passing the other Collider.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [AddComponentMenu("")]
    public sealed class TriggerEventProxy : EventProxy
    {
        public void OnTriggerEnter(Collider other)
        {
            EventBus.Invoke(UnityEvents.OnTriggerEnter, gameObject, other);
        }

        public void OnTriggerExit(Collider other)
        {
            EventBus.Invoke(UnityEvents.OnTriggerExit, gameObject, other);
        }

        public void OnTriggerStay(Collider other)
        {
            EventBus.Invoke(UnityEvents.OnTriggerStay, gameObject, other);
        }
    }
}

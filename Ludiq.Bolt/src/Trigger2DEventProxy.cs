/*
 * Relays Unity's 2D trigger enter, exit and stay messages to the event bus, targeting this game
 * object and passing the other Collider2D.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [AddComponentMenu("")]
    public sealed class Trigger2DEventProxy : EventProxy
    {
        public void OnTriggerEnter2D(Collider2D other)
        {
            EventBus.Invoke(UnityEvents.OnTriggerEnter2D, gameObject, other);
        }

        public void OnTriggerExit2D(Collider2D other)
        {
            EventBus.Invoke(UnityEvents.OnTriggerExit2D, gameObject, other);
        }

        public void OnTriggerStay2D(Collider2D other)
        {
            EventBus.Invoke(UnityEvents.OnTriggerStay2D, gameObject, other);
        }
    }
}

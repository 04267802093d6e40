/*
 * Relays Unity's became-visible and became-invisible messages to the event bus, with this game
 * object as target.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [AddComponentMenu("")]
    public sealed class VisibilityEventProxy : EventProxy
    {
        public void OnBecameInvisible()
        {
            EventBus.Invoke(UnityEvents.OnBecameInvisible, gameObject);
        }

        public void OnBecameVisible()
        {
            EventBus.Invoke(UnityEvents.OnBecameVisible, gameObject);
        }
    }
}

/*
 * Relays Unity's messages about changes to this object's parent or children to the event bus,
 * sending one event per message with the game object as target.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [AddComponentMenu("")]
    public sealed class TransformEventProxy : EventProxy
    {
        public void OnTransformChildrenChanged()
        {
            EventBus.Invoke(UnityEvents.OnTransformChildrenChanged, gameObject);
        }

        public void OnTransformParentChanged()
        {
            EventBus.Invoke(UnityEvents.OnTransformParentChanged, gameObject);
        }
    }
}

/*
 * Republishes 3D physics collision enter, exit and stay callbacks on EventBus for this GameObject,
 * passing the Collision data through unchanged.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class CollisionEventProxy : EventProxy
    {
        public void OnCollisionEnter(Collision collision)
        {
            EventBus.Invoke(UnityEvents.OnCollisionEnter, gameObject, collision);
        }

        public void OnCollisionExit(Collision collision)
        {
            EventBus.Invoke(UnityEvents.OnCollisionExit, gameObject, collision);
        }

        public void OnCollisionStay(Collision collision)
        {
            EventBus.Invoke(UnityEvents.OnCollisionStay, gameObject, collision);
        }
    }
}

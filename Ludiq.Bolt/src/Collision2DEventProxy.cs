/*
 * Republishes 2D physics collision enter, exit and stay callbacks on EventBus for this GameObject,
 * passing Unity's Collision2D data on to each handler.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class Collision2DEventProxy : EventProxy
    {
        public void OnCollisionEnter2D(Collision2D collision)
        {
            EventBus.Invoke(UnityEvents.OnCollisionEnter2D, gameObject, collision);
        }

        public void OnCollisionExit2D(Collision2D collision)
        {
            EventBus.Invoke(UnityEvents.OnCollisionExit2D, gameObject, collision);
        }

        public void OnCollisionStay2D(Collision2D collision)
        {
            EventBus.Invoke(UnityEvents.OnCollisionStay2D, gameObject, collision);
        }
    }
}

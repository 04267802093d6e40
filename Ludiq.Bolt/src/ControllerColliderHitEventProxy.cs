/*
 * Republishes CharacterController collision hits on EventBus for this GameObject, along with the
 * ControllerColliderHit data.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class ControllerColliderHitEventProxy : EventProxy
    {
        public void OnControllerColliderHit(ControllerColliderHit hit)
        {
            EventBus.Invoke(UnityEvents.OnControllerColliderHit, gameObject, hit);
        }
    }
}

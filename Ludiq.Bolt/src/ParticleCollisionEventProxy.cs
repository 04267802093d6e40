/*
 * Republishes particle collisions on EventBus for this GameObject, passing the other GameObject
 * involved.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class ParticleCollisionEventProxy : EventProxy
    {
        public void OnParticleCollision(GameObject other)
        {
            EventBus.Invoke(UnityEvents.OnParticleCollision, gameObject, other);
        }
    }
}

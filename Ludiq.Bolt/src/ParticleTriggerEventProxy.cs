/*
 * Republishes particle trigger callbacks on EventBus for this GameObject; Unity passes no data
 * here, so an empty argument is sent.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class ParticleTriggerEventProxy : EventProxy
    {
        public void OnParticleTrigger()
        {
            EventBus.Invoke(UnityEvents.OnParticleTrigger, gameObject, default(EmptyEventArgs));
        }
    }
}

/*
 * Republishes joint breaks on EventBus for this GameObject, with the force that broke the joint.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class JointBreakEventProxy : EventProxy
    {
        public void OnJointBreak(float breakForce)
        {
            EventBus.Invoke(UnityEvents.OnJointBreak, gameObject, breakForce);
        }
    }
}

using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class JointBreak2DEventProxy : EventProxy
    {
        public void OnJointBreak2D(Joint2D breakForce)
        {
            // Passes the broken Joint2D itself, not a force value.
            EventBus.Invoke(UnityEvents.OnJointBreak2D, gameObject, breakForce);
        }
    }
}

/*
 * Relays Unity's 2D joint-break message to the event bus, keyed to this GameObject.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class JointBreak2DEventProxy : EventProxy
    {
        public void OnJointBreak2D(Joint2D brokenJoint)
        {
            // Only handlers added as Action<Joint2D> on this hook run.
            EventBus.Invoke(UnityEvents.OnJointBreak2D, gameObject, brokenJoint);
        }
    }
}

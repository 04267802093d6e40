/*
 * Republishes the Animator's root-motion and IK callbacks on EventBus for this GameObject; the IK
 * hook also carries the layer index.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class AnimatorEventProxy : EventProxy
    {
        void OnAnimatorMove()
        {
            EventBus.Invoke(UnityEvents.OnAnimatorMove, gameObject);
        }

        void OnAnimatorIK(int layerIndex)
        {
            EventBus.Invoke(UnityEvents.OnAnimatorIK, gameObject, layerIndex);
        }
    }
}

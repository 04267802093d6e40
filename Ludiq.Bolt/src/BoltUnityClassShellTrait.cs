/*
 * Relays Unity-style lifecycle and per-frame calls to the class's events through InvokeEvent,
 * wrapping them with the inherited Initialize, Activate, Deactivate and Dispose steps.
 * AwakeAndEnable and DisableAndDestroy run each pair in order for callers that drive the lifecycle
 * themselves.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [RenamedFrom("Ludiq.Bolt.UnityClassHost")]
    public class BoltUnityClassShellTrait : BoltClassShellTrait
    {
        #region Magic Events

        public void Awake()
        {
            Initialize();
        }

        public void OnEnable()
        {
            // Activation happens before the OnEnable event is raised, the reverse of the disable
            // path, where the event is raised before deactivation.
            Activate();
            InvokeEvent(UnityEvents.OnEnable);
        }

        public void AwakeAndEnable()
        {
            Awake();
            OnEnable();
        }

        public void Start()
        {
            InvokeEvent(UnityEvents.Start);
        }

        public void Update()
        {
            InvokeEvent(UnityEvents.Update);
        }

        public void FixedUpdate()
        {
            InvokeEvent(UnityEvents.FixedUpdate);
        }

        public void LateUpdate()
        {
            InvokeEvent(UnityEvents.LateUpdate);
        }

        public void DisableAndDestroy()
        {
            // OnDisable
            // OnDestroy
            OnDisable();
            OnDestroy();
        }

        public void OnDisable()
        {
            try
            {
                // Deactivate sits in finally, so a throwing OnDisable handler still leaves the
                // instance deactivated; the exception still propagates to the caller.
                InvokeEvent(UnityEvents.OnDisable);
            }
            finally
            {
                Deactivate();
            }
        }

        public void OnDestroy()
        {
            // Dispose likewise runs even when an OnDestroy handler throws.
            try
            {
                InvokeEvent(UnityEvents.OnDestroy);
            }
            finally
            {
                Dispose();
            }
        }

        public void OnDrawGizmos()
        {
            InvokeEvent(UnityEvents.OnDrawGizmos);
        }

        public void OnDrawGizmosSelected()
        {
            InvokeEvent(UnityEvents.OnDrawGizmosSelected);
        }

        /// <summary>
        /// The animation event object, and below it the Unity event name, are passed through as the
        /// single event argument.
        /// </summary>
        public void InvokeAnimationEvent(AnimationEvent animationEvent)
        {
            InvokeEvent(UnityEvents.AnimationEvent, animationEvent);
        }

        public void InvokeUnityEvent(string name)
        {
            InvokeEvent(UnityEvents.UnityEvent, name);
        }

        #endregion
    }
}

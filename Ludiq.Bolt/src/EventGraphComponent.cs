/*
 * Forwards Unity lifecycle messages from a game object to its graph as events. Each handler wraps
 * a fixed hook id and this component in an EventHook and passes it to EventBus, so listeners
 * registered for that pair receive it. OnEnable and OnDisable wrap the base class's state changes
 * in opposite orders. Enabling runs the base, activates a non-modular class graph, then raises
 * OnEnable. Disabling raises OnDisable first, deactivates, then runs the base, so the event fires
 * while the graph is active in both directions.
 */
using System;
using UnityEngine;

namespace Ludiq.Bolt
{
    [Obsolete("Use the new class component to attach graphs to game objects.")]
    public abstract class EventGraphComponent<TGraph, TGraphAsset> : GraphComponent<TGraph, TGraphAsset>, IEventGraphComponent
            where TGraph : class, IGraph
            where TGraphAsset : GraphAsset<TGraph>
    {
        protected void InvokeEvent(EventHookID id)
        {
            // Events with no payload pass a default EmptyEventArgs so they go through the same
            // generic invoke path as events with arguments.
            EventBus.Invoke(new EventHook(id, this), default(EmptyEventArgs));
        }

        protected void InvokeEvent<TArgs>(EventHookID id, TArgs args)
        {
            EventBus.Invoke(new EventHook(id, this), args);
        }

        protected override void OnEnable()
        {
            // _alive is set in the base Awake and cleared in the base OnDestroy, so outside that
            // window nothing is forwarded or activated.
            if (!_alive)
            {
                return;
            }
            
            base.OnEnable();

            if (isInstantiated)
            {
                // Only class behaviour graphs that are not modular are activated here, against the
                // component's own instance reference.
                var classGraph = graph as IBoltClassBehaviourGraph;

                if (classGraph != null && !classGraph.isModular)
                {
                    classGraph.Activate(instance);
                }
            }

            InvokeEvent(UnityEvents.OnEnable);
        }

        protected virtual void Start()
        {
            InvokeEvent(UnityEvents.Start);
        }

        protected virtual void Update()
        {
            InvokeEvent(UnityEvents.Update);
        }

        protected virtual void FixedUpdate()
        {
            InvokeEvent(UnityEvents.FixedUpdate);
        }

        protected virtual void LateUpdate()
        {
            InvokeEvent(UnityEvents.LateUpdate);
        }

        protected override void OnDisable()
        {
            if (!_alive)
            {
                return;
            }
            
            InvokeEvent(UnityEvents.OnDisable);

            if (isInstantiated)
            {
                var classGraph = graph as IBoltClassBehaviourGraph;

                if (classGraph != null && !classGraph.isModular)
                {
                    classGraph.Deactivate(instance);
                }
            }
            
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            if (!_alive)
            {
                return;
            }
            
            // The finally block makes the base teardown, which uninstantiates the graph and clears
            // _alive, run even when an OnDestroy listener throws.
            try
            {
                InvokeEvent(UnityEvents.OnDestroy);
            }
            finally
            {
                base.OnDestroy();
            }
        }

        protected virtual void OnDrawGizmos()
        {
            InvokeEvent(UnityEvents.OnDrawGizmos);
        }

        protected virtual void OnDrawGizmosSelected()
        {
            InvokeEvent(UnityEvents.OnDrawGizmosSelected);
        }

        public virtual void TriggerAnimationEvent(AnimationEvent animationEvent)
        {
            InvokeEvent(UnityEvents.AnimationEvent, animationEvent);
        }

        /// <summary>
        /// The name string itself becomes the event payload.
        /// </summary>
        public virtual void TriggerUnityEvent(string name)
        {
            InvokeEvent(UnityEvents.UnityEvent, name);
        }
    }
}

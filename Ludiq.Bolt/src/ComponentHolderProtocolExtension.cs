/*
 * Filtered component lookups for holders where one component type, TComponent, covers many logical
 * types, TType. A subclass decides membership through Is and creates components through
 * AddComponent. Every lookup first asks ComponentHolderProtocol for TComponent instances on the
 * object, its children or its parents, then narrows them with Is. Single lookups try the first
 * component found and gather the full list only when it fails to match, while list lookups filter
 * in place. Temporary lists come from ListPool and are returned in finally blocks, after any array
 * copy has been taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

namespace Ludiq.Bolt
{
    public abstract class ComponentHolderProtocolExtension<TComponent, TType> where TComponent : class
    {
        /// <summary>
        /// Subclass predicate deciding whether a component represents the given type. Every lookup
        /// in this class depends on it.
        /// </summary>
        protected abstract bool Is(TComponent component, TType type);

        #region Add

        public abstract TComponent AddComponent(Object uo, TType type);

        #endregion

        #region Get

        /// <summary>
        /// A null first component means none exist, so the pooled scan is skipped. Otherwise a
        /// mismatch falls back to scanning all components, which tests the first one again.
        /// </summary>
        public TComponent GetComponent(Object uo, TType type)
        {
            var component = ComponentHolderProtocol.GetComponent<TComponent>(uo);

            if (component == null)
            {
                return default(TComponent);
            }

            if (Is(component, type))
            {
                return component;
            }
            else
            {
                var components = ListPool<TComponent>.New();

                try
                {
                    ComponentHolderProtocol.GetComponents<TComponent>(uo, components);
                    return FirstComponentOfTypeNoAlloc(components, type);
                }
                finally
                {
                    components.Free();
                }
            }
        }

        /// <summary>
        /// AddComponent runs only when GetComponent finds no match.
        /// </summary>
        public TComponent GetOrAddComponent(Object uo, TType type)
        {
            var component = GetComponent(uo, type);

            if (component == null)
            {
                component = AddComponent(uo, type);
            }

            return component;
        }

        /// <summary>
        /// includeInactive is passed to both the first lookup and the full scan, so both see the
        /// same set of components.
        /// </summary>
        public TComponent GetComponentInChildren(Object uo, TType type, bool includeInactive = false)
        {
            var component = ComponentHolderProtocol.GetComponentInChildren<TComponent>(uo, includeInactive);

            if (component == null)
            {
                return default(TComponent);
            }

            if (Is(component, type))
            {
                return component;
            }
            else
            {
                var components = ListPool<TComponent>.New();

                try
                {
                    ComponentHolderProtocol.GetComponentsInChildren(uo, includeInactive, components);
                    return FirstComponentOfTypeNoAlloc(components, type);
                }
                finally
                {
                    components.Free();
                }
            }
        }

        /// <summary>
        /// Mirrors the child lookup, using the parent queries instead.
        /// </summary>
        public TComponent GetComponentInParent(Object uo, TType type, bool includeInactive = false)
        {
            var component = ComponentHolderProtocol.GetComponentInParent<TComponent>(uo, includeInactive);

            if (component == null)
            {
                return default(TComponent);
            }

            if (Is(component, type))
            {
                return component;
            }
            else
            {
                var components = ListPool<TComponent>.New();

                try
                {
                    ComponentHolderProtocol.GetComponentsInParent(uo, includeInactive, components);
                    return FirstComponentOfTypeNoAlloc(components, type);
                }
                finally
                {
                    components.Free();
                }
            }
        }

        public TComponent[] GetComponents(Object uo, TType type)
        {
            var results = ListPool<TComponent>.New();

            try
            {
                ComponentHolderProtocol.GetComponents<TComponent>(uo, results);
                FilterComponentsOfTypeNoAlloc(results, type);
                // ToArray copies the filtered items before finally returns the list to the pool,
                // so the array stays valid after Free.
                return results.ToArray();
            }
            finally
            {
                results.Free();
            }
        }

        /// <summary>
        /// The filter runs over the whole caller list after it is filled, so any entry that fails
        /// Is is removed, not only the newly added ones.
        /// </summary>
        public void GetComponents(Object uo, TType type, List<TComponent> results)
        {
            ComponentHolderProtocol.GetComponents<TComponent>(uo, results);
            FilterComponentsOfTypeNoAlloc(results, type);
        }

        public TComponent[] GetComponentsInParent(Object uo, TType type, bool includeInactive = false)
        {
            var results = ListPool<TComponent>.New();

            try
            {
                ComponentHolderProtocol.GetComponentsInParent<TComponent>(uo, includeInactive, results);
                FilterComponentsOfTypeNoAlloc(results, type);
                return results.ToArray();
            }
            finally
            {
                results.Free();
            }
        }

        public void GetComponentsInParent(Object uo, TType type, List<TComponent> results, bool includeInactive = false)
        {
            ComponentHolderProtocol.GetComponentsInParent<TComponent>(uo, includeInactive, results);
            FilterComponentsOfTypeNoAlloc(results, type);
        }

        public TComponent[] GetComponentsInChildren(Object uo, TType type, bool includeInactive = false)
        {
            var results = ListPool<TComponent>.New();

            try
            {
                ComponentHolderProtocol.GetComponentsInChildren<TComponent>(uo, includeInactive, results);
                FilterComponentsOfTypeNoAlloc(results, type);
                return results.ToArray();
            }
            finally
            {
                results.Free();
            }
        }

        public void GetComponentsInChildren(Object uo, TType type, List<TComponent> results, bool includeInactive = false)
        {
            ComponentHolderProtocol.GetComponentsInChildren<TComponent>(uo, includeInactive, results);
            FilterComponentsOfTypeNoAlloc(results, type);
        }

        #endregion

        #region Fill

        /// <summary>
        /// Returns the first match in list order, or null when none matches.
        /// </summary>
        private TComponent FirstComponentOfTypeNoAlloc(List<TComponent> results, TType type)
        {
            foreach (var component in results)
            {
                if (Is(component, type))
                {
                    return component;
                }
            }

            return default(TComponent);
        }

        private void FilterComponentsOfTypeNoAlloc(List<TComponent> results, TType type)
        {
            // The index advances only when an item is kept, because RemoveAt shifts later items
            // down. Example: [A no, B yes, C no] removes A at 0, keeps B and moves to 1, then
            // removes C, leaving [B].
            for (var i = 0; i < results.Count;)
            {
                if (Is(results[i], type))
                {
                    i++;
                }
                else
                {
                    results.RemoveAt(i);
                }
            }
        }

        #endregion
    }
}

/*
 * Typed component lookups for holders where one component type, TComponent, yields results of
 * types deriving from TBase. The subclass's Is both tests a component and outputs it as a T, and
 * AddComponent creates one for T. Each lookup fetches TComponent instances from
 * ComponentHolderProtocol on the object, its children or its parents, then converts the matches.
 * Single lookups test the first component before scanning all of them. Multiple lookups copy
 * matches into a second list rather than filtering in place, because the result element type
 * differs from TComponent. Every pooled list is freed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

namespace Ludiq.Bolt
{
    public abstract class GenericComponentHolderProtocolExtension<TComponent, TBase> where TComponent : class where TBase : class
    {
        /// <summary>
        /// Returns true and sets result when the component matches T. Callers return result, not
        /// the component, so what they hand back is whatever the subclass outputs.
        /// </summary>
        protected abstract bool Is<T>(TComponent component, out T result) where T : TBase;

        #region Add

        public abstract T AddComponent<T>(Object uo) where T : TBase;

        #endregion

        #region Get

        /// <summary>
        /// A null first component means the holder has none. A first component that does not match
        /// triggers a pooled scan of all of them, which tests the first one again.
        /// </summary>
        public T GetComponent<T>(Object uo) where T : TBase
        {
            var component = ComponentHolderProtocol.GetComponent<TComponent>(uo);

            if (component == null)
            {
                return default(T);
            }

            if (Is(component, out T result))
            {
                return result;
            }
            else
            {
                var components = ListPool<TComponent>.New();

                try
                {
                    ComponentHolderProtocol.GetComponents<TComponent>(uo, components);
                    return FirstComponentOfTypeNoAlloc<T>(components);
                }
                finally
                {
                    components.Free();
                }
            }
        }

        /// <summary>
        /// AddComponent runs only when GetComponent&lt;T&gt; finds no match.
        /// </summary>
        public T GetOrAddComponent<T>(Object uo) where T : TBase
        {
            var component = GetComponent<T>(uo);

            if (component == null)
            {
                component = AddComponent<T>(uo);
            }

            return component;
        }

        /// <summary>
        /// includeInactive reaches both the first child lookup and the full scan.
        /// </summary>
        public T GetComponentInChildren<T>(Object uo, bool includeInactive = false) where T : TBase
        {
            var component = ComponentHolderProtocol.GetComponentInChildren<TComponent>(uo, includeInactive);

            if (component == null)
            {
                return default(T);
            }

            if (Is(component, out T result))
            {
                return result;
            }
            else
            {
                var components = ListPool<TComponent>.New();

                try
                {
                    ComponentHolderProtocol.GetComponentsInChildren(uo, includeInactive, components);
                    return FirstComponentOfTypeNoAlloc<T>(components);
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
        public T GetComponentInParent<T>(Object uo, bool includeInactive = false) where T : TBase
        {
            var component = ComponentHolderProtocol.GetComponentInParent<TComponent>(uo, includeInactive);

            if (component == null)
            {
                return default(T);
            }

            if (Is(component, out T result))
            {
                return result;
            }
            else
            {
                var components = ListPool<TComponent>.New();

                try
                {
                    ComponentHolderProtocol.GetComponentsInParent(uo, includeInactive, components);
                    return FirstComponentOfTypeNoAlloc<T>(components);
                }
                finally
                {
                    components.Free();
                }
            }
        }

        /// <summary>
        /// Two pooled lists are needed, one for raw TComponent results and one for converted T
        /// values. The array is copied before both lists are freed.
        /// </summary>
        public T[] GetComponents<T>(Object uo) where T : TBase
        {
            var results = ListPool<TComponent>.New();
            var subResults = ListPool<T>.New();

            try
            {
                ComponentHolderProtocol.GetComponents<TComponent>(uo, results);
                FillComponentsOfTypeNoAlloc<T>(results, subResults);
                return subResults.ToArray();
            }
            finally
            {
                results.Free();
                subResults.Free();
            }
        }

        /// <summary>
        /// Matches are appended to the caller's list, which is never cleared here, so its earlier
        /// entries remain.
        /// </summary>
        public void GetComponents<T>(Object uo, List<T> results) where T : TBase
        {
            var components = ListPool<TComponent>.New();

            try
            {
                ComponentHolderProtocol.GetComponents<TComponent>(uo, components);
                FillComponentsOfTypeNoAlloc<T>(components, results);
            }
            finally
            {
                components.Free();
            }
        }

        public T[] GetComponentsInParent<T>(Object uo, bool includeInactive = false) where T : TBase
        {
            var results = ListPool<TComponent>.New();
            var subResults = ListPool<T>.New();

            try
            {
                ComponentHolderProtocol.GetComponentsInParent<TComponent>(uo, includeInactive, results);
                FillComponentsOfTypeNoAlloc<T>(results, subResults);
                return subResults.ToArray();
            }
            finally
            {
                results.Free();
                subResults.Free();
            }
        }

        /// <summary>
        /// Here the pooled list holds the raw components, and the caller's list receives the
        /// converted matches.
        /// </summary>
        public void GetComponentsInParent<T>(Object uo, List<T> results, bool includeInactive = false) where T : TBase
        {
            var subResults = ListPool<TComponent>.New();

            try
            {
                ComponentHolderProtocol.GetComponentsInParent<TComponent>(uo, includeInactive, subResults);
                FillComponentsOfTypeNoAlloc<T>(subResults, results);
            }
            finally
            {
                subResults.Free();
            }
        }

        public T[] GetComponentsInChildren<T>(Object uo, bool includeInactive = false) where T : TBase
        {
            var results = ListPool<TComponent>.New();
            var subResults = ListPool<T>.New();

            try
            {
                ComponentHolderProtocol.GetComponentsInChildren<TComponent>(uo, includeInactive, results);
                FillComponentsOfTypeNoAlloc<T>(results, subResults);
                return subResults.ToArray();
            }
            finally
            {
                results.Free();
                subResults.Free();
            }
        }

        public void GetComponentsInChildren<T>(Object uo, List<T> results, bool includeInactive = false) where T : TBase
        {
            var subResults = ListPool<TComponent>.New();

            try
            {
                ComponentHolderProtocol.GetComponentsInChildren<TComponent>(uo, includeInactive, subResults);
                FillComponentsOfTypeNoAlloc<T>(subResults, results);
            }
            finally
            {
                subResults.Free();
            }
        }

        #endregion

        #region Fill

        /// <summary>
        /// Returns the converted value of the first matching component in list order, or default(T)
        /// when none matches.
        /// </summary>
        private T FirstComponentOfTypeNoAlloc<T>(List<TComponent> components) where T : TBase
        {
            foreach (var component in components)
            {
                if (Is(component, out T result))
                {
                    return result;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Appends rather than filtering in place, since matches are of type T rather than
        /// TComponent; entries already in results are kept.
        /// </summary>
        private void FillComponentsOfTypeNoAlloc<T>(List<TComponent> components, List<T> results) where T : TBase
        {
            foreach (var component in components)
            {
                if (Is(component, out T result))
                {
                    results.Add(result);
                }
            }
        }

        #endregion
    }
}

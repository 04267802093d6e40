/*
 * Extension methods that let any Unity object add, find or list generated classes hosted in
 * BoltComponents, mirroring Unity's component lookups. Every method forwards to one shared
 * Protocol built on GenericComponentHolderProtocolExtension for BoltComponent. Protocol supplies
 * the per-component type test: a BoltComponent matches when its generated object is of the
 * requested type. Protocol also overrides adding, so a newly added BoltComponent is handed back as
 * its generated object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ludiq.Bolt
{
    public static class GeneratedComponentHolderProtocol
    {
        /// <summary>
        /// T is the generated class type, not a Unity component type.
        /// </summary>
        public static T AddGeneratedComponent<T>(this UnityEngine.Object uo)
        {
            return protocol.AddComponent<T>(uo);
        }

        public static T GetGeneratedComponent<T>(this UnityEngine.Object uo)
        {
            return protocol.GetComponent<T>(uo);
        }

        public static T GetOrAddGeneratedComponent<T>(this UnityEngine.Object uo)
        {
            return protocol.GetOrAddComponent<T>(uo);
        }

        public static T GetGeneratedComponentInChildren<T>(this UnityEngine.Object uo, bool includeInactive = false)
        {
            return protocol.GetComponentInChildren<T>(uo, includeInactive);
        }

        public static T GetGeneratedComponentInParent<T>(this UnityEngine.Object uo, bool includeInactive = false)
        {
            return protocol.GetComponentInParent<T>(uo, includeInactive);
        }

        public static T[] GetGeneratedComponents<T>(this UnityEngine.Object uo)
        {
            return protocol.GetComponents<T>(uo);
        }

        public static void GetGeneratedComponents<T>(this UnityEngine.Object uo, List<T> results)
        {
            protocol.GetComponents(uo, results);
        }

        public static T[] GetGeneratedComponentsInParent<T>(this UnityEngine.Object uo, bool includeInactive = false)
        {
            return protocol.GetComponentsInParent<T>(uo, includeInactive);
        }

        public static void GetGeneratedComponentsInParent<T>(this UnityEngine.Object uo, List<T> results, bool includeInactive = false)
        {
            protocol.GetComponentsInParent(uo, results, includeInactive);
        }

        public static T[] GetGeneratedComponentsInChildren<T>(this UnityEngine.Object uo, bool includeInactive = false)
        {
            return protocol.GetComponentsInChildren<T>(uo, includeInactive);
        }

        public static void GetGeneratedComponentsInChildren<T>(this UnityEngine.Object uo, List<T> results, bool includeInactive = false)
        {
            protocol.GetComponentsInChildren(uo, results, includeInactive);
        }

        /// <summary>
        /// Created once with the class and shared by every extension call.
        /// </summary>
        private static readonly Protocol protocol = new Protocol();

        private sealed class Protocol : GenericComponentHolderProtocolExtension<BoltComponent, object>
        {
            protected override bool Is<T1>(BoltComponent component, out T1 result)
            {
                // Tests the component's generated object, not the component itself; a null
                // generated object never matches, so result is left at default.
                if (component.data.generated is T1 typedResult)
                {
                    result = typedResult;
                    return true;
                }
                else
                {
                    result = default;
                    return false;
                }
            }

            public override T1 AddComponent<T1>(UnityEngine.Object uo)
            {
                var component = ComponentHolderProtocol.AddComponent<BoltComponent>(uo);
                // The generated instance is created before AwakeAndEnable, so it already exists
                // when the component awakens and enables.
                var generated = component.trait.InitializeGenerated<T1>();
                component.AwakeAndEnable();
                return generated;
            }
        }
    }
}

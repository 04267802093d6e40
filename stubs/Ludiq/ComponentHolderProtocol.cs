// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Ludiq
{
    /// <summary>
    /// Component lookups and adds on a component holder: a game object, or a component (meaning its game object).
    /// </summary>
    public static class ComponentHolderProtocol
    {
        public static bool IsComponentHolder(this UnityObject uo) => uo is UnityEngine.GameObject || uo is Component;

        /// <summary>
        /// The holder's game object; throws when <paramref name="uo"/> is neither a game object nor a component.
        /// </summary>
        public static UnityEngine.GameObject GameObject(this UnityObject uo)
        {
            Ensure.That(nameof(uo)).IsNotNull(uo);

            return uo.AsGameObject() ?? throw new ArgumentException($"'{uo.ToSafeString()}' is neither a game object nor a component.", nameof(uo));
        }

        /// <summary>
        /// The holder's game object, or null when <paramref name="uo"/> is neither a game object nor a component.
        /// </summary>
        public static UnityEngine.GameObject AsGameObject(this UnityObject uo)
        {
            if (uo is UnityEngine.GameObject gameObject)
            {
                return gameObject;
            }

            if (uo is Component component)
            {
                return component.gameObject;
            }

            return null;
        }

        public static T AddComponent<T>(this UnityObject uo) where T : Component
        {
            return uo.GameObject().AddComponent<T>();
        }

        public static Component AddComponent(UnityObject uo, Type type) => uo.GameObject().AddComponent(type);

        public static T GetComponent<T>(this UnityObject uo) => uo.GameObject().GetComponent<T>();

        public static void GetComponents<T>(UnityObject uo, List<T> results)
        {
            uo.GameObject().GetComponents(results);
        }

        public static T GetComponentInChildren<T>(UnityObject uo, bool includeInactive)
        {
            return uo.GameObject().GetComponentInChildren<T>(includeInactive);
        }

        public static void GetComponentsInChildren<T>(UnityObject uo, bool includeInactive, List<T> results)
        {
            uo.GameObject().GetComponentsInChildren(includeInactive, results);
        }

        public static T GetComponentInParent<T>(UnityObject uo, bool includeInactive) => uo.GameObject().GetComponentInParent<T>(includeInactive);

        public static void GetComponentsInParent<T>(UnityObject uo, bool includeInactive, List<T> results)
        {
            uo.GameObject().GetComponentsInParent(includeInactive, results);
        }
    }
}

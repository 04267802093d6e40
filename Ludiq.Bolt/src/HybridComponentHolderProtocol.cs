/*
 * Adds UnityObject extension methods that add and find components by HybridType, covering both
 * common Unity types and generated Bolt classes. Every method forwards to one shared Protocol
 * instance, which supplies the type test and the add step to its ComponentHolderProtocolExtension
 * base, where the get methods come from. Adding a common type goes through ComponentHolderProtocol
 * with the plain common type, while a non-common type must be a BoltClass and is added through
 * BoltComponentHolderProtocol.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Ludiq.Bolt
{
	public static class HybridComponentHolderProtocol
    {
        private sealed class Protocol : ComponentHolderProtocolExtension<Component, HybridType>
        {
            /// <summary>
            /// A component matches when the hybrid type accepts it as an instance, so common and
            /// generated types share this one test.
            /// </summary>
            protected override bool Is([NotNull] Component component, [NotNull] HybridType type)
            {
                return type.IsInstanceOfType(component);
            }

            public override Component AddComponent(UnityObject uo, HybridType type)
            {
                if (type.isCommon)
                {
                    return ComponentHolderProtocol.AddComponent(uo, type.commonType);
                }
                else
                {
                    // A non-common type whose boltType is not a BoltClass cannot be added, and the
                    // method throws InvalidOperationException instead.
                    var boltClass = type.boltType as BoltClass;

                    if (boltClass == null)
                    {
                        throw new InvalidOperationException($"Type {type} is not a class.");
                    }

                    return BoltComponentHolderProtocol.AddBoltComponent(uo, boltClass);
                }
            }
        }

        /// <summary>
        /// Stateless instance shared by every extension method below.
        /// </summary>
        private static readonly Protocol protocol = new Protocol();

        public static Component AddHybridComponent(this UnityObject uo, HybridType type) => protocol.AddComponent(uo, type);

        // Singular getting from methods

        public static Component GetHybridComponent(this UnityObject uo, HybridType type) => protocol.GetComponent(uo, type);
		public static Component GetOrAddHybridComponent(this UnityObject uo, HybridType type) => protocol.GetOrAddComponent(uo, type);
		/// <summary>
		/// includeInactive defaults to false here and in the other hierarchy searches, so inactive
		/// objects are skipped unless the caller asks for them.
		/// </summary>
		public static Component GetHybridComponentInChildren(this UnityObject uo, HybridType type, bool includeInactive = false) => protocol.GetComponentInChildren(uo, type, includeInactive);
		public static Component GetHybridComponentInParent(this UnityObject uo, HybridType type, bool includeInactive = false) => protocol.GetComponentInParent(uo, type, includeInactive);

		// Multiple getting from methods

		public static Component[] GetHybridComponents(this UnityObject uo, HybridType type) => protocol.GetComponents(uo, type);
		/// <summary>
		/// This overload writes into the caller's list rather than returning a new array.
		/// </summary>
		public static void GetHybridComponents(this UnityObject uo, HybridType type, List<Component> results) => protocol.GetComponents(uo, type, results);

		public static Component[] GetHybridComponentsInParent(this UnityObject uo, HybridType type, bool includeInactive = false) => protocol.GetComponentsInParent(uo, type, includeInactive);
		public static void GetHybridComponentsInParent(this UnityObject uo, HybridType type, List<Component> results, bool includeInactive = false) => protocol.GetComponentsInParent(uo, type, results, includeInactive);

		public static Component[] GetHybridComponentsInChildren(this UnityObject uo, HybridType type, bool includeInactive = false) => protocol.GetComponentsInChildren(uo, type, includeInactive);
		public static void GetHybridComponentsInChildren(this UnityObject uo, HybridType type, List<Component> results, bool includeInactive = false) => protocol.GetComponentsInChildren(uo, type, results, includeInactive);
    }
}

/*
 * Adds extension methods on Unity objects to add, find, or get-or-add BoltComponents that host a
 * given BoltClass. Every method forwards to one shared private Protocol instance whose base class
 * does the generic searches. The subclass supplies only the match test and creation. Creation adds
 * a blank component, assigns the class, then calls AwakeAndEnable, because Unity ran the
 * component's own Awake and OnEnable during AddComponent while it had no class yet.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ludiq.Bolt
{
    public static class BoltComponentHolderProtocol
    {
        private static readonly Protocol protocol = new Protocol();

        private sealed class Protocol : ComponentHolderProtocolExtension<BoltComponent, BoltClass>
        {
            protected override bool Is(BoltComponent component, BoltClass type)
            {
                // A component matches only if it hosts exactly this class; components with another
                // class or none are skipped by the lookups.
                return component.type == type;
            }

            public override BoltComponent AddComponent(Object uo, BoltClass type)
            {
                Ensure.That(nameof(type)).IsNotNull(type);

                // The shell-type check runs before anything is added, so a class meant for another
                // kind of shell throws and leaves the object unchanged.
                if (type.shellType != typeof(BoltComponent))
                {
                    throw new System.InvalidOperationException($"Class {type} cannot be used as a component.");
                }

                var component = uo.AddComponent<BoltComponent>();

                component.trait.@class = type;

                // Must come after the class is assigned; running it earlier would initialize the
                // trait with no class.
                component.AwakeAndEnable();

                return component;
            }
        }

        public static BoltComponent AddBoltComponent(this Object uo, BoltClass type)
        {
            return protocol.AddComponent(uo, type);
        }

        public static BoltComponent GetBoltComponent(this Object uo, BoltClass type)
        {
            return protocol.GetComponent(uo, type);
        }

        public static BoltComponent GetOrAddBoltComponent(this Object uo, BoltClass type)
        {
            // Reuses an existing component that passes Is, otherwise goes through AddComponent
            // above with its checks.
            return protocol.GetOrAddComponent(uo, type);
        }

        public static BoltComponent GetBoltComponentInChildren(this Object uo, BoltClass type, bool includeInactive = false)
        {
            return protocol.GetComponentInChildren(uo, type, includeInactive);
        }

        public static BoltComponent GetBoltComponentInParent(this Object uo, BoltClass type, bool includeInactive = false)
        {
            return protocol.GetComponentInParent(uo, type, includeInactive);
        }

        public static BoltComponent[] GetBoltComponents(this Object uo, BoltClass type)
        {
            return protocol.GetComponents(uo, type);
        }

        /// <summary>
        /// The List overloads fill a caller-supplied list instead of returning a new array.
        /// </summary>
        public static void GetBoltComponents(this Object uo, BoltClass type, List<BoltComponent> results)
        {
            protocol.GetComponents(uo, type, results);
        }

        public static BoltComponent[] GetBoltComponentsInParent(this Object uo, BoltClass type, bool includeInactive = false)
        {
            return protocol.GetComponentsInParent(uo, type, includeInactive);
        }

        public static void GetBoltComponentsInParent(this Object uo, BoltClass type, List<BoltComponent> results, bool includeInactive = false)
        {
            protocol.GetComponentsInParent(uo, type, results, includeInactive);
        }

        public static BoltComponent[] GetBoltComponentsInChildren(this Object uo, BoltClass type, bool includeInactive = false)
        {
            return protocol.GetComponentsInChildren(uo, type, includeInactive);
        }

        public static void GetBoltComponentsInChildren(this Object uo, BoltClass type, List<BoltComponent> results, bool includeInactive = false)
        {
            protocol.GetComponentsInChildren(uo, type, results, includeInactive);
        }
    }
}

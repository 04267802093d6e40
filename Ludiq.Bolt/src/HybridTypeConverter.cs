/*
 * Lets FullSerializer read HybridType values stored as plain Type data, while refusing to write
 * them. Reading reuses FullSerializer's Type converter and wraps the resulting Type through the
 * interning conversion, so only common types come back this way.
 */
using System;
using UnityEngine;
using Ludiq.FullSerializer;

namespace Ludiq.Bolt
{
    public class HybridTypeConverter : fsConverter
    {
        public override bool CanProcess(Type type)
        {
            return typeof(HybridType).IsAssignableFrom(type);
        }

        public override bool RequestCycleSupport(Type storageType)
        {
            return false;
        }

        public override bool RequestInheritanceSupport(Type storageType)
        {
            return false;
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            serialized = fsData.Null;
            return fsResult.Fail("Hybrid Type serialization is not supported in FullSerializer.");
        }

        public override fsResult TryDeserialize(fsData storage, ref object instance, Type storageType)
        {
            object hybridType = instance;

            // The stored data is read as a System.Type with fsTypeConverter, so afterwards
            // hybridType holds a Type, not a HybridType.
            var result = Serializer.TryDeserialize(storage, typeof(Type), typeof(fsTypeConverter), ref hybridType);

            if (hybridType == null)
            {
                instance = null;
            }
            else
            {
                // Casting to Type and then converting implicitly interns the result through
                // FromCommonType.
                instance = (HybridType)(Type)hybridType;
            }

            Debug.Log($"Deserialized hybrid type: {instance}");

            return result;
        }

        public override object CreateInstance(fsData data, Type storageType)
        {
            // No instance is created in advance; TryDeserialize assigns the result directly.
            return null;
        }
    }
}

/*
 * Registers an Odin formatter for HybridType that fills instances by reflection and replaces any
 * result with neither side set by null, so readers never receive an invalid instance.
 */
using Ludiq.OdinSerializer;
using UnityEngine;

[assembly: RegisterFormatter(typeof(Ludiq.Bolt.HybridTypeFormatter))]

namespace Ludiq.Bolt
{
    public sealed class HybridTypeFormatter : ReflectionOrEmittedBaseFormatter<HybridType>
    {
        protected override void DeserializeImplementation(ref HybridType value, IDataReader reader)
        {
            base.DeserializeImplementation(ref value, reader);

            if (!value.isValid)
            {
                value = null;
            }
        }
    }
}

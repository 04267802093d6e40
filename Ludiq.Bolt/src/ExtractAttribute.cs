/*
 * Declares a single, inherited extract flag for types and members: the parameterless form sets it
 * to true, and the bool form lets a target opt out.
 */
using System;

namespace Ludiq.Bolt
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public sealed class ExtractAttribute : Attribute
    {
        public ExtractAttribute(bool extract)
        {
            this.extract = extract;
        }

        public ExtractAttribute()
        {
            extract = true;
        }

        public bool extract { get; }
    }
}

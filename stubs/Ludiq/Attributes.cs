// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;

namespace Ludiq
{
    /// <summary>
    /// A former full name of the type, so that data saved under it still finds the type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum, AllowMultiple = true)]
    public sealed class RenamedFromAttribute : Attribute
    {
        public RenamedFromAttribute(string previousName) => this.previousName = previousName;

        public string previousName { get; }
    }

    /// <summary>
    /// A field kept under the given name (see <see cref="LudiqAsset"/> and the Odin stand-in formatter).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeAsAttribute : Attribute
    {
        public SerializeAsAttribute(string name) => this.name = name;

        public string name { get; }
    }

    /// <summary>
    /// A property kept by <see cref="LudiqAsset"/> / <see cref="LudiqComponent"/> under its own name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class DoNotSerializeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisableAnnotationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectableIfAttribute : Attribute
    {
        public InspectableIfAttribute(string conditionMember) => this.conditionMember = conditionMember;

        public string conditionMember { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorDelayedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorLabelAttribute : Attribute
    {
        public InspectorLabelAttribute(string text) => this.text = text;

        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorPlaceholderLabelAttribute : Attribute
    {
        public InspectorPlaceholderLabelAttribute(string text) => this.text = text;

        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorToggleLeftAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorWideAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorWrapAttribute : Attribute { }

    /// <summary>
    /// How <see cref="Singleton{T}"/> / <see cref="SceneSingleton{T}"/> make the component: on a new game
    /// object called <see cref="Name"/>, on first read when <see cref="Automatic"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SingletonAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Automatic { get; set; }

        /// <summary>
        /// Kept across scene loads in the engine; the stand-in loads no scenes, so it has no effect here.
        /// </summary>
        public bool Persistent { get; set; }
    }
}

// Stand-in for the Ludiq base framework (its FullSerializer): a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Reflection;

namespace Ludiq.FullSerializer
{
    /// <summary>
    /// Serialized data: null, or a string.
    /// </summary>
    public sealed class fsData
    {
        private readonly string value;

        private fsData(string value)
        {
            this.value = value;
        }

        public static fsData Null { get; } = new fsData(null);

        public static fsData CreateString(string value)
        {
            Ensure.That(nameof(value)).IsNotNull(value);

            return new fsData(value);
        }

        public bool IsNull => value == null;

        public bool IsString => value != null;

        public string AsString => value ?? throw new InvalidOperationException("The data is not a string.");

        public override string ToString() => IsNull ? "null" : "\"" + value + "\"";
    }

    /// <summary>
    /// The outcome of a serializer or converter call: success, or failure with a message.
    /// </summary>
    public struct fsResult
    {
        private fsResult(bool failed, string message)
        {
            Failed = failed;
            Message = message;
        }

        public static fsResult Success => default;

        public static fsResult Fail(string warning) => new fsResult(true, warning);

        public bool Failed { get; }

        public bool Succeeded => !Failed;

        public string Message { get; }

        public override string ToString() => Succeeded ? "Success" : "Failure: " + Message;
    }

    /// <summary>
    /// Names the converter that reads and writes a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class fsObjectAttribute : Attribute
    {
        public Type Converter { get; set; }
    }

    public abstract class fsConverter
    {
        /// <summary>
        /// The serializer running this converter, set before it is used.
        /// </summary>
        public fsSerializer Serializer;

        public abstract bool CanProcess(Type type);

        public virtual bool RequestCycleSupport(Type storageType) => true;

        public virtual bool RequestInheritanceSupport(Type storageType) => true;

        public abstract fsResult TrySerialize(object instance, out fsData serialized, Type storageType);

        public abstract fsResult TryDeserialize(fsData data, ref object instance, Type storageType);

        /// <summary>
        /// The object that <see cref="TryDeserialize"/> then fills. The stand-in's converters build their
        /// result in TryDeserialize, so the default is null.
        /// </summary>
        public virtual object CreateInstance(fsData data, Type storageType) => null;
    }

    /// <summary>
    /// Reads a type from its full name (see <see cref="RuntimeCodebase"/>) and writes a type as its full name.
    /// </summary>
    public sealed class fsTypeConverter : fsConverter
    {
        public override bool CanProcess(Type type) => typeof(Type).IsAssignableFrom(type);

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            if (instance == null)
            {
                serialized = fsData.Null;
                return fsResult.Success;
            }

            if (instance is not Type type)
            {
                serialized = fsData.Null;
                return fsResult.Fail($"'{instance}' is not a type.");
            }

            serialized = fsData.CreateString(type.FullName);
            return fsResult.Success;
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            if (data == null || data.IsNull)
            {
                instance = null;
                return fsResult.Success;
            }

            if (!RuntimeCodebase.TryDeserializeType(data.AsString, out var type))
            {
                return fsResult.Fail($"Unable to find the type '{data.AsString}'.");
            }

            instance = type;
            return fsResult.Success;
        }
    }

    public class fsSerializer
    {
        /// <summary>
        /// Reads <paramref name="data"/> with a new converter of type <paramref name="overrideConverterType"/>.
        /// </summary>
        public fsResult TryDeserialize(fsData data, Type storageType, Type overrideConverterType, ref object result)
        {
            Ensure.That(nameof(storageType)).IsNotNull(storageType);
            Ensure.That(nameof(overrideConverterType)).IsNotNull(overrideConverterType);

            if (!typeof(fsConverter).IsAssignableFrom(overrideConverterType) || overrideConverterType.IsAbstract)
            {
                return fsResult.Fail($"'{overrideConverterType}' is not a converter type.");
            }

            var converter = (fsConverter)Activator.CreateInstance(overrideConverterType, true);
            converter.Serializer = this;

            if (!converter.CanProcess(storageType))
            {
                return fsResult.Fail($"The converter '{overrideConverterType}' cannot process '{storageType}'.");
            }

            result ??= converter.CreateInstance(data, storageType);

            return converter.TryDeserialize(data, ref result, storageType);
        }

        /// <summary>
        /// Reads <paramref name="data"/> with the converter that the storage type's [fsObject] names.
        /// </summary>
        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            Ensure.That(nameof(storageType)).IsNotNull(storageType);

            var converterType = storageType.GetCustomAttribute<fsObjectAttribute>(true)?.Converter;

            if (converterType == null)
            {
                return fsResult.Fail($"No converter is named for '{storageType}'.");
            }

            return TryDeserialize(data, storageType, converterType, ref result);
        }
    }
}

// Stand-in for the Ludiq base framework (its Odin serializer): a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Serialization;

namespace Ludiq.OdinSerializer
{
    /// <summary>
    /// Names a formatter type for the serializer to use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class RegisterFormatterAttribute : Attribute
    {
        public RegisterFormatterAttribute(Type formatterType)
        {
            FormatterType = formatterType;
        }

        public Type FormatterType { get; }
    }

    /// <summary>
    /// A reader of named entries.
    /// </summary>
    public interface IDataReader
    {
        bool TryReadEntry(string name, out object value);
    }

    /// <summary>
    /// Reads an object of type T from named entries: each field marked [SerializeAs] (over the whole type
    /// hierarchy) takes the entry of that name when the reader has one, else the entry under one of its
    /// [FormerlySerializedAs] names.
    /// </summary>
    public abstract class ReflectionOrEmittedBaseFormatter<T> where T : class
    {
        public T Deserialize(IDataReader reader)
        {
            Ensure.That(nameof(reader)).IsNotNull(reader);

            T value = null;
            DeserializeImplementation(ref value, reader);
            return value;
        }

        /// <summary>
        /// When <paramref name="value"/> is null, the object is made without running any constructor.
        /// </summary>
        protected virtual void DeserializeImplementation(ref T value, IDataReader reader)
        {
            value ??= (T)RuntimeHelpers.GetUninitializedObject(typeof(T));

            foreach (var (field, name) in KeptMembers.SerializeAsFields(value.GetType()))
            {
                var found = reader.TryReadEntry(name, out var entry);

                foreach (var former in field.GetCustomAttributes<FormerlySerializedAsAttribute>())
                {
                    found = found || reader.TryReadEntry(former.oldName, out entry);
                }

                if (found)
                {
                    field.SetValue(value, entry);
                }
            }
        }
    }
}

// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Ludiq
{
    /// <summary>
    /// A scriptable object whose fields marked [SerializeAs] and properties marked [Serialize] are kept on
    /// serialize and put back on deserialize, with virtual hooks around both.
    /// </summary>
    public abstract class LudiqAsset : ScriptableObject, ISerializationCallbackReceiver
    {
        private readonly KeptMembers kept = new KeptMembers();

        protected LudiqAsset() { }

        void ISerializationCallbackReceiver.OnBeforeSerialize() => kept.BeforeSerialize(this, OnBeforeSerialize);

        void ISerializationCallbackReceiver.OnAfterDeserialize() => kept.AfterDeserialize(this, OnBeforeDeserialize, OnAfterDeserialize);

        protected virtual void OnBeforeSerialize() { }

        protected virtual void OnBeforeDeserialize() { }

        protected virtual void OnAfterDeserialize() { }

        protected virtual void ShowData()
        {
            kept.Show(this);
        }
    }

    /// <summary>
    /// The component counterpart of <see cref="LudiqAsset"/>.
    /// </summary>
    public abstract class LudiqComponent : MonoBehaviour, ISerializationCallbackReceiver
    {
        private readonly KeptMembers kept = new KeptMembers();

        protected LudiqComponent() { }

        void ISerializationCallbackReceiver.OnBeforeSerialize() => kept.BeforeSerialize(this, OnBeforeSerialize);

        void ISerializationCallbackReceiver.OnAfterDeserialize() => kept.AfterDeserialize(this, OnBeforeDeserialize, OnAfterDeserialize);

        protected virtual void OnBeforeSerialize() { }

        protected virtual void OnBeforeDeserialize() { }

        protected virtual void OnAfterDeserialize() { }

        protected virtual void ShowData()
        {
            kept.Show(this);
        }
    }

    /// <summary>
    /// The values of an object's [SerializeAs] fields and [Serialize] properties, over its whole type
    /// hierarchy (private members of base types too). Lists and arrays are kept as copies, so later changes
    /// to the live collection do not alter the kept data.
    /// </summary>
    internal sealed class KeptMembers
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly List<(MemberInfo member, string name, object value)> values = new List<(MemberInfo, string, object)>();

        /// <summary>
        /// Calls the owner's hook, then keeps the values.
        /// </summary>
        public void BeforeSerialize(object owner, Action onBeforeSerialize)
        {
            onBeforeSerialize();
            Keep(owner);
        }

        /// <summary>
        /// Puts the kept values back between the owner's two hooks.
        /// </summary>
        public void AfterDeserialize(object owner, Action onBeforeDeserialize, Action onAfterDeserialize)
        {
            onBeforeDeserialize();
            Restore(owner);
            onAfterDeserialize();
        }

        /// <summary>
        /// The fields marked [SerializeAs] over the whole type hierarchy, with their serialized names.
        /// </summary>
        public static IEnumerable<(FieldInfo field, string name)> SerializeAsFields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(Members))
                {
                    var serializeAs = field.GetCustomAttribute<SerializeAsAttribute>();

                    if (serializeAs != null)
                    {
                        yield return (field, serializeAs.name);
                    }
                }
            }
        }

        private void Keep(object owner)
        {
            values.Clear();

            foreach (var (field, name) in SerializeAsFields(owner.GetType()))
            {
                values.Add((field, name, Copy(field.GetValue(owner))));
            }

            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                foreach (var property in type.GetProperties(Members))
                {
                    if (property.IsDefined(typeof(SerializeAttribute), false) && property.GetMethod != null && property.GetIndexParameters().Length == 0)
                    {
                        values.Add((property, property.Name, Copy(property.GetValue(owner))));
                    }
                }
            }
        }

        private void Restore(object owner)
        {
            foreach (var (member, _, value) in values)
            {
                if (member is FieldInfo field)
                {
                    field.SetValue(owner, Copy(value));
                }
                else if (member is PropertyInfo property && property.SetMethod != null)
                {
                    property.SetValue(owner, Copy(value));
                }
            }
        }

        public void Show(UnityEngine.Object owner)
        {
            var text = new StringBuilder();
            text.Append("Data of ").Append(owner.ToSafeString()).Append(':');

            if (values.Count == 0)
            {
                text.AppendLine().Append("(nothing kept yet)");
            }

            foreach (var (_, name, value) in values)
            {
                text.AppendLine().Append(name).Append(": ").Append(Describe(value));
            }

            UnityEngine.Debug.Log(text.ToString(), owner);
        }

        private static string Describe(object value)
        {
            if (value is IEnumerable items && value is not string)
            {
                return "[" + string.Join(", ", items.Cast<object>().Select(item => item.ToSafeString())) + "]";
            }

            return value.ToSafeString();
        }

        private static object Copy(object value)
        {
            if (value is Array array)
            {
                return array.Clone();
            }

            var type = value?.GetType();

            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type, (IEnumerable)value);
            }

            return value;
        }
    }
}

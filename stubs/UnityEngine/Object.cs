// Stand-in for the Unity engine (UnityEngine): a plain replacement so the plug-in can run outside Unity; not the engine.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceId;

        private readonly int instanceId = Interlocked.Increment(ref lastInstanceId);

        private string objectName;

        internal bool destroyed;

        private bool destroying;

        /// <summary>
        /// A component shares the name of its game object, as in the engine.
        /// </summary>
        public string name
        {
            get => this is Component component && component.gameObject is not null ? component.gameObject.name : objectName;
            set
            {
                if (this is Component component && component.gameObject is not null)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// Destroys the object at once (the engine defers to the end of the frame; the stand-in has no frames).
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed || obj.destroying)
            {
                return;
            }

            obj.destroying = true;

            try
            {
                obj.SendDestroyMessages();
            }
            finally
            {
                obj.Detach();
                obj.destroyed = true;
            }
        }

        internal virtual void SendDestroyMessages()
        {
            EngineMessages.Send(this, "OnDisable");
            EngineMessages.Send(this, "OnDestroy");
        }

        internal virtual void Detach()
        {
        }

        private static bool IsNull(Object obj) => obj is null || obj.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => $"{name} ({GetType().FullName})";
    }

    /// <summary>
    /// Engine messages: instance methods found by name on the target's type and its base types, any visibility.
    /// </summary>
    internal static class EngineMessages
    {
        private const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static void Send(object target, string methodName, object value = null)
        {
            var hasValue = value != null;

            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo chosen = null;

                foreach (var method in type.GetMethods(Flags))
                {
                    if (method.Name != methodName || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }

                    var parameterCount = method.GetParameters().Length;

                    if (parameterCount == (hasValue ? 1 : 0))
                    {
                        chosen = method;
                        break;
                    }

                    if (parameterCount <= 1 && chosen == null)
                    {
                        chosen = method;
                    }
                }

                if (chosen != null)
                {
                    var parameters = chosen.GetParameters();
                    var parameterType = parameters.Length == 1 ? parameters[0].ParameterType : null;
                    var arguments = parameterType == null ? null : new[] { value ?? (parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null) };

                    // Exceptions thrown by the message reach the caller unwrapped.
                    chosen.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                    return;
                }
            }
        }
    }
}

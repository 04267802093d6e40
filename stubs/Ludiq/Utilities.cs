// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Ludiq
{
    public static class TypeUtility
    {
        /// <summary>
        /// Whether null is a value of the type: reference types and Nullable&lt;T&gt;.
        /// </summary>
        public static bool IsNullable(this Type type)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }

        /// <summary>
        /// Null for reference types, the structural zero for value types; literal initializers are not applied.
        /// </summary>
        public static object Default(this Type type)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            return type.IsValueType && !type.ContainsGenericParameters ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Like <see cref="Default"/>, but with the literal default of primitive-like types: "" for strings and
        /// the first declared value for enums (their zero when they declare none).
        /// </summary>
        public static object PseudoDefault(this Type type)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            if (type == typeof(string))
            {
                return string.Empty;
            }

            if (type.IsEnum)
            {
                var first = type.GetFields(BindingFlags.Public | BindingFlags.Static).OrderBy(f => f.MetadataToken).FirstOrDefault();

                if (first != null)
                {
                    return first.GetValue(null);
                }
            }

            return type.Default();
        }

        /// <summary>
        /// Whether a value of the type can be written as a literal: primitives, decimal, string and enums.
        /// </summary>
        public static bool HasLiteralInitializer(this Type type)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            return type.IsPrimitive || type == typeof(decimal) || type == typeof(string) || type.IsEnum;
        }

        /// <summary>
        /// Like <see cref="Type.IsInstanceOfType"/>, but null is an instance of every nullable type.
        /// </summary>
        public static bool IsInstanceOfTypeNullable(Type type, object value)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            return value == null ? type.IsNullable() : type.IsInstanceOfType(value);
        }

        public static T CastTo<T>(this object value) => (T)value;
    }

    /// <summary>
    /// The conversions the compiler makes that are not inheritance: a primitive type to itself, numeric
    /// conversions (only the implicit ones when guaranteed), and enums to and from integral numbers (not when
    /// guaranteed). Conversions behave like C# casts in an unchecked context.
    /// </summary>
    public static class ConversionUtility
    {
        private static readonly Type[] numericTypes =
        {
            typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(char), typeof(float), typeof(double), typeof(decimal)
        };

        private static readonly Type[] integralTypes =
        {
            typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong)
        };

        private static readonly Dictionary<Type, Type[]> implicitNumericConversions = new Dictionary<Type, Type[]>
        {
            { typeof(sbyte), new[] { typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(byte), new[] { typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(short), new[] { typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(ushort), new[] { typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(int), new[] { typeof(long), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(uint), new[] { typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(long), new[] { typeof(float), typeof(double), typeof(decimal) } },
            { typeof(ulong), new[] { typeof(float), typeof(double), typeof(decimal) } },
            { typeof(char), new[] { typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(float), new[] { typeof(double) } },
            { typeof(double), new Type[0] },
            { typeof(decimal), new Type[0] }
        };

        private static readonly ConcurrentDictionary<(Type from, Type to), Func<object, object>> casts = new ConcurrentDictionary<(Type, Type), Func<object, object>>();

        public static bool CanConvert(Type from, Type to, bool guaranteed)
        {
            Ensure.That(nameof(from)).IsNotNull(from);
            Ensure.That(nameof(to)).IsNotNull(to);

            if (from == to && (from.IsPrimitive || from == typeof(decimal)))
            {
                return true;
            }

            if (numericTypes.Contains(from) && numericTypes.Contains(to))
            {
                return !guaranteed || implicitNumericConversions[from].Contains(to);
            }

            if (!guaranteed && ((from.IsEnum && integralTypes.Contains(to)) || (integralTypes.Contains(from) && to.IsEnum)))
            {
                return true;
            }

            return false;
        }

        public static object LateConvertTo(object value, Type type)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            if (value == null)
            {
                throw new InvalidConversionException($"Cannot convert null to '{type}'.");
            }

            var from = value.GetType();

            if (!CanConvert(from, type, false))
            {
                throw new InvalidConversionException($"Cannot convert from '{from}' to '{type}'.");
            }

            if (from == type)
            {
                return value;
            }

            return casts.GetOrAdd((from, type), MakeCast)(value);
        }

        private static Func<object, object> MakeCast((Type from, Type to) conversion)
        {
            // (object)(to)(from)value, compiled once per pair: the same truncation and wrapping as a C# cast.
            var value = Expression.Parameter(typeof(object), "value");
            var cast = Expression.Convert(Expression.Convert(Expression.Unbox(value, conversion.from), conversion.to), typeof(object));
            return Expression.Lambda<Func<object, object>>(cast, value).Compile();
        }
    }

    public static class UnityObjectUtility
    {
        /// <summary>
        /// Null, or a Unity object that has been destroyed.
        /// </summary>
        public static bool IsUnityNull(this object obj) => obj == null || (obj is UnityEngine.Object uo && uo == null);

        public static bool IsUnityNullSafe(object obj) => obj.IsUnityNull();

        /// <summary>
        /// The object, or null when it is Unity-null.
        /// </summary>
        public static T AsUnityNull<T>(T obj) => obj.IsUnityNull() ? default : obj;

        public static int GetInstanceIDSafe(this UnityEngine.Object uo) => uo == null ? 0 : uo.GetInstanceID();
    }

    public static class HashUtility
    {
        public static int GetHashCode<T1, T2>(T1 a, T2 b)
        {
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + (a == null ? 0 : a.GetHashCode());
                hash = hash * 23 + (b == null ? 0 : b.GetHashCode());
                return hash;
            }
        }

        public static int GetHashCode<T1, T2, T3, T4>(T1 a, T2 b, T3 c, T4 d)
        {
            unchecked
            {
                var hash = GetHashCode(a, b);
                hash = hash * 23 + (c == null ? 0 : c.GetHashCode());
                hash = hash * 23 + (d == null ? 0 : d.GetHashCode());
                return hash;
            }
        }
    }

    public static class EnumUtility
    {
        public static UnexpectedEnumValueException<TEnum> Unexpected<TEnum>(TEnum value) => new UnexpectedEnumValueException<TEnum>(value);
    }

    public static class StringUtility
    {
        public static string Inject(this string format, params object[] args) => string.Format(format, args);

        public static string FallbackWhitespace(this string s, string fallback) => string.IsNullOrWhiteSpace(s) ? fallback : s;

        /// <summary>
        /// "(null)" for null; a ToString that throws gives a text naming the exception instead.
        /// </summary>
        public static string ToSafeString(this object o)
        {
            if (o == null)
            {
                return "(null)";
            }

            try
            {
                return o.ToString();
            }
            catch (Exception ex)
            {
                return $"({ex.GetType().Name} in ToString of {o.GetType().Name}: {ex.Message})";
            }
        }
    }

    public static class LinqUtility
    {
        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> enumerable) => enumerable.Where(item => item != null);
    }

    public static class Empty<T>
    {
        public static readonly T[] array = new T[0];
    }

    /// <summary>
    /// Types by full name across the loaded assemblies.
    /// </summary>
    public static class RuntimeCodebase
    {
        public static Type DeserializeType(string typeName)
        {
            if (!TryDeserializeType(typeName, out var type))
            {
                throw new TypeLoadException($"Unable to find the type '{typeName}' in the loaded assemblies.");
            }

            return type;
        }

        public static bool TryDeserializeType(string typeName, out Type type)
        {
            type = null;

            if (string.IsNullOrEmpty(typeName))
            {
                return false;
            }

            type = Type.GetType(typeName, false);

            if (type == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName, false);

                    if (type != null)
                    {
                        break;
                    }
                }
            }

            return type != null;
        }
    }
}

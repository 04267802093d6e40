// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Collections.Generic;

namespace Ludiq
{
    /// <summary>
    /// Argument checks: <c>Ensure.That(nameof(x)).IsNotNull(x)</c>. While <see cref="IsActive"/> is false
    /// the checks do nothing.
    /// </summary>
    public static class Ensure
    {
        public static bool IsActive { get; set; } = true;

        public static EnsureThat That(string paramName) => new EnsureThat(paramName);
    }

    public class EnsureThat
    {
        internal EnsureThat(string paramName)
        {
            this.paramName = paramName;
        }

        public string paramName { get; }

        public void IsNotNull<T>(T param)
        {
            if (Ensure.IsActive && param == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        public void IsGte<T>(T param, T limit) where T : IComparable<T>
        {
            if (Ensure.IsActive && param.CompareTo(limit) < 0)
            {
                throw new ArgumentOutOfRangeException(paramName, param, $"Value must be greater than or equal to {limit}.");
            }
        }

        public void IsNotDefault<T>(T param) where T : struct
        {
            if (Ensure.IsActive && param.Equals(default(T)))
            {
                throw new ArgumentException("Value cannot be the default value.", paramName);
            }
        }

        public void SizeIs<T>(IReadOnlyCollection<T> param, int expected)
        {
            if (!Ensure.IsActive)
            {
                return;
            }

            IsNotNull(param);

            if (param.Count != expected)
            {
                throw new ArgumentException($"Expected a size of {expected}, but it is {param.Count}.", paramName);
            }
        }

        /// <summary>
        /// Passes when <paramref name="param"/> is <typeparamref name="T"/> or derives from it.
        /// </summary>
        public void IsOfType<T>(Type param)
        {
            if (Ensure.IsActive && (param == null || !typeof(T).IsAssignableFrom(param)))
            {
                throw new ArgumentException(ExceptionMessages.Types_IsOfType_Failed.Inject(typeof(T), param?.ToString() ?? "null"), paramName);
            }
        }
    }

    public static class ExceptionMessages
    {
        /// <summary>
        /// {0}: the expected type, {1}: the type received.
        /// </summary>
        public static string Types_IsOfType_Failed => "Expected an object of type '{0}', but received '{1}'.";
    }
}

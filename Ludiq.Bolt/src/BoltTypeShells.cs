/*
 * Process-wide registry of live shell instances, grouped by the BoltType they belong to, with
 * events raised when a shell is registered or removed. Add and Remove read shell.type as the
 * dictionary key on each call. A shell must therefore still report the type it was registered
 * under when it is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ludiq.Bolt
{
    public static class BoltTypeShells
    {
        private static readonly Dictionary<BoltType, HashSet<IBoltTypeShell>> byType = new Dictionary<BoltType, HashSet<IBoltTypeShell>>();

        public static event Action<IBoltTypeShell> instantiated;
        public static event Action<IBoltTypeShell> destroying;
        public static event Action changed;

        public static IEnumerable<IBoltTypeShell> OfType(BoltType type)
        {
            // Returns the registry's own set, not a copy, so it reflects later Add and Remove
            // calls. An unknown type gets an empty array instead.
            if (byType.TryGetValue(type, out var set))
            {
                return set;
            }
            else
            {
                return Empty<IBoltTypeShell>.array;
            }
        }

        public static IEnumerable<TShell> OfType<TShell>(BoltType type) where TShell : IBoltTypeShell
        {
            return OfType(type).OfType<TShell>();
        }

        public static void Add(IBoltTypeShell shell)
        {
            Ensure.That(nameof(shell)).IsNotNull(shell);

            var type = shell.type;

            if (!byType.TryGetValue(type, out var set))
            {
                set = new HashSet<IBoltTypeShell>();
                byType.Add(type, set);
            }

            // Events fire only for a new mapping. A repeated Add logs a warning and changes
            // nothing.
            if (set.Add(shell))
            {
                instantiated?.Invoke(shell);
                changed?.Invoke();
            }
            else
            {
                UnityEngine.Debug.LogWarning($"Attempting to add duplicate Bolt type shell mapping:\n{type.ToSafeString()} => {shell.ToSafeString()}");
            }
        }

        public static void Remove(IBoltTypeShell shell)
        {
            Ensure.That(nameof(shell)).IsNotNull(shell);

            var type = shell.type;

            // A type with no set at all throws, while a known type that lacks this shell only logs
            // a warning.
            if (!byType.TryGetValue(type, out var set))
            {
                throw new InvalidOperationException("Bolt type shell not found via definition.");
            }

            if (set.Remove(shell))
            {
                destroying?.Invoke(shell);
                changed?.Invoke();

                // Empty sets are dropped, so OfType falls back to the empty array and the
                // dictionary does not keep the key.
                if (set.Count == 0)
                {
                    byType.Remove(type);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning($"Could not find Bolt type shell mapping to remove:\n{type.ToSafeString()} => {shell.ToSafeString()}");
            }
        }
    }
}

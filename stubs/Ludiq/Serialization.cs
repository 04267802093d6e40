// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System.Collections.Generic;
using System.Linq;

namespace Ludiq
{
    /// <summary>
    /// Serialization dependencies. A dependency is ready unless it is between
    /// <see cref="NotifyDependencyDeserializing"/> and <see cref="NotifyDependencyDeserialized"/>, or between
    /// <see cref="NotifyDependencyUnavailable"/> and <see cref="NotifyDependencyAvailable"/>; one never
    /// announced is ready. A depender that awaits is called back once, as soon as all its dependencies are ready.
    /// </summary>
    public static class Serialization
    {
        private sealed class Awaiter
        {
            public ISerializationDepender depender;

            public List<ISerializationDependency> dependencies;
        }

        private static readonly object @lock = new object();

        private static readonly HashSet<ISerializationDependency> deserializing = new HashSet<ISerializationDependency>(ReferenceEqualityComparer.Instance);

        private static readonly HashSet<ISerializationDependency> unavailable = new HashSet<ISerializationDependency>(ReferenceEqualityComparer.Instance);

        private static readonly List<Awaiter> awaiters = new List<Awaiter>();

        public static void AwaitDependencies(ISerializationDepender depender)
        {
            Ensure.That(nameof(depender)).IsNotNull(depender);

            var awaiter = new Awaiter
            {
                depender = depender,
                dependencies = (depender.deserializationDependencies ?? Enumerable.Empty<ISerializationDependency>()).Where(d => d != null).ToList()
            };

            lock (@lock)
            {
                if (!AllReady(awaiter))
                {
                    awaiters.Add(awaiter);
                    return;
                }
            }

            depender.OnAfterDependenciesDeserialized();
        }

        public static void NotifyDependencyDeserializing(ISerializationDependency dependency) => Hold(deserializing, dependency);

        public static void NotifyDependencyDeserialized(ISerializationDependency dependency) => Release(deserializing, dependency);

        public static void NotifyDependencyUnavailable(ISerializationDependency dependency) => Hold(unavailable, dependency);

        public static void NotifyDependencyAvailable(ISerializationDependency dependency) => Release(unavailable, dependency);

        /// <summary>
        /// Marks the dependency as not ready for the reason the set stands for.
        /// </summary>
        private static void Hold(HashSet<ISerializationDependency> notReady, ISerializationDependency dependency)
        {
            Ensure.That(nameof(dependency)).IsNotNull(dependency);

            lock (@lock)
            {
                notReady.Add(dependency);
            }
        }

        /// <summary>
        /// Clears that reason, then calls back the dependers that no longer wait on anything.
        /// </summary>
        private static void Release(HashSet<ISerializationDependency> notReady, ISerializationDependency dependency)
        {
            Ensure.That(nameof(dependency)).IsNotNull(dependency);

            lock (@lock)
            {
                notReady.Remove(dependency);
            }

            CallBackReadyAwaiters();
        }

        private static bool AllReady(Awaiter awaiter) => awaiter.dependencies.All(d => !deserializing.Contains(d) && !unavailable.Contains(d));

        private static void CallBackReadyAwaiters()
        {
            List<Awaiter> ready;

            lock (@lock)
            {
                ready = awaiters.Where(AllReady).ToList();

                foreach (var awaiter in ready)
                {
                    awaiters.Remove(awaiter);
                }
            }

            // Outside the lock: a callback may itself announce a dependency, which calls back further dependers.
            foreach (var awaiter in ready)
            {
                awaiter.depender.OnAfterDependenciesDeserialized();
            }
        }
    }
}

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

        public static void NotifyDependencyDeserializing(ISerializationDependency dependency)
        {
            Ensure.That(nameof(dependency)).IsNotNull(dependency);

            lock (@lock)
            {
                deserializing.Add(dependency);
            }
        }

        public static void NotifyDependencyDeserialized(ISerializationDependency dependency)
        {
            Ensure.That(nameof(dependency)).IsNotNull(dependency);

            lock (@lock)
            {
                deserializing.Remove(dependency);
            }

            CallBackReadyAwaiters();
        }

        public static void NotifyDependencyUnavailable(ISerializationDependency dependency)
        {
            Ensure.That(nameof(dependency)).IsNotNull(dependency);

            lock (@lock)
            {
                unavailable.Add(dependency);
            }
        }

        public static void NotifyDependencyAvailable(ISerializationDependency dependency)
        {
            Ensure.That(nameof(dependency)).IsNotNull(dependency);

            lock (@lock)
            {
                unavailable.Remove(dependency);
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

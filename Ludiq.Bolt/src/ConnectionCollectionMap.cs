/*
 * Keeps two dictionaries over the same connections, one keyed by source and one keyed by
 * destination. Add, Remove and Clear update both together, so each connection sits in one list of
 * each. Lookups go through Get, which creates an empty list for an unseen key, so queries also add
 * keys. The NoAlloc methods hand out those internal lists, while WithSource and WithDestination
 * copy them into arrays.
 */
using System;
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    /// <summary>
    /// Indexes connections by their source and by their destination.
    /// </summary>
    public class ConnectionCollectionMap<TConnection, TSource, TDestination>
        where TConnection : IConnection<TSource, TDestination>
    {
        private readonly Dictionary<TSource, List<TConnection>> bySource = new Dictionary<TSource, List<TConnection>>();

        private readonly Dictionary<TDestination, List<TConnection>> byDestination = new Dictionary<TDestination, List<TConnection>>();

        public void EnsureItemValid(TConnection item)
        {
            // Only the source index is checked, which is enough while Add and Remove always touch
            // both indexes together.
            if (WithSourceNoAlloc(item.source).Contains(item))
            {
                throw new InvalidConnectionException("The connection is already in the collection.");
            }
        }

        public void Add(TConnection item)
        {
            // Add does not check for duplicates and List allows them, so EnsureItemValid must run
            // first to keep one entry per connection.
            WithSourceNoAlloc(item.source).Add(item);
            WithDestinationNoAlloc(item.destination).Add(item);
        }

        public void Remove(TConnection item)
        {
            // List.Remove drops only the first match and leaves an empty list under the key.
            WithSourceNoAlloc(item.source).Remove(item);
            WithDestinationNoAlloc(item.destination).Remove(item);
        }

        public void Clear()
        {
            bySource.Clear();
            byDestination.Clear();
        }

        public IEnumerable<TConnection> WithSource(TSource source)
        {
            return WithSourceNoAlloc(source).ToArray();
        }

        /// <summary>
        /// Returns the index's own list, so it must not be kept or changed by the caller.
        /// </summary>
        public List<TConnection> WithSourceNoAlloc(TSource source)
        {
            return Get(bySource, source);
        }

        public IEnumerable<TConnection> WithDestination(TDestination destination)
        {
            return WithDestinationNoAlloc(destination).ToArray();
        }

        public List<TConnection> WithDestinationNoAlloc(TDestination destination)
        {
            return Get(byDestination, destination);
        }

        public TConnection SingleOrDefaultWithSource(TSource source)
        {
            return SingleOrDefault(WithSourceNoAlloc(source));
        }

        public TConnection SingleOrDefaultWithDestination(TDestination destination)
        {
            return SingleOrDefault(WithDestinationNoAlloc(destination));
        }

        private static List<TConnection> Get<TKey>(Dictionary<TKey, List<TConnection>> index, TKey key)
        {
            // For reference-type keys, a null key makes Dictionary throw ArgumentNullException
            // before any list is created.
            if (!index.TryGetValue(key, out var connections))
            {
                connections = new List<TConnection>();
                index.Add(key, connections);
            }

            return connections;
        }

        private static TConnection SingleOrDefault(List<TConnection> connections)
        {
            // Zero matches give default(TConnection), which is null for a class type. One match
            // gives that connection, and two or more throw.
            if (connections.Count > 1)
            {
                throw new InvalidOperationException("More than one connection matches.");
            }

            return connections.Count == 1 ? connections[0] : default(TConnection);
        }
    }
}

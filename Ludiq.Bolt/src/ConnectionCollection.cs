/*
 * Keeps a list of connections beside a lookup map, so callers can find connections by source or
 * destination without scanning the list. Each mutation override updates the base collection first
 * and the map second, so after every insert, remove, set or clear the two hold the same items. The
 * query methods only delegate to the map.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ludiq.Bolt
{
    public class ConnectionCollection<TConnection, TSource, TDestination> : Collection<TConnection>, IConnectionCollection<TConnection, TSource, TDestination>
        where TConnection : IConnection<TSource, TDestination> 
    {
        /// <summary>
        /// Mirrors the list's contents; it must change only through the overrides below, or lookups
        /// drift away from what the list holds.
        /// </summary>
        protected readonly ConnectionCollectionMap<TConnection, TSource, TDestination> map = new ConnectionCollectionMap<TConnection, TSource, TDestination>();

        protected override void InsertItem(int index, TConnection item)
        {
            base.InsertItem(index, item);
            map.Add(item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal, because afterwards the index points at the next
            // item or past the end.
            var item = this[index];
            base.RemoveItem(index);
            map.Remove(item);
        }

        protected override void SetItem(int index, TConnection item)
        {
            var oldItem = this[index];
            base.SetItem(index, item);
            // Removing the old entry before adding the new one keeps the map correct when a
            // connection is stored back into its own slot.
            map.Remove(oldItem);
            map.Add(item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            map.Clear();
        }

        public IEnumerable<TConnection> WithSource(TSource source)
        {
            return map.WithSource(source);
        }

        public List<TConnection> WithSourceNoAlloc(TSource source)
        {
            return map.WithSourceNoAlloc(source);
        }

        public IEnumerable<TConnection> WithDestination(TDestination destination)
        {
            return map.WithDestination(destination);
        }

        public List<TConnection> WithDestinationNoAlloc(TDestination destination)
        {
            return map.WithDestinationNoAlloc(destination);
        }

        public TConnection SingleOrDefaultWithSource(TSource source)
        {
            return map.SingleOrDefaultWithSource(source);
        }

        public TConnection SingleOrDefaultWithDestination(TDestination destination)
        {
            return map.SingleOrDefaultWithDestination(destination);
        }
    }
}

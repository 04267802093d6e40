/*
 * A graph-owned connection collection that keeps a source and destination lookup map beside its
 * element list. Validation runs the base checks and then the map's own. Each raw insert, remove
 * and set updates the map right after the base collection, so queries through the map see the same
 * connections as the list.
 */
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    public class GraphConnectionCollection<TConnection, TSource, TDestination> : GraphElementCollection<TConnection>,
        IConnectionCollection<TConnection, TSource, TDestination>
        where TConnection : class, IConnection<TSource, TDestination>, IGraphElement
    {
        /// <summary>
        /// Private, so only the raw overrides below can change it.
        /// </summary>
        private readonly ConnectionCollectionMap<TConnection, TSource, TDestination> map = new ConnectionCollectionMap<TConnection, TSource, TDestination>();

        public GraphConnectionCollection(IGraph graph) : base(graph)
        {
        }

        protected override void EnsureItemValid(TConnection item)
        {
            base.EnsureItemValid(item);
            // Map validation runs only after the base checks have returned.
            map.EnsureItemValid(item);
        }

        protected override void RawInsertItem(int index, TConnection item)
        {
            base.RawInsertItem(index, item);
            map.Add(item);
        }

        protected override void RawRemoveItem(int index, TConnection item)
        {
            base.RawRemoveItem(index, item);
            map.Remove(item);
        }

        protected override void RawSetItem(int index, TConnection oldItem, TConnection newItem)
        {
            base.RawSetItem(index, oldItem, newItem);
            // The old entry leaves first, so setting a slot to the connection it already holds
            // still leaves that connection in the map.
            map.Remove(oldItem);
            map.Add(newItem);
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

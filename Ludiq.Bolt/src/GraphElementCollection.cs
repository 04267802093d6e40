/*
 * Keys each graph element by its guid within a collection owned by a parent graph.
 */
namespace Ludiq.Bolt
{
    public class GraphElementCollection<TElement> : ParentCollection<IGraph, System.Guid, TElement>
        where TElement : IGraphElement
    {
        public GraphElementCollection(IGraph graph) : base(graph) { }

        protected override System.Guid GetKeyForItem(TElement item) => item.guid;
    }
}

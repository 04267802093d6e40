using System;

namespace Ludiq.Bolt
{
    public abstract class GraphElement<TGraph> : IGraphElement where TGraph : class, IGraph
    {
        [Serialize]
        public Guid guid { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Set when a graph's element collection adds this element, cleared when it removes it.
        /// </summary>
        [DoNotSerialize]
        public TGraph graph { get; private set; }

        IGraph ICollectionChild<IGraph>.parent
        {
            get => graph;
            set => graph = (TGraph)value;
        }

        [DoNotSerialize]
        public virtual int dependencyOrder => 0;

        public virtual bool HandleDependencies()
        {
            return true;
        }
    }
}

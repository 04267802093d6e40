using System;
using System.ComponentModel;

namespace Ludiq.Bolt
{
    public interface IGraph : IIdentifiable, IDisposable, INotifyPropertyChanged
    {
        GraphElementMergedCollection elements { get; }

        IGraphData CreateData();

        /// <summary>
        /// Called by <see cref="GraphInstances"/> when an instance of this graph goes live, so the
        /// graph can set up for it; <see cref="Uninstantiate"/> is the reverse.
        /// </summary>
        void Instantiate(GraphReference instance);

        void Uninstantiate(GraphReference instance);
    }

    /// <summary>
    /// An element of a graph; its parent is the graph that holds it.
    /// </summary>
    public interface IGraphElement : IIdentifiable, ICollectionChild<IGraph>
    {
        int dependencyOrder { get; }

        /// <summary>
        /// Returns false when the element cannot be added to its graph.
        /// </summary>
        bool HandleDependencies();
    }

    public interface IGraphParent
    {
        IGraph childGraph { get; }

        bool isSerializationRoot { get; }

        UnityEngine.Object serializedObject { get; }
    }

    /// <summary>
    /// A graph element that holds a child graph.
    /// </summary>
    public interface IGraphParentElement : IGraphElement, IGraphParent
    {
        IGraph parentGraph { get; }
    }

    /// <summary>
    /// A graph nested in a parent element of another graph.
    /// </summary>
    public interface IEmbedGraph : IGraph
    {
        IGraphParentElement parentElement { get; }
    }

    /// <summary>
    /// The start of every graph path: the object that owns the top graph.
    /// </summary>
    public interface IGraphRoot : IGraphParent
    {
        IGraphRootSerializer rootSerializer { get; }

        UnityEngine.Object instanceObject { get; }

        UnityEngine.ScriptableObject definitionObject { get; }

        IGraphData graphData { get; }
    }

    public interface IGraphRootSerializer
    {
        bool CanDeserializeGraphRoot(string data);

        IGraphRoot DeserializeGraphRoot(string data);

        string SerializeGraphRoot(IGraphRoot root);
    }
}

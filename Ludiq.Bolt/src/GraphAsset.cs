/*
 * Holds a single graph as a Unity asset and acts as the root that owns and serializes it. The
 * asset keeps a definition reference to its graph and re-raises the graph's PropertyChanged events
 * as its own. Whenever the graph is replaced or deserialized, the old subscription and reference
 * are dropped and rebuilt for the new graph. It also tells Serialization when it is deserializing,
 * deserialized, enabled or disabled, so objects that depend on it can wait for it. String root
 * serialization does nothing: the asset serializes to null and deserializes to itself.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Ludiq.Bolt
{
    [Obsolete("Use the new class system to create class assets.")]
    [DisableAnnotation]
    public abstract class GraphAsset<TGraph> : LudiqAsset, IGraphAsset, ISerializationDependency
        where TGraph : class, IGraph
    {
        protected GraphAsset()
        {
            // Every asset starts with the graph that its concrete type makes.
            _graph = DefaultGraph();

            // The reference is built only once _graph exists, in the same order the setter and
            // OnAfterDeserialize use.
            definition = GraphReference.New(this, true);
            graph.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// The graph a new asset starts with; each concrete asset type supplies it.
        /// </summary>
        protected abstract TGraph DefaultGraph();

        [DoNotSerialize]
        public TGraph graph
        {
            get
            {
                return _graph;
            }
            set
            {
                // Null is rejected, so graph stays non-null for the unsubscribe below and for
                // every reader.
                if (value == null)
                {
                    throw new InvalidOperationException("Graph assets must have a graph.");
                }

                // Assigning the graph already held does nothing and raises no change notification.
                if (value == graph)
                {
                    return;
                }

                // The outgoing graph is unsubscribed before the swap so its later changes no
                // longer reach this asset's listeners.
                graph.PropertyChanged -= OnPropertyChanged;
                definition = null;

                _graph = value;
                definition = GraphReference.New(this, true);
                graph.PropertyChanged += OnPropertyChanged;

                // Listeners are told that the graph property itself changed, with the asset as
                // sender.
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(graph)));
            }
        }

        [DoNotSerialize]
        IGraph IGraphAsset.graph
        {
            get
            {
                return graph;
            }
            set
            {
                // The cast throws InvalidCastException for a graph that is not a TGraph; null
                // passes the cast and is then rejected by the setter.
                graph = (TGraph)value;
            }
        }

        [DoNotSerialize]
        IGraph IGraphParent.childGraph => graph;

        [DoNotSerialize]
        public GraphReference definition { get; private set; }

        [DoNotSerialize]
        bool IGraphParent.isSerializationRoot => true;

        [DoNotSerialize]
        UnityObject IGraphParent.serializedObject => this;

        [DoNotSerialize]
        IGraphRootSerializer IGraphRoot.rootSerializer => this;

        bool IGraphRootSerializer.CanDeserializeGraphRoot(string data)
        {
            // Only null data is accepted, matching SerializeGraphRoot, which returns null.
            return data == null;
        }

        IGraphRoot IGraphRootSerializer.DeserializeGraphRoot(string data)
        {
            return this;
        }

        string IGraphRootSerializer.SerializeGraphRoot(IGraphRoot root)
        {
            return null;
        }

        [DoNotSerialize]
        ScriptableObject IGraphRoot.definitionObject => this;

        [DoNotSerialize]
        IGraphData IGraphRoot.graphData => null;

        [DoNotSerialize]
        UnityObject IGraphRoot.instanceObject => null;

        [SerializeAs(nameof(graph))]
        private TGraph _graph;

        protected override void OnBeforeDeserialize()
        {
            // The current graph is detached and disposed before Unity overwrites _graph with the
            // deserialized one.
            graph.PropertyChanged -= OnPropertyChanged;
            graph.Dispose();
            definition = null;
            Serialization.NotifyDependencyDeserializing(this);

            base.OnBeforeDeserialize();
        }

        protected override void OnAfterDeserialize()
        {
            // Mirrors the constructor for the newly deserialized graph: rebuild the reference,
            // notify waiting dependers, then resubscribe.
            definition = GraphReference.New(this, true);
            Serialization.NotifyDependencyDeserialized(this);
            graph.PropertyChanged += OnPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(sender, args);
        }

        protected virtual void OnEnable()
        {
            // While enabled, the asset is reported as available to anything awaiting it as a
            // dependency.
            Serialization.NotifyDependencyAvailable(this);
        }

        protected virtual void OnDisable()
        {
            Serialization.NotifyDependencyUnavailable(this);
        }
    }
}

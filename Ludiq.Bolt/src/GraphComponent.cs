/*
 * Attaches a graph to a game object, taken either from a macro asset or embedded, and manages its
 * runtime instance. Awake marks the component alive and instantiates: it creates graph data once
 * and registers a GraphReference with GraphInstances. OnDestroy unregisters that reference and
 * clears the alive flag. Deserialization tears the instance down first, then postpones rebuilding
 * it until Serialization reports the nest's dependencies ready through
 * OnAfterDependenciesDeserialized. _alive gates these steps so nothing is instantiated before
 * Awake or after OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Ludiq.Bolt
{
    [Obsolete("Use the new class component to attach graphs to game objects.")]
    public abstract class GraphComponent<TGraph, TGraphAsset> : LudiqComponent, IGraphComponent, ISerializationDepender
            where TGraph : class, IGraph
            where TGraphAsset : GraphAsset<TGraph>
    {
        /// <summary>
        /// True from Awake until OnDestroy; the lifecycle and deserialization steps all check it.
        /// </summary>
        [DoNotSerialize]
        protected bool _alive;

        /// <summary>
        /// Tracks whether the component is between OnEnable and OnDisable while alive.
        /// </summary>
        [DoNotSerialize]
        protected bool _enabled;

        [Serialize]
        public GraphNest<TGraph, TGraphAsset> nest { get; private set; } = new GraphNest<TGraph, TGraphAsset>();

        /// <summary>
        /// New components start with a macro source whose nester is this component.
        /// </summary>
        protected GraphComponent()
        {
            nest.nester = this;
            nest.source = GraphSource.Macro;
        }

        [DoNotSerialize]
        IGraphNest IGraphNester.nest => nest;

        [DoNotSerialize]
        UnityObject IGraphRoot.instanceObject => this;

        [DoNotSerialize]
        ScriptableObject IGraphRoot.definitionObject => nest.asset;

        [DoNotSerialize]
        public GraphReference instance { get; private set; }

        [DoNotSerialize]
        public bool isInstantiated => instance != null;

        [DoNotSerialize]
        public TGraph graph => nest.graph;

        [DoNotSerialize]
        public IGraphData graphData { get; private set; }

        [DoNotSerialize]
        IGraphRootSerializer IGraphRoot.rootSerializer => this;

        bool IGraphRootSerializer.CanDeserializeGraphRoot(string data)
        {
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
        bool IGraphParent.isSerializationRoot => true;

        [DoNotSerialize]
        UnityObject IGraphParent.serializedObject
        {
            get
            {
                // The object Unity serializes depends on the source: the component itself for an
                // embedded graph, the macro asset for a macro; any other source value throws.
                switch (nest.source)
                {
                    case GraphSource.Embed:
                        return this;
                    case GraphSource.Macro:
                        return nest.asset;
                    default:
                        throw new UnexpectedEnumValueException<GraphSource>(nest.source);
                }
            }
        }

        [DoNotSerialize]
        IGraph IGraphParent.childGraph => graph;

        [DoNotSerialize]
        IEnumerable<ISerializationDependency> ISerializationDepender.deserializationDependencies => nest.deserializationDependencies;

        void IGraphNester.InstantiateNest()
        {
            Instantiate();
        }

        void IGraphNester.UninstantiateNest()
        {
            Uninstantiate();
        }

        private void Instantiate()
        {
            // Skipped before Awake, after OnDestroy, or when the nest currently has no graph.
            if (!_alive || graph == null)
            {
                return;
            }

            // Existing graph data is kept, so reinstantiating after deserialization reuses it
            // instead of creating fresh data.
            if (graphData == null)
            {
                graphData = graph.CreateData();
            }

            instance = GraphReference.New(this, true);

            GraphInstances.Instantiate(instance);
        }

        private void Uninstantiate()
        {
            // With no current instance this does nothing, so repeated calls from deserialization
            // and OnDestroy do not unregister twice.
            if (instance == null)
            {
                return;
            }

            GraphInstances.Uninstantiate(instance);
            instance = null;
        }

        protected override void OnBeforeDeserialize()
        {
            if (_alive)
            {
                // The instance is torn down before fields are overwritten, and the embedded graph
                // is disposed because deserialization replaces it.
                Uninstantiate();
            }

            nest.embed?.Dispose();

            base.OnBeforeDeserialize();
        }

        protected override void OnAfterDeserialize()
        {
            // The base completion is postponed; Serialization later calls
            // OnAfterDependenciesDeserialized once the nest's deserialization dependencies are
            // available.
            Serialization.AwaitDependencies(this);
        }

        public void OnAfterDependenciesDeserialized()
        {
            // Runs the postponed base deserialization step now that dependencies are ready, then
            // rebuilds the instance only if the component is alive.
            base.OnAfterDeserialize();

            if (_alive)
            {
                Instantiate();
            }
        }

        protected virtual void Awake()
        {
            // _alive must be set first, since Instantiate returns early while it is false.
            _alive = true;
            Instantiate();
        }

        protected virtual void OnEnable()
        {
            if (!_alive)
            {
                return;
            }

            _enabled = true;
        }

        protected virtual void OnDisable()
        {
            if (!_alive)
            {
                return;
            }

            _enabled = false;
        }

        protected virtual void OnDestroy()
        {
            if (!_alive)
            {
                return;
            }

            Uninstantiate();
            _alive = false;
        }
    }
}

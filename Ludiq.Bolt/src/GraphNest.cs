using System;
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    /// <summary>
    /// Where a nester's graph comes from: its own embedded graph or a macro asset's graph. Changing
    /// the source, the embed or the asset re-instantiates the nester.
    /// </summary>
    public sealed class GraphNest<TGraph, TMacro> : IGraphNest
        where TGraph : class, IGraph
        where TMacro : UnityEngine.Object, IGraphAsset
    {
        [SerializeAs(nameof(source))]
        private GraphSource _source;

        [SerializeAs(nameof(embed))]
        private TGraph _embed;

        [SerializeAs(nameof(asset))]
        private TMacro _asset;

        [DoNotSerialize]
        public IGraphNester nester { get; set; }

        [DoNotSerialize]
        public GraphSource source
        {
            get => _source;
            set
            {
                if (value != _source) Renest(() => _source = value);
            }
        }

        [DoNotSerialize]
        public TGraph embed
        {
            get => _embed;
            set
            {
                if (value != _embed) Renest(() => _embed = value);
            }
        }

        [DoNotSerialize]
        public TMacro asset
        {
            get => _asset;
            set
            {
                if (value != _asset) Renest(() => _asset = value);
            }
        }

        /// <summary>
        /// The nester lets go of its graph before the change and takes up the new one after it.
        /// </summary>
        private void Renest(Action change)
        {
            nester?.UninstantiateNest();
            change();
            nester?.InstantiateNest();
        }

        [DoNotSerialize]
        public TGraph graph
        {
            get
            {
                switch (source)
                {
                    case GraphSource.Embed:
                        return embed;
                    case GraphSource.Macro:
                        return asset == null ? null : asset.graph as TGraph;
                    default:
                        throw new UnexpectedEnumValueException<GraphSource>(source);
                }
            }
        }

        [DoNotSerialize]
        public IEnumerable<ISerializationDependency> deserializationDependencies
        {
            get
            {
                if (source == GraphSource.Macro && asset is ISerializationDependency dependency)
                {
                    yield return dependency;
                }
            }
        }
    }
}

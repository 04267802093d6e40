/*
 * Holds a shell's state while it runs: graph roots and graph references per class graph, graph
 * data per graph guid, filled when first needed by BoltClassShellGraphRoot, variable values by
 * guid, and a set of event handlers per guid, where the HashSet holds each handler once.
 */
using System;
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    public sealed class BoltClassShellLiveData
    {
        public bool isActive { get; internal set; }

        public bool isInstantiated { get; internal set; }

        public Dictionary<IBoltClassGraph, BoltClassShellGraphRoot> graphRoots { get; } = new Dictionary<IBoltClassGraph, BoltClassShellGraphRoot>();

        public Dictionary<IBoltClassGraph, GraphReference> graphInstances { get; } = new Dictionary<IBoltClassGraph, GraphReference>();

        public Dictionary<Guid, IGraphData> graphData { get; } = new Dictionary<Guid, IGraphData>();

        public Dictionary<Guid, object> variableData { get; } = new Dictionary<Guid, object>();

        public Dictionary<Guid, HashSet<BoltClassEventHandler>> eventData { get; } = new Dictionary<Guid, HashSet<BoltClassEventHandler>>();
    }
}

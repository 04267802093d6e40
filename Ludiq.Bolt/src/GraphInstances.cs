/*
 * Records, per graph, the set of references instantiated from it and forwards only real changes to
 * the graph. Instantiate calls graph.Instantiate only when the reference is new to the set, and
 * Uninstantiate calls graph.Uninstantiate only when the reference was present, so repeated calls
 * do nothing.
 */
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    /// <summary>
    /// Keeps the live instances of each graph.
    /// </summary>
    public static class GraphInstances
    {
        private static readonly Dictionary<IGraph, HashSet<GraphReference>> byGraph = new Dictionary<IGraph, HashSet<GraphReference>>();

        public static void Instantiate(GraphReference instance)
        {
            Ensure.That(nameof(instance)).IsNotNull(instance);

            var graph = instance.graph;

            if (!byGraph.TryGetValue(graph, out var instances))
            {
                instances = new HashSet<GraphReference>();
                byGraph.Add(graph, instances);
            }

            if (instances.Add(instance))
            {
                graph.Instantiate(instance);
            }
        }

        public static void Uninstantiate(GraphReference instance)
        {
            Ensure.That(nameof(instance)).IsNotNull(instance);

            var graph = instance.graph;

            if (byGraph.TryGetValue(graph, out var instances) && instances.Remove(instance))
            {
                if (instances.Count == 0)
                {
                    // Dropping the empty set makes Of fall back to the shared empty array.
                    byGraph.Remove(graph);
                }

                graph.Uninstantiate(instance);
            }
        }

        public static IEnumerable<GraphReference> Of(IGraph graph)
        {
            // The live set is returned, not a copy, so it changes with later calls.
            return byGraph.TryGetValue(graph, out var instances) ? instances : (IEnumerable<GraphReference>)Empty<GraphReference>.array;
        }
    }
}

/*
 * Finds the Bolt class that owns a graph by climbing from an embedded graph to the graph
 * containing its parent element, until reaching a class graph that has a parent class. Each query
 * has three forms: a Try form, a throwing Get form, and an OrDefault form that returns null.
 * TryGetClassReference also records the parent elements passed on the way up. It then replays them
 * downward from the class's reference for its class graph, yielding a reference to the original
 * graph.
 */
using System;

namespace Ludiq.Bolt
{
    public static class XBoltClassGraph
    {
        public static bool TryGetClassGraph(this IGraph graph, out IBoltClassGraph classGraph)
        {
            classGraph = null;

            // Stops with false at a null graph, or at a graph that is neither a class graph with a
            // parent class nor an embed graph with a parent element.
            while (graph != null)
            {
                if (graph is IBoltClassGraph boltClassGraph && boltClassGraph.parent != null)
                {
                    classGraph = boltClassGraph;
                    return true;
                }
                else if (graph is IEmbedGraph embedGraph && embedGraph.parentElement != null)
                {
                    graph = embedGraph.parentElement.parentGraph;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        public static IBoltClassGraph GetClassGraph(this IGraph graph)
        {
            if (!graph.TryGetClassGraph(out var classGraph))
            {
                throw new InvalidOperationException($"Could not infer class reference for graph: {graph}");
            }

            return classGraph;
        }

        public static IBoltClassGraph GetClassGraphOrDefault(this IGraph graph)
        {
            if (!graph.TryGetClassGraph(out var classGraph))
            {
                return null;
            }

            return classGraph;
        }

        public static bool TryGetClass(this IGraph graph, out BoltClass @class)
        {
            if (!graph.TryGetClassGraph(out var classGraph))
            {
                @class = null;
                return false;
            }

            @class = classGraph.parent;

            return @class != null;
        }

        public static BoltClass GetClass(this IGraph graph)
        {
            if (!graph.TryGetClass(out var @class))
            {
                throw new InvalidOperationException($"Could not infer class for graph: {graph}");
            }

            return @class;
        }

        public static BoltClass GetClassOrDefault(this IGraph graph)
        {
            if (!graph.TryGetClass(out var @class))
            {
                return null;
            }

            return @class;
        }

        public static bool TryGetClassReference(this IGraph graph, out GraphReference reference)
        {
            // Parent elements are pushed while climbing, so the outermost one ends up on top of
            // the stack.
            var parentStack = StackPool<IGraphParentElement>.New();

            try
            {
                BoltClass @class = null;
                IBoltClassGraph classGraph = null;

                while (graph != null)
                {
                    if (graph is IBoltClassGraph boltClassGraph && boltClassGraph.parent != null)
                    {
                        classGraph = boltClassGraph;
                        @class = classGraph.parent;
                        break;
                    }
                    else if (graph is IEmbedGraph embedGraph && embedGraph.parentElement != null)
                    {
                        var parent = embedGraph.parentElement;
                        parentStack.Push(parent);
                        graph = parent.parentGraph;
                    }
                    else
                    {
                        reference = null;
                        return false;
                    }
                }

                // Reaching a null graph during the climb leaves @class null and reports failure.
                if (@class != null)
                {
                    // Starts from the class's reference for its class graph and pops the stack,
                    // descending into the outermost parent element first. Example: a graph G2
                    // embedded under element E2 in G1, itself under E1 in the class graph, pushes
                    // E2 then E1. Popping yields the class reference, then its child for E1, then
                    // the child for E2, which refers to G2.
                    reference = @class.graphDefinitions[classGraph];

                    while (parentStack.Count > 0)
                    {
                        reference = reference.ChildReference(parentStack.Pop());
                    }

                    return true;
                }
                else
                {
                    reference = null;
                    return false;
                }
            }
            finally
            {
                // The pooled stack is returned on every exit path, including the early false
                // return.
                parentStack.Free();
            }
        }

        public static GraphReference GetClassReference(this IGraph graph)
        {
            if (!graph.TryGetClassReference(out var classReference))
            {
                throw new InvalidOperationException($"Could not infer class reference for graph: {graph}");
            }

            return classReference;
        }

        public static GraphReference GetClassReferenceOrDefault(this IGraph graph)
        {
            if (!graph.TryGetClassReference(out var classReference))
            {
                return null;
            }

            return classReference;
        }
    }
}

/*
 * Orders graph elements by ascending dependencyOrder through one shared instance, since the
 * private constructor leaves no other way to get one.
 */
using System;
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    public class GraphElementDependencyComparer : Comparer<IGraphElement>
    {
        GraphElementDependencyComparer() { }

        public static GraphElementDependencyComparer instance { get; } = new GraphElementDependencyComparer();

        public override int Compare(IGraphElement x, IGraphElement y)
        {
            return x.dependencyOrder.CompareTo(y.dependencyOrder);
        }
    }
}

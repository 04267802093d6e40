/*
 * Builds a delimited text tag that locates an element in a graph. The tag holds the instance and
 * definition IDs, the serialized root, each parent element guid, then the element's own guid, all
 * comma-separated.
 */
using System.Text;
using UnityEngine;

namespace Ludiq.Bolt
{
    public static class GraphPingUtility
    {
        public const string StartDelimiter = "<!GraphPing[";

        public const string EndDelimiter = "]!>";

        public static string GetTag(GraphReference graphReference, IGraphElement element)
        {
            // A null reference or element gives a null tag instead of an exception.
            if (graphReference == null || element == null)
            {
                return null;
            }

            // Refuses to tag an element missing from the referenced graph's elements.
            if (!graphReference.graph.elements.Contains(element))
            {
                throw new System.InvalidOperationException("Graph reference does not contain specified element.");
            }

            var tag = new StringBuilder();

            tag.Append(StartDelimiter);
            // A missing instance or definition is written as 0, so the fields ahead of the root
            // always number two. For example, instance ID 12 with no definition and no parents
            // gives "<!GraphPing[12,0,root,guid]!>".
            tag.Append(graphReference.instance?.GetInstanceIDSafe() ?? 0);
            tag.Append(',');
            tag.Append(graphReference.definition?.GetInstanceIDSafe() ?? 0);
            tag.Append(',');
            tag.Append(graphReference.rootSerializer.SerializeGraphRoot(graphReference.root));
            
            foreach (var parentElementGuid in graphReference.parentElementGuids)
            {
                tag.Append(',');
                tag.Append(parentElementGuid);
            }

            tag.Append(',');
            tag.Append(element.guid);
            tag.Append(EndDelimiter);

            return tag.ToString();
        }
    }
}

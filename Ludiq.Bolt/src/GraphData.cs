/*
 * Holds the runtime data for one graph definition, keyed by element GUID in three caches: element
 * data, debug data and nested graph data. Each getter asks the element, or its child graph, to
 * create data only when the GUID is absent. Repeated calls for the same element therefore return
 * the same object.
 */
using System;
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    public class GraphData<TGraph> : IGraphData
        where TGraph : class, IGraph
    {
        /// <summary>
        /// Separate dictionaries let one element hold both data and debug data under the same GUID.
        /// </summary>
        protected Dictionary<Guid, IGraphElementData> elementsData { get; } = new Dictionary<Guid, IGraphElementData>();

        protected Dictionary<Guid, IGraphElementDebugData> elementsDebugData { get; } = new Dictionary<Guid, IGraphElementDebugData>();

        protected Dictionary<Guid, IGraphData> childrenGraphsData { get; } = new Dictionary<Guid, IGraphData>();

        public GraphData(TGraph definition)
        {
            this.definition = definition;
        }

        public TGraph definition { get; }

        public IGraphElementData GetElementData(IGraphElementWithData element)
        {
            if (!elementsData.TryGetValue(element.guid, out var elementData))
            {
                elementData = element.CreateData();
                elementsData.Add(element.guid, elementData);
            }
            return elementData;
        }

        public IGraphElementDebugData GetElementDebugData(IGraphElementWithDebugData element)
        {
            if (!elementsDebugData.TryGetValue(element.guid, out var elementDebugData))
            {
                elementDebugData = element.CreateDebugData();
                elementsDebugData.Add(element.guid, elementDebugData);
            }
            return elementDebugData;
        }

        public IGraphData GetChildGraphData(IGraphParentElement element)
        {
            if (!childrenGraphsData.TryGetValue(element.guid, out var childGraphData))
            {
                // Built from the parent element's child graph, so each parent element gets its own
                // nested data.
                childGraphData = element.childGraph.CreateData();
                childrenGraphsData.Add(element.guid, childGraphData);
            }
            return childGraphData;
        }
    }
}

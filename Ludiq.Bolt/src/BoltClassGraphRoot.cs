/*
 * Roots a class graph at its definition, with no instance. The BoltClass itself is the serialized
 * object, the root serializer and the definition object. Graph data stays null, so no runtime
 * state is attached.
 */
namespace Ludiq.Bolt
{
    public sealed class BoltClassGraphRoot : IGraphRoot
    {
        public BoltClassGraphRoot(BoltClass definition, IBoltClassGraph graph)
        {
            // Both arguments are required; a null throws before any property is set.
            Ensure.That(nameof(definition)).IsNotNull(definition);
            Ensure.That(nameof(graph)).IsNotNull(graph);

            childGraph = graph;
            isSerializationRoot = true;

            serializedObject = definition;
            rootSerializer = definition;
            
            instanceObject = null;
            definitionObject = definition;

            graphData = null;
        }

        public IGraph childGraph { get; }
        
        public bool isSerializationRoot { get; }
        public UnityEngine.Object serializedObject { get; }
        public IGraphRootSerializer rootSerializer { get; }

        public UnityEngine.Object instanceObject { get; }
        public UnityEngine.ScriptableObject definitionObject { get; }
        public IGraphData graphData { get; }

        public override string ToString()
        {
            return childGraph.ToString();
        }
    }
}

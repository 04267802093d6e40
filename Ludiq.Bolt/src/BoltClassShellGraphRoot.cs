/*
 * Roots a class graph at a shell instance. The shell's type is both the serialized object and the
 * definition, while the shell itself is the root serializer and the instance object. Graph data
 * exists only while the shell is alive.
 */
namespace Ludiq.Bolt
{
    public sealed class BoltClassShellGraphRoot : IGraphRoot
    {
        public BoltClassShellGraphRoot(IBoltClassShell shell, IBoltClassGraph graph) 
        {
            Ensure.That(nameof(shell)).IsNotNull(shell);
            Ensure.That(nameof(graph)).IsNotNull(graph);

            childGraph = graph;
            isSerializationRoot = true;

            serializedObject = shell.type;
            rootSerializer = shell;

            instanceObject = shell.CastTo<UnityEngine.Object>();
            definitionObject = shell.type;

            if (shell.data.isAlive)
            {
                // Graph data is keyed by graph guid and created on first use. Every root for the
                // same graph and shell therefore shares one data object. This relies on live being
                // set whenever isAlive is true.
                if (!shell.data.live.graphData.TryGetValue(graph.guid, out var graphData))
                {
                    graphData = graph.CreateData();
                    shell.data.live.graphData.Add(graph.guid, graphData);
                }

                this.graphData = graphData;
            }
            else
            {
                this.graphData = null;
            }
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

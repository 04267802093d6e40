namespace Ludiq.Bolt
{
    /// <summary>
    /// A graph that is a member of a class.
    /// </summary>
    public interface IBoltClassGraph : IGraph, IBoltMember, IPrewarmable
    {
        new BoltClass parent { get; }

        /// <summary>
        /// Whether the live runtime gives each shell of the class its own instance of this graph.
        /// </summary>
        bool createInstanceOnClass { get; }
    }

    public interface IBoltClassBehaviourGraph : IBoltClassGraph
    {
        /// <summary>
        /// Modular graphs are activated by the API, not together with their shell.
        /// </summary>
        bool isModular { get; }

        void Activate(GraphReference reference);

        void Deactivate(GraphReference reference);

        bool IsActive(GraphReference reference);
    }

    public interface IInvokableBoltClassGraph : IBoltClassGraph
    {
        object Invoke(GraphReference reference, params object[] args);
    }
}

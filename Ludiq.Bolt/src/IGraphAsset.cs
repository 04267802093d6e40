namespace Ludiq.Bolt
{
    public interface IGraphAsset : IGraphRoot, IGraphRootSerializer
    {
        IGraph graph { get; set; }
    }

    public enum GraphSource
    {
        Embed,
        Macro
    }

    public interface IGraphNest
    {
    }

    /// <summary>
    /// An object whose graph comes from a nest and is re-instantiated when the nest changes.
    /// </summary>
    public interface IGraphNester
    {
        IGraphNest nest { get; }

        void InstantiateNest();

        void UninstantiateNest();
    }

    public interface IGraphComponent : IGraphNester, IGraphRoot, IGraphRootSerializer
    {
    }

    public interface IEventGraphComponent : IGraphComponent
    {
    }
}

/*
 * Empty marker interfaces for graph and element data objects, plus element interfaces whose
 * CreateData and CreateDebugData methods make them.
 */
namespace Ludiq.Bolt
{
    public interface IGraphData
    {
    }

    public interface IGraphElementData
    {
    }

    public interface IGraphElementDebugData
    {
    }

    public interface IGraphElementWithData : IGraphElement
    {
        IGraphElementData CreateData();
    }

    public interface IGraphElementWithDebugData : IGraphElement
    {
        IGraphElementDebugData CreateDebugData();
    }

    public interface IGraphElementModule
    {
    }
}

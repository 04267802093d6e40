/*
 * Marker interfaces without members that group generated classes as components, singleton
 * components or scene components.
 */
namespace Ludiq.Bolt
{
    public interface IGeneratedComponent : IGeneratedClass
    {
    }

    public interface IGeneratedSingletonComponent : IGeneratedComponent
    {
    }

    public interface IGeneratedSceneComponent : IGeneratedComponent
    {
    }
}

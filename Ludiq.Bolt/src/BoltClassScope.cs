/*
 * Four scopes a Bolt class can take: component, asset, scene or singleton.
 */
namespace Ludiq.Bolt
{
    public enum BoltClassScope
    {
        Component,
        Asset,
        Scene,
        Singleton
    }
}

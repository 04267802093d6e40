/*
 * Delegate shape for class events, receiving all arguments as one untyped array.
 */
namespace Ludiq.Bolt
{
    public delegate void BoltClassEventHandler(object[] args);
}

/*
 * A read-only source and destination pair; the covariant parameters let a connection pass as one
 * with base types.
 */
namespace Ludiq.Bolt
{
    public interface IConnection<out TSource, out TDestination>
    {
        TSource source { get; }

        TDestination destination { get; }
    }

    public interface IConnectionCollection<TConnection, TSource, TDestination>
        where TConnection : IConnection<TSource, TDestination>
    {
    }
}

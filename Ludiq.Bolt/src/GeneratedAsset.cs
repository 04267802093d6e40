/*
 * Generated-class base whose shell is a BoltAsset, passed unchanged to GeneratedClass.
 */
namespace Ludiq.Bolt
{
    public abstract class GeneratedAsset : GeneratedClass<BoltAsset>
    {
        protected GeneratedAsset(BoltAsset shell) : base(shell)
        {
        }
    }
}

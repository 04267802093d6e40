/*
 * Per graph reference: a hook, whether it is listening, and typed invocation.
 */
namespace Ludiq.Bolt
{
    public interface IGraphEventHandler<TArgs>
    {
        EventHook GetHook(GraphReference reference);

        bool IsListening(GraphReference reference);

        void Invoke(GraphReference reference, TArgs args);
    }
}

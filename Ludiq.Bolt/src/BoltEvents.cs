/*
 * Declares the hook ID for custom events, keyed by this class and member name.
 */
namespace Ludiq.Bolt
{
	public static class BoltEvents
	{
		public static readonly EventHookID Custom = new EventHookID(typeof(BoltEvents), nameof(Custom));
	}
}

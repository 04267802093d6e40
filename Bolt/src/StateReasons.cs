/*
 * Two enums record the reason a state was entered or exited.
 */
namespace Bolt
{
	public enum StateEnterReason
	{
		Start,
		Branch,
		Forced
	}

	public enum StateExitReason
	{
		Stop,
		Branch,
		AnyBranch,
		Forced
	}
}

/*
 * Identifies a kind of hook by a type and a member name, both required to be non-null; with no
 * Equals override, equality is by reference.
 */
using System;

namespace Ludiq.Bolt
{
	public sealed class EventHookID
	{
		public readonly Type parentType;
		public readonly string memberName;

		public EventHookID(Type parentType, string memberName)
		{
			Ensure.That(nameof(parentType)).IsNotNull(parentType);
			Ensure.That(nameof(memberName)).IsNotNull(memberName);

			this.parentType = parentType;
			this.memberName = memberName;
		}
	}
}

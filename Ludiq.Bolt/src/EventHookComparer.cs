/*
 * Matches hooks by id through object.Equals and by target through reference identity, reusing each
 * hook's precomputed hash.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ludiq.Bolt
{
	public class EventHookComparer : IEqualityComparer<EventHook>
	{
		public bool Equals(EventHook x, EventHook y)
		{
			return object.Equals(x.id, y.id) && x.target == y.target;
		}

		public int GetHashCode(EventHook obj)
		{
			return obj.hashCode;
		}
	}
}

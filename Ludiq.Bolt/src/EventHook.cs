namespace Ludiq.Bolt
{
	public struct EventHook
	{
		/// <summary>
		/// A global named signal that identifies a type of message (Ex: Damage, Enter Zone, etc).
		/// </summary>
		public readonly EventHookID id;

		/// <summary>
		/// A local sender reference to aid in addressing the right recipient amongst
		/// several. Can be null if the event should be handled everywhere.
		/// </summary>
		public readonly object target;

		/// <summary>
		/// Pre-computed hashcode to optimize dictionary lookups
		/// </summary>
		public readonly int hashCode;

		public EventHook(EventHookID id, object target = null)
		{
			this.id = id;
			this.target = target;

			unchecked
            {
				var hash = 17;
				// Unchecked lets the hash wrap instead of throwing. With id and target both null
				// the hash is 17 * 23 * 23 = 8993.
				hash = hash * 23 + (id != null ? id.GetHashCode() : 0);
				hash = hash * 23 + (target != null ? target.GetHashCode() : 0);
				hashCode = hash;
			}
		}

		public override bool Equals(object obj)
		{
			if (!(obj is EventHook other)) return false;
			return Equals(other);
		}

		public bool Equals(EventHook other)
		{
			// Both parts compare by reference: EventHookID has no Equals override, and target is
			// typed as object.
			return Equals(id, other.id) && target == other.target;
		}

		public override int GetHashCode()
		{
			return hashCode;
		}

		public static bool operator ==(EventHook a, EventHook b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(EventHook a, EventHook b)
		{
			return !(a == b);
		}

		public static implicit operator EventHook(EventHookID id)
		{
			return new EventHook(id, null);
		}
	}
}

using System;

namespace Ludiq.Bolt
{
	/// <summary>
	/// The identifier of a Bolt API member.
	/// </summary>
	public struct BoltApiMemberIdentifier
	{
		/// <summary>
		/// The invalid identifier is the default struct: useLuid false, empty GUID and null name,
		/// so isValid is false.
		/// </summary>
		static BoltApiMemberIdentifier()
		{
			invalid = new BoltApiMemberIdentifier();
		}

		/// <summary>
		/// The invalid member identifier.
		/// </summary>
		public static BoltApiMemberIdentifier invalid { get; }

		private readonly int _luid;
		private readonly Guid _guid;
		private readonly string _name;
		/// <summary>
		/// Needed because LUID 0 is a valid value and could not otherwise be told apart from an
		/// unset identifier.
		/// </summary>
		private readonly bool useLuid;

		/// <summary>
		/// One of three ways to identify an exposed member within a trait.
		/// Local Unique ID.
		/// </summary>
		public int luid => _luid;

		/// <summary>
		/// One of three ways to identify an exposed member within a trait.
		/// Globally Unique ID.
		/// </summary>
		public Guid guid => _guid;

		/// <summary>
		/// One of three ways to identify an exposed member within a trait.
		/// A name defined using <see cref="MemberAttribute.name"/>, possibly combined with <see cref="ExtractAttribute.surface"/>.
		/// </summary>
		public string name => _name;

		/// <summary>
		/// Whether the identifier was created from a LUID.
		/// </summary>
		internal bool hasLuid => useLuid;

		/// <summary>
		/// Create a member identifier from its LUID.
		/// </summary>
		/// <param name="luid">The member's LUID.</param>
		public BoltApiMemberIdentifier(int luid)
		{
			// Negative LUIDs are rejected, but zero is allowed.
			Ensure.That(nameof(luid)).IsGte(luid, 0);

			_luid = luid;
			_guid = default;
			_name = default;
			useLuid = true;
		}

		/// <summary>
		/// Create a member identifier from its name or guid, depending on whether it is a valid Guid format.
		/// </summary>
		/// <param name="name">The name or guid of the member.</param>
		public BoltApiMemberIdentifier(string name)
		{
			Ensure.That(nameof(name)).IsNotNull(name);

			// Any string in a GUID format becomes a GUID identifier, so a member name that looks
			// like a GUID can never be looked up by name.
			if (System.Guid.TryParse(name, out var guid))
			{
				_guid = guid;
				_name = null;
			}
			else
			{
				_name = name;
				_guid = default;
			}

			_luid = 0;
			useLuid = false;
		}

		/// <summary>
		/// Create a member identifier from its GUID.
		/// </summary>
		/// <param name="guid">The guid of the member.</param>
		public BoltApiMemberIdentifier(Guid guid)
		{
			// The empty GUID is rejected because hasGuid treats it as absent.
			Ensure.That(nameof(guid)).IsNotDefault(guid);

			_luid = 0;
			_guid = guid;
			_name = null;
			useLuid = false;
		}

		/// <summary>
		/// Create a member identifier from its LUID.
		/// </summary>
		/// <param name="luid">The member's LUID.</param>
		public static implicit operator BoltApiMemberIdentifier(int luid)
		{
			return new BoltApiMemberIdentifier(luid);
		}

		/// <summary>
		/// Create a member identifier from its GUID.
		/// </summary>
		/// <param name="guid">The member's GUID.</param>
		public static implicit operator BoltApiMemberIdentifier(Guid guid)
		{
			return new BoltApiMemberIdentifier(guid);
		}

		/// <summary>
		/// Create a member identifier from its name or guid, depending on whether it is a valid Guid format.
		/// </summary>
		/// <param name="name">The member's GUID.</param>
		public static implicit operator BoltApiMemberIdentifier(string name)
		{
			return new BoltApiMemberIdentifier(name);
		}

		public override string ToString()
		{
			// The LUID check comes first so that an identifier for LUID 0 prints "0" rather than
			// "(Invalid)".
			if (hasLuid)
			{
				return luid.ToString();
			}

			if (hasGuid)
			{
				return guid.ToString();
			}

			if (hasName)
			{
				return name;
			}

			return "(Invalid)";
		}

		internal bool hasGuid => guid != default;

		internal bool hasName => name != null;

		internal bool isValid => hasLuid || hasGuid || hasName;

		public override bool Equals(object obj)
		{
			if (!(obj is BoltApiMemberIdentifier other))
			{
				return false;
			}

			return Equals(other);
		}

		public bool Equals(BoltApiMemberIdentifier other)
		{
			// useLuid is compared so that LUID 0 does not equal the invalid identifier, whose luid
			// is also 0.
			return luid == other.luid && guid == other.guid && name == other.name && useLuid == other.useLuid;
		}

		public override int GetHashCode()
		{
			return HashUtility.GetHashCode(luid, guid, name, useLuid);
		}

		public static bool operator ==(BoltApiMemberIdentifier a, BoltApiMemberIdentifier b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(BoltApiMemberIdentifier a, BoltApiMemberIdentifier b)
		{
			return !(a == b);
		}
	}
}

/*
 * A Bolt enum value, stored as the enum type plus the chosen element's GUID. The element and its
 * index are looked up from the type's element collection on demand, so an int or generated-enum
 * conversion reflects the element's current position. Equality and hashing use the type and the
 * GUID. Ordering compares element indices and treats anything it cannot resolve as equal.
 */
using System;
using UnityEngine;

namespace Ludiq.Bolt
{
    [Extract(true)]
	public partial struct BoltEnumValue : IComparable<BoltEnumValue>, IComparable
	{
        [SerializeAs("type")]
        private BoltEnum _type;

		[SerializeAs("guid")]
        private Guid _guid;

        [Extract(false)]
		public BoltEnumValue(BoltEnumElement element)
		{
			Ensure.That(nameof(element)).IsNotNull(element);

			// An element with no parent yields a value with no type, which TryGetElement and
			// isValid then treat as unresolved.
			_type = element.parentEnum;
			_guid = element.guid;
		}

        [Extract(false)]
		private BoltEnumValue(BoltEnum type)
		{
			Ensure.That(nameof(type)).IsNotNull(type);

			_type = type;
			_guid = default(Guid);
		}

		[Extract(false)]
		public static implicit operator BoltEnumValue(BoltEnumElement element)
		{
			return new BoltEnumValue(element);
		}

		[Extract(false)]
		public static BoltEnumValue Invalid(BoltEnum type)
		{
			return new BoltEnumValue(type);
		}

		/// <summary>
		/// Gives -1 when the type is missing or has no element with this GUID, and otherwise the
		/// element's index; for example, the second element gives 1.
		/// </summary>
		[Extract(false)]
        public static explicit operator int(BoltEnumValue value)
        {
            BoltEnumElement element;

            if (!value.TryGetElement(out element))
            {
                return -1;
            }

            return element.index;
        }
    }

	public partial struct BoltEnumValue : IBoltTypeShell, IBoltEnumShellApi
	{
        [DoNotSerialize]
        [Extract(false)]
		public BoltEnum type => _type;

        [DoNotSerialize]
        [Extract(false)]
		public Guid guid => _guid;

        [DoNotSerialize]
		BoltType IBoltTypeShell.type => type;

        /// <summary>
        /// Unlike TryGetElement, this does not check for a missing type, so it needs type to be
        /// set.
        /// </summary>
        [DoNotSerialize]
        [Extract(false)]
        public BoltEnumElement element => type.elements[guid];

        [DoNotSerialize]
        [Extract(false)]
		public bool isValid => type != null && type.elements.Contains(guid);

        [Extract(false)]
		public bool TryGetElement(out BoltEnumElement element)
		{
			if (type == null)
			{
				element = null;
				return false;
			}

			return type.elements.TryGetValue(guid, out element);
		}

        [Extract(false)]
		public object AsGenerated()
		{
			Type generatedEnumType;

			// Returns null instead of throwing when the value is invalid or the generated type
			// name does not resolve. The element index becomes the generated enum's underlying
			// value, so index 2 maps to the member whose value is 2.
			if (!isValid || !RuntimeCodebase.TryDeserializeType(type.generatedTypeName, out generatedEnumType))
			{
				return null;
			}

			return Enum.ToObject(generatedEnumType, element.index);
		}

        [Extract(false)]
		public object ToGenerated()
		{
			// Only a missing type gets its own message here; the element lookup and type
			// resolution below run without the validity check that AsGenerated makes.
			if (type == null)
			{
				throw new InvalidOperationException("Missing enum type.");
			}

			return Enum.ToObject(RuntimeCodebase.DeserializeType(type.generatedTypeName), element.index);
		}

		[Extract(false)]
        public override bool Equals(object obj)
        {
            return obj is BoltEnumValue other && Equals(other);
        }

        [Extract(false)]
        public bool Equals(BoltEnumValue other)
		{
			return
				type == other.type &&
				guid == other.guid;
		}

		[Extract(false)]
        public override int GetHashCode()
        {
            return HashUtility.GetHashCode(type, guid);
        }

        [Extract(true)]
        public override string ToString()
        {
            BoltEnumElement element;

            if (type != null && type.elements.TryGetValue(guid, out element))
            {
                return element.name.FallbackWhitespace(base.ToString());
            }

            return base.ToString();
        }

		[Extract(false)]
        public int CompareTo(BoltEnumValue other)
        {
            // Values without a type compare as equal (0), as do values from different enums and
            // values whose elements cannot be found, so sorting mixed values leaves them in no
            // defined order.
            if (type == null || other.type == null)
            {
                return 0;
            }

            if (type != other.type)
            {
                return 0;
            }

            BoltEnumElement elementA, elementB;
            if (TryGetElement(out elementA) && other.TryGetElement(out elementB))
            {
                return elementA.index.CompareTo(elementB.index);
            }

            return 0;
        }

        [Extract(false)]
        public int CompareTo(object obj)
        {
            // Anything that is not a BoltEnumValue, null included, compares as 0.
            return obj is BoltEnumValue other ? CompareTo(other) : 0;
        }

        [Extract(true)]
        public static bool operator==(BoltEnumValue a, BoltEnumValue b)
        {
            return a.Equals(b);
        }

        [Extract(true)]
        public static bool operator!=(BoltEnumValue a, BoltEnumValue b)
        {
            return !(a == b);
        }
	}
}

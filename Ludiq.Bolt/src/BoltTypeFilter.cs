/*
 * Attribute value describing which Bolt types are acceptable: a base type to match and an optional
 * class scope. Validate applies both, checking the scope only for BoltClass types. The class has
 * value equality and cloning, so filters can be compared and copied.
 */
using System;
using System.Text;

namespace Ludiq.Bolt
{
    public sealed class BoltTypeFilter : Attribute, ICloneable
    {
        /// <summary>
        /// A null baseType is rejected, and the type is checked against BoltType through Ensure
        /// before being stored.
        /// </summary>
        public BoltTypeFilter(Type baseType)
        {
            Ensure.That(nameof(baseType)).IsNotNull(baseType);
            Ensure.That(nameof(baseType)).IsOfType<BoltType>(baseType);

            this.baseType = baseType;
        }

        /// <summary>
        /// The parameterless form uses BoltType itself as the base type.
        /// </summary>
        public BoltTypeFilter() : this(typeof(BoltType)) { }

        public Type baseType { get; set; }

        public BoltClassScope? ClassScope { get; set; }

        #region Duplication

        object ICloneable.Clone()
        {
            return Clone();
        }

        public BoltTypeFilter Clone()
        {
            return new BoltTypeFilter(baseType)
            {
                ClassScope = ClassScope,
            };
        }

        #endregion

        #region Comparison

        public override bool Equals(object obj)
        {
            if (!(obj is BoltTypeFilter filter))
            {
                return false;
            }

            return baseType == filter.baseType &&
                ClassScope == filter.ClassScope;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 17;
                // Each step folds in one field. A null field makes the whole sum null, ?? turns it
                // into 0, and XOR with 0 leaves the hash unchanged. Example: starting at 17 with a
                // baseType hash of 5 gives 17 ^ (17*23+5) = 17 ^ 396 = 413.
                hashCode ^= (hashCode * 23 + baseType?.GetHashCode()) ?? 0;
                hashCode ^= (hashCode * 23 + ClassScope?.GetHashCode()) ?? 0;
                return hashCode;
            }
        }

        public static bool operator ==(BoltTypeFilter a, BoltTypeFilter b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // The object casts keep these null checks from calling back into this operator.
            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(BoltTypeFilter a, BoltTypeFilter b)
        {
            return !(a == b);
        }

        #endregion

        #region Filtering

        /// <summary>
        /// Builds a fresh filter on each access, so changing the returned instance never affects
        /// other callers.
        /// </summary>
        public static BoltTypeFilter Any => new BoltTypeFilter();

        public bool Validate(BoltType type)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            if (!TypeUtility.IsInstanceOfTypeNullable(baseType, type))
            {
                return false;
            }

            if (type is BoltClass boltClass)
            {
                // A null ClassScope accepts any scope. Types that are not classes skip the scope
                // test entirely.
                if (ClassScope != null && boltClass.scope != ClassScope)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        public override string ToString()
        {
            var status = new StringBuilder();

            status.AppendLine($"Matching: {baseType}");
            status.AppendLine($"Class Scope: {ClassScope}");

            return status.ToString();
        }
    }
}

/*
 * Represents a type that is either an ordinary .NET Type or a BoltType and offers one set of
 * queries over both. Instances are interned per underlying type in two locked keyed collections,
 * so FromCommonType and FromBoltType return the same object for the same input, and the implicit
 * conversions go through them. Each query checks which side is set and delegates to that side's
 * own method. Mixed common-to-bolt assignability compares against the bolt type's shell type. An
 * instance with neither side set is invalid: it prints as (Invalid) and Equals returns false for
 * it.
 */
using System;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Serialization;

namespace Ludiq.Bolt
{
    [FullSerializer.fsObject(Converter = typeof(HybridTypeConverter))]
    public sealed class HybridType
    {
        [Obsolete("This parameterless constructor is only made public for serialization. Use another constructor instead.", true)]
        public HybridType() { }

        #region Instance fields

        /// <summary>
        /// The private constructors set exactly one of _commonType and _boltType; the parameterless
        /// one leaves both empty until serialization fills them.
        /// </summary>
        [SerializeAs(nameof(commonType)), FormerlySerializedAs("_compiled"), FormerlySerializedAs("compiled")]
        private Type _commonType;

        [SerializeAs(nameof(boltType)), FormerlySerializedAs("_live"), FormerlySerializedAs("live")]
        private BoltType _boltType;

        #endregion


        #region Common/Bolt existence

        public void EnsureValid()
        {
            if (!isValid)
            {
                throw new InvalidOperationException("Hybrid type is missing.");
            }
        }

        public void EnsureCommon()
        {
            if (!isCommon)
            {
                throw new InvalidOperationException("Hybrid type is not a Common type.");
            }
        }

        public void EnsureBolt()
        {
            if (!isBolt)
            {
                throw new InvalidOperationException("Hybrid type is not a Bolt type.");
            }
        }

        #endregion


        #region Accessors

        [DoNotSerialize]
        public Type commonType
        {
            get
            {
                EnsureCommon();
                return _commonType;
            }
        }

        [DoNotSerialize]
        public BoltType boltType
        {
            get
            {
                EnsureBolt();
                return _boltType;
            }
        }

        [DoNotSerialize]
        public Type instanceType
        {
            get
            {
                EnsureValid();
                // A common type is its own instance type; a bolt type is represented at runtime by
                // its shellType, and a bolt type without one throws.
                var instanceType = _commonType ?? _boltType.shellType;

                if (instanceType == null)
                {
                    throw new InvalidImplementationException("Hybrid type does not have a backing instance type.");
                }

                return instanceType;
            }
        }

        [DoNotSerialize]
        public bool isValid => isCommon || isBolt;

        [DoNotSerialize]
        public bool isCommon => _commonType != null;

        /// <summary>
        /// Tested with UnityObjectUtility's Unity-aware null check rather than a plain == null.
        /// </summary>
        [DoNotSerialize]
        public bool isBolt => !UnityObjectUtility.IsUnityNullSafe(_boltType);

        /// <summary>
        /// Unlike commonType, returns null instead of throwing when this is not a common type.
        /// </summary>
        public Type AsCommon()
        {
            return _commonType;
        }

        public BoltType AsBolt()
        {
            // Unlike boltType, returns null instead of throwing, passing the value through the
            // Unity-aware null conversion.
            return UnityObjectUtility.AsUnityNull(_boltType);
        }

        #endregion


        #region Constructors and interns

        /// <summary>
        /// Keyed by the wrapped type, so each Type maps to at most one interned HybridType; only
        /// common instances are added, so the throwing commonType getter is safe to use as the key.
        /// </summary>
        private sealed class CommonTypeInterns : KeyedCollection<Type, HybridType>
        {
            protected override Type GetKeyForItem(HybridType item)
            {
                return item.commonType;
            }
        }

        private sealed class BoltTypeInterns : KeyedCollection<BoltType, HybridType>
        {
            protected override BoltType GetKeyForItem(HybridType item)
            {
                return item.boltType;
            }
        }

        private static readonly CommonTypeInterns commonInterns = new CommonTypeInterns();

        private static readonly BoltTypeInterns boltInterns = new BoltTypeInterns();

        private HybridType(Type commonType)
        {
            Ensure.That(nameof(commonType)).IsNotNull(commonType);

            _commonType = commonType;
        }

        private HybridType(BoltType boltType)
        {
            Ensure.That(nameof(boltType)).IsNotNull(boltType);

            _boltType = boltType;
        }

        public static HybridType FromCommonType(Type type)
        {
            if (type == null)
            {
                // Null input yields null rather than an invalid instance.
                return null;
            }

            // The lock makes lookup and add one step, so concurrent callers cannot create two
            // instances for the same type.
            lock (commonInterns)
            {
                if (!commonInterns.TryGetValue(type, out var hybridType))
                {
                    hybridType = new HybridType(type);
                    commonInterns.Add(hybridType);
                }

                return hybridType;
            }
        }

        public static HybridType FromBoltType(BoltType boltType)
        {
            if (boltType == null)
            {
                return null;
            }

            lock (boltInterns)
            {
                if (!boltInterns.TryGetValue(boltType, out var hybridType))
                {
                    hybridType = new HybridType(boltType);
                    boltInterns.Add(hybridType);
                }

                return hybridType;
            }
        }

        public static implicit operator HybridType(Type commonType)
        {
            return FromCommonType(commonType);
        }

        public static explicit operator Type(HybridType hybridType)
        {
            // Throws InvalidOperationException when the hybrid type is a bolt type; a null hybrid
            // type gives null.
            return hybridType?.commonType;
        }

        public static implicit operator HybridType(BoltType boltType)
        {
            return FromBoltType(boltType);
        }

        public static explicit operator BoltType(HybridType hybridType)
        {
            return hybridType?.boltType;
        }

        public static bool operator ==(HybridType a, HybridType b)
        {
            // Interning makes reference equality the usual case; Equals covers instances built
            // outside the interns, such as those filled in by serialization.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (a is null || b is null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(HybridType a, HybridType b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is HybridType other))
            {
                return false;
            }

            // An invalid instance is unequal to any other through Equals, even one whose fields
            // are also empty.
            if (!isValid || !other.isValid)
            {
                return false;
            }

            return _commonType == other._commonType && _boltType == other._boltType;
        }

        public override int GetHashCode()
        {
            // Combines both fields, one of which is normally null, so equal instances under Equals
            // hash alike.
            return HashUtility.GetHashCode(_commonType, _boltType);
        }

        #endregion


        #region Methods

        public override string ToString()
        {
            if (isCommon)
            {
                return _commonType.ToString();
            }
            else if (isBolt)
            {
                // A bolt type prints as its shell type and the bolt type joined by a dollar sign.
                return $"{_boltType.shellType}${_boltType}";
            }
            else
            {
                return "(Invalid)";
            }
        }

        public bool IsNullable()
        {
            EnsureValid();

            if (isBolt)
            {
                return boltType.isNullable;
            }
            else
            {
                return commonType.IsNullable();
            }
        }

        /// <summary>
        /// Can a reference of a successor type be assigned to a reference of this type?
        /// </summary>
        /// <returns>
        /// TRUE, if references of type c can be assigned to references of this type; FALSE otherwise.
        /// </returns>
        /// <param name="c">C.</param>
        public bool IsAssignableFrom(HybridType c)
        {
            EnsureValid();
            Ensure.That(nameof(c)).IsNotNull(c);

            // Common to common

            if (isCommon && c.isCommon)
            {
                // Both sides common uses plain reflection, for example object is assignable from
                // string but not the reverse.
                return _commonType.IsAssignableFrom(c._commonType);
            }

            // Bolt to bolt

            if (isBolt && c.isBolt)
            {
                return _boltType.IsAssignableFrom(c._boltType);
            }

            // Common to bolt

            if (isCommon && c.isBolt)
            {
                // A common target accepts a bolt source when it is assignable from the bolt type's
                // shell type; every other pairing, such as a bolt target with a common source,
                // falls through to false.
                return _commonType.IsAssignableFrom(c.instanceType);
            }

            return false;
        }

        public bool IsInstanceOfType(object o)
        {
            EnsureValid();

            if (isCommon)
            {
                return _commonType.IsInstanceOfType(o);
            }
            else
            {
                return _boltType.IsInstanceOfType(o);
            }
        }

        public bool IsInstanceOfTypeNullable(object o)
        {
            EnsureValid();

            // Type.IsInstanceOfType is false for null, so null is instead accepted exactly when
            // the type is nullable.
            if (o == null)
            {
                return IsNullable();
            }
            else
            {
                return IsInstanceOfType(o);
            }
        }



        /// <summary>
        /// Returns the default value is type. For reference types this is null, and for value types the structural zero value.
        /// Does not account for literal initializers.
        /// </summary>
        public object Default()
        {
            EnsureValid();

            if (isBolt)
            {
                return boltType.Default();
            }
            else
            {
                return commonType.Default();
            }
        }

        /// <summary>
        /// Returns an instance of a type with all primitive-like values (not object references)
        /// such as enum, primitives or strings set as their literal default value.
        /// </summary>
        public object PseudoDefault()
        {
            EnsureValid();

            if (isBolt)
            {
                return boltType.PseudoDefault();
            }
            else
            {
                return commonType.PseudoDefault();
            }
        }

        public bool HasLiteralInitializer()
        {
            EnsureValid();

            if (isBolt)
            {
                return boltType.HasLiteralInitializer();
            }
            else
            {
                return commonType.HasLiteralInitializer();
            }
        }

        public bool IsEnum()
        {
            EnsureValid();

            // On the bolt side, only a BoltEnum counts as an enum.
            if (isBolt)
            {
                return boltType is BoltEnum;
            }
            else
            {
                return commonType.IsEnum;
            }
        }

        #endregion
    }
}

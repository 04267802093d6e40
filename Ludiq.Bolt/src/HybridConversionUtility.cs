/*
 * Classifies how a value of one HybridType can become another, caches each classification, and
 * performs the conversion. GetConversionType builds a ConversionQuery and looks it up in a shared
 * dictionary under a lock; on a miss it calls DetermineConversionType, which runs its tests in a
 * fixed order and takes the first match. The CanConvert and Try methods filter that result through
 * IsValidConversion, and the Convert methods hand it to InternalConvert, which either passes the
 * value through or runs the Unity hierarchy or compiled conversion. The Late variants read the
 * source type from the value at run time instead of taking it from the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ludiq.Bolt
{
	public static class HybridConversionUtility
    {
		/// <summary>
		/// Result of a classification. Impossible is always rejected, and Downcast and
		/// ShellToGenerated are also rejected when a guaranteed conversion is requested.
		/// </summary>
		public enum ConversionType
		{
			Impossible,
			Identity,
			GeneratedToShell, // Generated -> Common/Shell
			ShellToGenerated, // Common/Shell -> Generated
			Upcast, // Inheritance and implicit interfaces
			Downcast, // Inheritance, and compiled downcasting
			UnityHierarchy, // Component and GameObject
			Compiled // Primitives identity, some primitive casts, enums, etc.
		}

		/// <summary>
		/// Cache key for one source and destination pair. Either side may be null, and then its
		/// instance type is null too.
		/// </summary>
		private struct ConversionQuery : IEquatable<ConversionQuery>
		{
			public readonly HybridType source;
			public readonly HybridType destination;

			/// <summary>
			/// Instance types are captured when the query is built and take part in equality and
			/// hashing, so a cached result is reused only when both hybrid types and their instance
			/// types match.
			/// </summary>
			private readonly Type sourceInstance;
			private readonly Type destinationInstance;

			public ConversionQuery(HybridType source, HybridType destination)
			{
				this.source = source;
				this.destination = destination;
				sourceInstance = source?.instanceType;
				destinationInstance = destination?.instanceType;
			}

			public bool Equals(ConversionQuery other)
			{
				return source == other.source && destination == other.destination && sourceInstance == other.sourceInstance && destinationInstance == other.destinationInstance;
			}

			public override bool Equals(object obj)
			{
				if (!(obj is ConversionQuery other))
				{
					return false;
				}

				return Equals(other);
			}

			public override int GetHashCode()
			{
				return HashUtility.GetHashCode(source, destination, sourceInstance, destinationInstance);
			}
		}

		private struct ConversionQueryComparer : IEqualityComparer<ConversionQuery>
		{
			public bool Equals(ConversionQuery x, ConversionQuery y)
			{
				return x.Equals(y);
			}

			public int GetHashCode(ConversionQuery obj)
			{
				return obj.GetHashCode();
			}
		}

		private static readonly Dictionary<ConversionQuery, ConversionType> conversionTypesCache = new Dictionary<ConversionQuery, ConversionType>(new ConversionQueryComparer());

        public static ConversionType GetConversionType(HybridType source, HybridType destination)
		{
			var query = new ConversionQuery(source, destination);

			// Lookup and insertion share one lock, so two threads that miss on the same query
			// cannot both reach Add, which would throw on the duplicate key.
			// DetermineConversionType therefore runs while the lock is held.
			lock (conversionTypesCache)
			{
				ConversionType conversionType;

				if (!conversionTypesCache.TryGetValue(query, out conversionType))
				{
					conversionType = DetermineConversionType(query);
					conversionTypesCache.Add(query, conversionType);
				}

				return conversionType;
			}
		}

		/// <summary>
		/// A null value gives a null source, which DetermineConversionType classes as Identity for
		/// a nullable destination and as Impossible otherwise.
		/// </summary>
		public static ConversionType GetLateConversionType(object value, HybridType type)
		{
			Ensure.That(nameof(type)).IsNotNull(type);

			return GetConversionType(value?.GetHybridType(), type);
		}

		private static ConversionType DetermineConversionType(ConversionQuery query)
		{
			var source = query.source;
			var destination = query.destination;

			// A null source stands for a null value, which can pass unchanged only into a
			// destination that IsNullable accepts.
			if (source == null)
			{
				if (destination.IsNullable())
				{
					return ConversionType.Identity;
				}

				return ConversionType.Impossible;
			}

			Ensure.That(nameof(destination)).IsNotNull(destination);

			// The first test that matches wins. Compiled is checked before identity, so a
			// common-to-common pair that ConversionUtility accepts is classed Compiled even when
			// both types are equal. Upcast is checked after the generated and shell tests, so
			// those pairs keep their more specific kind.
			if (HasCompiledConversion(source, destination))
			{
				return ConversionType.Compiled;
			}
			else if (RespectsIdentity(source, destination))
			{
				return ConversionType.Identity;
			}
			else if (IsGeneratedToShell(source, destination))
			{
				return ConversionType.GeneratedToShell;
			}
			else if (IsShellToGenerated(source, destination))
			{
				return ConversionType.ShellToGenerated;
			}
			else if (IsUpcast(source, destination))
			{
				return ConversionType.Upcast;
			}
			else if (IsDowncast(source, destination))
			{
				return ConversionType.Downcast;
			}
			else if (HasUnityHierarchyConversion(source, destination))
			{
				return ConversionType.UnityHierarchy;
			}
			else
			{
				return ConversionType.Impossible;
			}
		}

		private static bool IsValidConversion(ConversionType conversionType, bool guaranteed)
		{
			if (conversionType == ConversionType.Impossible)
			{
				return false;
			}

			// For example, a Downcast pair gives true when guaranteed is false and false when
			// guaranteed is true.
			if (guaranteed)
			{
				// Downcasting is not guaranteed to succeed
				// Going from shell to generated is not guaranteed either
				if ( conversionType == ConversionType.Downcast ||
                     conversionType == ConversionType.ShellToGenerated)
				{
					return false;
				}
			}

			return true;
		}

		private static object InternalConvert(object value, HybridType type, ConversionType conversionType)
		{
			Ensure.That(nameof(type)).IsNotNull(type);

			// Impossible is thrown before the try block, so this exception is not wrapped again by
			// the catch below.
			if (conversionType == ConversionType.Impossible)
			{
                throw new InvalidConversionException($"Cannot convert from '{value?.GetHybridType().ToString() ?? "null"}' to '{type}'.");
			}

			try
			{
                switch (conversionType)
				{
					// These kinds return the same reference with no cast or type check, so a
					// downcast value of the wrong runtime type comes back as it is.
					case ConversionType.Identity:
					case ConversionType.GeneratedToShell:
					case ConversionType.ShellToGenerated:
					case ConversionType.Upcast:
					case ConversionType.Downcast:
						// They can just go through as it is
						return value;

					case ConversionType.UnityHierarchy:
						return UnityHierarchyConversion(value, type);

					case ConversionType.Compiled:
						return CompiledConversion(value, type);

					default:
						throw new UnexpectedEnumValueException<ConversionType>(conversionType);
				}
			}
			catch (Exception ex)
			{
				// Any failure inside the switch, including an unknown enum value, is rethrown as
				// InvalidConversionException that names the value's runtime type, the target and
				// the conversion kind, with the original exception as the inner one.
				throw new InvalidConversionException($"Failed to convert from '{value?.GetHybridType().ToString() ?? "null"}' to '{type}' via {conversionType}.", ex);
			}
		}

		public static bool CanConvert(HybridType source, HybridType destination, bool guaranteed)
		{
			return IsValidConversion(GetConversionType(source, destination), guaranteed);
		}

		public static bool IsConvertibleTo(this HybridType source, HybridType destination, bool guaranteed)
		{
			return CanConvert(source, destination, guaranteed);
		}

		public static object Convert(object value, HybridType sourceType, HybridType destinationType)
		{
			// Only sourceType decides the conversion kind; the value is never checked against it.
			return InternalConvert(value, destinationType, GetConversionType(sourceType, destinationType));
		}

		public static object ConvertTo(this object value, HybridType sourceType, HybridType destinationType)
		{
			return Convert(value, sourceType, destinationType);
		}

		/// <summary>
		/// The return value reflects only the classification. When the classification is valid, a
		/// failure inside InternalConvert still throws. When it is not valid, result holds the
		/// original value, not null.
		/// </summary>
		public static bool TryConvert(object value, HybridType sourceType, HybridType destinationType, out object result, bool guaranteed)
		{
			var conversionType = GetConversionType(sourceType, destinationType);

			if (IsValidConversion(conversionType, guaranteed))
			{
				result = InternalConvert(value, destinationType, conversionType);
				return true;
			}
			else
			{
				result = value;
				return false;
			}
		}

		public static bool IsLateConvertibleTo(this object source, HybridType type, bool guaranteed)
		{
			return IsValidConversion(GetLateConversionType(source, type), guaranteed);
		}

		public static object LateConvertTo(this object source, HybridType type)
		{
			return InternalConvert(source, type, GetLateConversionType(source, type));
		}

		public static bool TryLateConvertTo(this object value, HybridType type, out object result, bool guaranteed)
		{
			var conversionType = GetLateConversionType(value, type);

			if (IsValidConversion(conversionType, guaranteed))
			{
				result = InternalConvert(value, type, conversionType);
				return true;
			}
			else
			{
				result = value;
				return false;
			}
		}

        // Respect identity: source/destination
        // == also works for null identity comparison
        private static bool RespectsIdentity(HybridType source, HybridType destination)
		{
			return source == destination;
		}

		// Generated: source
		// Common: destination
		// Common is also the base type of the generated type
		private static bool IsGeneratedToShell(HybridType source, HybridType destination)
		{
			return source.isBolt && // Source is generated
				   destination.isCommon && // Destination is common
				   destination.IsAssignableFrom(source.boltType.shellType); // Destination is assignable from source's shell
		}

		private static bool IsShellToGenerated(HybridType source, HybridType destination)
		{
			return source.isCommon && // Source is common
				   destination.isBolt && // Destination is generated
				   source.IsAssignableFrom(destination.boltType.shellType);
		}

		// Applies to common since identity is checked first
		private static bool IsUpcast(HybridType source, HybridType destination)
		{
			// Any assignable pair left after the generated and shell tests passes through
			// unchanged as an upcast.
			return destination.IsAssignableFrom(source);
		}

		// Destination is the subclass of source
		private static bool IsDowncast(HybridType source, HybridType destination)
		{
			// The reverse of the upcast test: the value is not checked at run time, which is why
			// guaranteed callers refuse this kind.
			return source.IsAssignableFrom(destination);
		}

		private static bool HasUnityHierarchyConversion(HybridType source, HybridType destination)
		{
			// Covers pairs that are not related by assignment: a component to its GameObject, or a
			// GameObject or component to a component or interface type. For example, Transform to
			// Rigidbody fails both the upcast and the downcast test, lands here, and is later
			// resolved with GetHybridComponent.
			if (destination == typeof(GameObject))
			{
				// To a game object
				return typeof(Component).IsAssignableFrom(source.instanceType);
			}
			else
			{
				// To a component or interface
				if (typeof(Component).IsAssignableFrom(destination.instanceType) ||
                    destination.instanceType.IsInterface)
				{
					// From a game object
					if (source == typeof(GameObject))
					{
						return true;
					}

                    // From a component
                    if (typeof(Component).IsAssignableFrom(source.instanceType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool HasCompiledConversion(HybridType source, HybridType destination)
        {
            // Applies only when both sides are common types, so generated types never reach
            // ConversionUtility from this test.
            return source.isCommon &&
                   destination.isCommon &&
                   ConversionUtility.CanConvert(source.commonType, destination.commonType, false);
        }

        private static object UnityHierarchyConversion(object value, HybridType type)
		{
			// Any value that IsUnityNull treats as null converts to null instead of failing.
			if (value.IsUnityNull())
			{
				return null;
			}

			// A GameObject target succeeds only from a component; any other value falls through to
			// the throw below.
			if (type == typeof(GameObject))
            {
                if (value is Component component)
				{
					return component.gameObject;
				}
			}

			if (typeof(Component).IsAssignableFrom(type.instanceType) ||
                type.instanceType.IsInterface)
			{
                if (value is Component component)
				{
					return component.GetHybridComponent(type);
				}
				else if (value is GameObject gameObject)
				{
					return gameObject.GetHybridComponent(type);
				}
			}

			// Reached when the value does not fit the target, for example a string aimed at a
			// component type. InternalConvert wraps this exception in its own message.
			throw new InvalidConversionException();
		}

		private static object CompiledConversion(object value, HybridType destination)
		{
			// The conversion uses the value's runtime type and the destination's common type,
			// which HasCompiledConversion has already required to exist.
			return ConversionUtility.LateConvertTo(value, destination.commonType);
		}
	}
}

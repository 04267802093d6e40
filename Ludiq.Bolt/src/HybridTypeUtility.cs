/*
 * Extension helpers that move between objects, Types and HybridType, and apply HybridType checks.
 * An object's hybrid type is the type stored on its shell for a bolt shell, otherwise its runtime
 * Type. The Ensure extensions throw ArgumentException only while Ensure is active. Common-type
 * inference succeeds only when every element is the same hybrid type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ludiq.Bolt
{
    public static class HybridTypeUtility
    {
        public static HybridType GetHybridType(this object o)
        {
            if (o == null)
            {
                return null;
            }
            else if (o is IBoltTypeShell shell)
            {
                // Bolt shell objects report the type stored on the shell rather than their runtime
                // class.
                return shell.type;
            }
            else
            {
                return o.GetType();
            }
        }

        public static HybridType Hybrid(this Type type)
        {
            // The implicit conversion interns the type; null gives null.
            return type;
        }

        public static bool IsAssignableFrom(this Type type, HybridType t)
        {
            return type.Hybrid().IsAssignableFrom(t);
        }

        public static void IsOfHybridType<T>(this EnsureThat ensure, T param, HybridType expectedType)
        {
            if (!Ensure.IsActive)
            {
                return;
            }

            if (!expectedType.IsInstanceOfTypeNullable(param))
            {
                throw new ArgumentException(
                    ExceptionMessages.Types_IsOfType_Failed.Inject(
                        expectedType.ToString(),
                        param?.GetType().ToString() ?? "null"), ensure.paramName);
            }
        }

        public static void IsOfHybridType(this EnsureThat ensure, HybridType param, HybridType expectedType)
        {
            if (!Ensure.IsActive)
            {
                return;
            }

            if (!expectedType.IsAssignableFrom(param))
            {
                throw new ArgumentException(
                    ExceptionMessages.Types_IsOfType_Failed.Inject(
                        expectedType.ToString(),
                        param.ToString()), ensure.paramName);
            }
        }

        // Eq Enumerable.OfType, but returns non-nulls

        public static IEnumerable<T> OfType<T>(this IEnumerable<T> source, HybridType type)
        {
            // Because Where is lazy, an invalid type throws only when the result is enumerated.
            return source.Where(o => type.IsInstanceOfType(o));
        }

        public static bool TryInferCommonType(IEnumerable<HybridType> types, out HybridType commonType)
        {
            Ensure.That(nameof(types)).IsNotNull(types);

            commonType = null;

            foreach (var t in types)
            {
                // Elements are compared with the HybridType != operator, so [int, int] yields int,
                // [int, string] returns false, and an empty sequence returns false with commonType
                // null.
                if (commonType == null)
                {
                    commonType = t;
                }
                else if (commonType != t)
                {
                    // On a mismatch commonType is left holding the first element; InferCommonType
                    // discards it and returns null.
                    return false;
                }
            }

            return commonType != null;
        }

        public static HybridType InferCommonType(IEnumerable<HybridType> types)
        {
            return TryInferCommonType(types, out var commonType) ? commonType : null;
        }

        public static HybridType InferCommonType(params HybridType[] types)
        {
            return InferCommonType((IEnumerable<HybridType>)types);
        }

        public static HybridType AsUnityNull(this HybridType type)
        {
            if (type == null)
            {
                return null;
            }

            return type;
        }
    }
}

/*
 * Tests whether a value can serve as a target type and produces the converted value, following
 * Unity's component-holder rules. The HybridType overload tries direct assignability, then, for
 * Unity objects that hold components, a GameObject target or a matching component. The generic
 * overload tries a direct cast, the shell of a generated type and the generated form of a shell.
 * It then tries the game object and the components of the underlying Unity object.
 */
using System;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Ludiq.Bolt
{
    public static class IsUtility
    {
        public static bool Is(object original, HybridType type, out object converted)
        {
            Ensure.That(nameof(type)).IsNotNull(type);

            // Nulls are converted to the
            // null value of the conversion target type.
            if (original == null)
            {
                // converted receives the target's default, for example 0 for int, yet the method
                // still reports false.
                converted = type.Default();
                return false;
            }

            var originalType = original.GetHybridType();

            // Original is a successor of target
            if (type.IsAssignableFrom(originalType))
            {
                // No conversion is needed; the same reference is returned.
                converted = original;
                return true;
            }

            // Component holder conversions
            if (original is UnityObject originalUnityObject && originalUnityObject.IsComponentHolder())
            {
                // GameObject is a special hard coded target
                if (type == typeof(GameObject))
                {
                    converted = originalUnityObject.GameObject();
                    return true;
                }

                // Check if any components can be converted
                if (typeof(Component).IsAssignableFrom(type))
                {
                    // Reports true only when the lookup returned a component.
                    var component = originalUnityObject.GetHybridComponent(type);
                    converted = component;
                    return component != null;
                }
            }

            // Unity objects that are not component holders, and targets other than GameObject or
            // component types, end here.
            converted = null;
            return false;
        }

        public static bool Is<TO, TC>(this TO original, out TC converted)
        {
            if (original is TC originalTC)
            {
                converted = originalTC;
                return true;
            }

            // A generated type is tried through its shell, and a shell through its generated form,
            // so either side of the pair can satisfy TC.
            if (original is IGeneratedType generated)
            {
                if (generated.shell is TC genShell)
                {
                    converted = genShell;
                    return true;
                }
            }

            if (original is IBoltTypeShell shell)
            {
                if (shell.AsGenerated() is TC shellGenerated)
                {
                    converted = shellGenerated;
                    return true;
                }
            }

            UnityEngine.Object originalUnityObject;

            // The Unity object to inspect is the value itself, or the shell of a generated type
            // when that shell is a Unity object; anything else fails here.
            if(original is UnityEngine.Object originalUO)
            {
                originalUnityObject = originalUO;
            }
            else if(original is IGeneratedType generatedTypeUO && generatedTypeUO.shell is UnityEngine.Object shellUO)
            {
                originalUnityObject = shellUO;
            }
            else
            {
                converted = default;
                return false;
            }

            // The game object is tried first, then plain components, then generated components,
            // and the first match wins.
            if (originalUnityObject.AsGameObject() is TC originalGO)
            {
                converted = originalGO;
                return true;
            }

            if (originalUnityObject.GetComponent<TC>() is TC originalC)
            {
                converted = originalC;
                return true;
            }

            if (originalUnityObject.GetGeneratedComponent<TC>() is TC genC)
            {
                converted = genC;
                return true;
            }

            converted = default;
            return false;
        }
    }
}

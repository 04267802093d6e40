/*
 * Tests for HybridType, a handle that holds either a C# Type or a BoltType, and for the
 * conversion, Is and component helpers built on it. Each test gets fresh class types from
 * TestClasses.NewClass. Tests that touch the scene run their body inside WithObject, which passes
 * in a game object. Together the tests fix how handles are interned and compared, and how
 * assignability, defaults and common-type inference work. They also fix the order in which
 * conversion kinds are picked, how refused and failed conversions surface, and how components are
 * added and found by either kind of type.
 */
using System;
using Ludiq;
using Ludiq.Bolt;
using UnityEngine;
using Xunit;
using Kind = Ludiq.Bolt.HybridConversionUtility.ConversionType;
using static Ludiq.Bolt.Tests.TestClasses;

namespace Ludiq.Bolt.Tests
{
    /// <summary>
    /// A plain component found and added by its C# type.
    /// </summary>
    public sealed class HybridMarker : MonoBehaviour
    {
    }

    public class HybridTests
    {
        /// <summary>
        /// Both overloads rely on implicit conversions into HybridType, so assertions can write
        /// H(x) for either kind of type without calling a factory.
        /// </summary>
        private static HybridType H(Type type) => type;

        private static HybridType H(BoltType type) => type;

        // A script asks a shell for its hybrid type and tests it against C# and class types.
        [Fact]
        public void HybridTypesDescribeShellsAndCSharpValues() => WithObject(go =>
        {
            // NewClass returns a distinct class on every call, which later tests use to get two
            // unrelated class types.
            var @class = TestClasses.NewClass();
            var shell = go.AddBoltComponent(@class);

            var type = shell.GetHybridType();
            // Same rather than Equal: class-type handles are interned, so the shell must report
            // the very instance that H produces.
            Assert.Same(H(@class), type);
            Assert.True(type.IsInstanceOfType(shell));
            // The class's handle counts as a Component because its instances live in a component
            // shell.
            Assert.True(H(typeof(Component)).IsAssignableFrom(type));
            // A class type defaults to null like a reference type, while the hybrid type of an int
            // value defaults to 0.
            Assert.Null(type.Default());
            Assert.Equal(0, 3.GetHybridType().Default());
            // The null argument is ignored, and two handles for the same class agree, so the
            // inferred type is that class.
            Assert.Same(type, HybridTypeUtility.InferCommonType(null, type, shell.GetHybridType()));
        });

        // Same Type or BoltType gives the same handle; a C# type and a class type never equal,
        // even when the class's shell is that C# type.
        [Fact]
        public void HybridTypeInternsAndComparesByKind()
        {
            var @class = TestClasses.NewClass();

            // The factory, the Hybrid() extension and the implicit conversion all hand back one
            // interned instance per Type.
            Assert.Same(HybridType.FromCommonType(typeof(int)), typeof(int).Hybrid());
            Assert.Same(HybridType.FromBoltType(@class), H(@class));
            // BoltComponent is this class's shell, yet the handles differ because one holds a C#
            // type and the other a class type; the != operator agrees with Equals.
            Assert.NotEqual(H(typeof(BoltComponent)), H(@class));
            Assert.True(H(typeof(BoltComponent)) != H(@class));
            // A null Type yields a null handle, and the equality operators accept null operands
            // without throwing.
            Assert.Null(HybridType.FromCommonType(null));
            Assert.True((HybridType)null == (HybridType)null);
            Assert.False(H(typeof(int)) == null);

            Assert.Equal("System.Int32", H(typeof(int)).ToString());
            Assert.Equal("Ludiq.Bolt.BoltComponent$Scorer", H(@class).ToString());

            // An explicit cast to the wrong kind throws, whereas AsCommon and AsBolt return null
            // or the held value.
            Assert.Throws<InvalidOperationException>(() => (Type)H(@class));
            Assert.Throws<InvalidOperationException>(() => (BoltType)H(typeof(int)));
            Assert.Null(H(@class).AsCommon());
            Assert.Same(@class, H(@class).AsBolt());
        }

        [Fact]
        public void HybridAssignabilityInstancesAndDefaults() => WithObject(go =>
        {
            var @class = TestClasses.NewClass();
            var other = TestClasses.NewClass();
            var shell = go.AddBoltComponent(@class);

            // C# types keep ordinary .NET assignability in both directions.
            Assert.True(H(typeof(object)).IsAssignableFrom(typeof(int)));
            Assert.False(H(typeof(int)).IsAssignableFrom(typeof(object)));
            Assert.True(H(@class).IsAssignableFrom(@class));
            // Two class types are unrelated even though they share a shell type.
            Assert.False(H(@class).IsAssignableFrom(other));
            Assert.True(typeof(MonoBehaviour).IsAssignableFrom(H(@class)));
            // The reverse of the line above fails: a bare shell type may host any class, so it is
            // not assignable to one in particular.
            Assert.False(H(@class).IsAssignableFrom(typeof(BoltComponent)));

            // A shell is an instance of its own class and of BoltComponent, but not of another
            // class.
            Assert.False(H(other).IsInstanceOfType(shell));
            Assert.True(H(typeof(BoltComponent)).IsInstanceOfType(shell));
            // The nullable check lets null pass for a class type, as for a reference type, but not
            // for int.
            Assert.True(H(@class).IsInstanceOfTypeNullable(null));
            Assert.False(H(typeof(int)).IsInstanceOfTypeNullable(null));

            var @enum = ScriptableObject.CreateInstance<BoltEnum>();
            // An enum is treated like a value type: null is no instance of it, and with no
            // elements its default casts to -1.
            Assert.False(H(@enum).IsInstanceOfTypeNullable(null));
            Assert.Equal(-1, (int)(BoltEnumValue)H(@enum).Default());
            var first = new BoltEnumElement { name = "First" };
            @enum.elements.Add(first);
            @enum.elements.Add(new BoltEnumElement { name = "Second" });
            // Once elements exist, the default becomes the first one.
            Assert.Equal("First", H(@enum).Default().ToString());
            Assert.True(H(@enum).IsEnum() && H(@enum).HasLiteralInitializer());
        });

        // Leading nulls are skipped; a later null, a subtype or another type ends the inference.
        [Fact]
        public void TryInferCommonTypeNeedsOneHandle()
        {
            // Trace {null, int, int}: the leading null is skipped, and the remaining handles are
            // identical, so common is int.
            Assert.True(HybridTypeUtility.TryInferCommonType(new[] { null, H(typeof(int)), H(typeof(int)) }, out var common));
            Assert.Same(H(typeof(int)), common);
            // Trace {int, null}: a null after the first handle fails the inference.
            Assert.False(HybridTypeUtility.TryInferCommonType(new[] { H(typeof(int)), null }, out _));
            // Handles must be identical; string being a subtype of object is not enough.
            Assert.False(HybridTypeUtility.TryInferCommonType(new[] { H(typeof(object)), H(typeof(string)) }, out _));
            // Nulls alone give false, and the out value is set to null.
            Assert.False(HybridTypeUtility.TryInferCommonType(new HybridType[] { null }, out common));
            Assert.Null(common);
            // int and long have no common type, so the non-try form returns null.
            Assert.Null(HybridTypeUtility.InferCommonType(typeof(int), typeof(long)));
        }

        // A script converts values between declared types, and hops from a game object to
        // its class component and back.
        [Fact]
        public void HybridConversionsConvertValuesAndHop() => WithObject(go =>
        {
            var @class = TestClasses.NewClass();
            var shell = go.AddBoltComponent(@class);

            // Convert uses the declared types; int to long yields a boxed 3L.
            Assert.Equal(3L, HybridConversionUtility.Convert(3, typeof(int), typeof(long)));
            // LateConvertTo takes the source type from the value at run time; a game object
            // reaches the shell of the given class, and the shell reaches back.
            Assert.Same(shell, go.LateConvertTo(@class));
            Assert.Same(go, shell.LateConvertTo(typeof(GameObject)));
            // The final true asks for a guaranteed conversion, which a game object to its
            // Transform satisfies.
            Assert.True(HybridConversionUtility.TryConvert(go, typeof(GameObject), typeof(Transform), out var transform, true));
            Assert.Same(go.transform, transform);

            // The transform reaches the shell on the same game object.
            Assert.True(IsUtility.Is(go.transform, @class, out var found));
            Assert.Same(shell, found);
            // From a generated object, Is reaches the game object that holds its shell.
            Assert.True(shell.AsGenerated<TestGenerated>().Is<TestGenerated, GameObject>(out var owner));
            Assert.Same(go, owner);
        });

        // First match wins: compiled before identity, then the shell rules, upcast, downcast and
        // the Unity hierarchy.
        [Fact]
        public void ConversionKindsFollowTheirOrder()
        {
            var @class = TestClasses.NewClass();

            // The same pair of types can yield different kinds: int to int is reported as
            // Compiled, while string to string falls through to Identity.
            Assert.Equal(Kind.Compiled, HybridConversionUtility.GetConversionType(typeof(int), typeof(int)));
            Assert.Equal(Kind.Identity, HybridConversionUtility.GetConversionType(typeof(string), typeof(string)));
            Assert.Equal(Kind.Identity, HybridConversionUtility.GetConversionType(@class, @class));
            // Class to Component is GeneratedToShell rather than Upcast, and object to class is
            // ShellToGenerated rather than Downcast, because the shell rules are tried first.
            Assert.Equal(Kind.GeneratedToShell, HybridConversionUtility.GetConversionType(@class, typeof(Component)));
            Assert.Equal(Kind.ShellToGenerated, HybridConversionUtility.GetConversionType(typeof(object), @class));
            Assert.Equal(Kind.Upcast, HybridConversionUtility.GetConversionType(typeof(string), typeof(object)));
            Assert.Equal(Kind.Downcast, HybridConversionUtility.GetConversionType(typeof(Component), typeof(Transform)));
            // Transform and GameObject share no inheritance, so only the hierarchy rule matches;
            // the same applies from a game object to a class type.
            Assert.Equal(Kind.UnityHierarchy, HybridConversionUtility.GetConversionType(typeof(Transform), typeof(GameObject)));
            Assert.Equal(Kind.UnityHierarchy, HybridConversionUtility.GetConversionType(typeof(GameObject), @class));
            Assert.Equal(Kind.Impossible, HybridConversionUtility.GetConversionType(typeof(string), typeof(int)));
            // With a null value, the late form gives Identity for a reference target and
            // Impossible for int.
            Assert.Equal(Kind.Identity, HybridConversionUtility.GetLateConversionType(null, typeof(string)));
            Assert.Equal(Kind.Impossible, HybridConversionUtility.GetLateConversionType(null, typeof(int)));
        }

        // Guaranteed refuses only the kinds that can fail at run time.
        [Fact]
        public void GuaranteedRefusesDowncastAndShellToGenerated()
        {
            var @class = TestClasses.NewClass();

            // A downcast from object to string is refused only when a guaranteed conversion is
            // required.
            Assert.False(HybridConversionUtility.CanConvert(typeof(object), typeof(string), true));
            Assert.True(HybridConversionUtility.CanConvert(typeof(object), typeof(string), false));
            // Component to class is ShellToGenerated, which is likewise refused only under the
            // guarantee.
            Assert.False(H(typeof(Component)).IsConvertibleTo(@class, true));
            Assert.True(H(typeof(Component)).IsConvertibleTo(@class, false));
            // Class to object passes the guarantee, as does the hierarchy hop from a game object
            // to its Transform.
            Assert.True(H(@class).IsConvertibleTo(typeof(object), true));
            Assert.True(H(typeof(GameObject)).IsConvertibleTo(typeof(Transform), true));
            // The late form uses the runtime type object, so reaching string would be a downcast
            // and is refused.
            Assert.False(new object().IsLateConvertibleTo(typeof(string), true));
            Assert.False(HybridConversionUtility.CanConvert(typeof(string), typeof(int), false));
        }

        // Refused and failed conversions: the try variants hand the value back, Impossible throws
        // plainly, a failure inside a valid kind is wrapped with the kind.
        [Fact]
        public void ConversionFailures()
        {
            var value = new object();

            // On refusal, the try variants return false and hand the original value back through
            // the out parameter.
            Assert.False(HybridConversionUtility.TryConvert(value, typeof(object), typeof(string), out var result, true));
            Assert.Same(value, result);
            Assert.False("x".TryLateConvertTo(typeof(int), out result, false));
            Assert.Equal("x", result);

            // An Impossible kind throws InvalidConversionException with no inner exception.
            var impossible = Assert.Throws<InvalidConversionException>(() => "x".LateConvertTo(typeof(int)));
            Assert.Null(impossible.InnerException);
            // A string declared as Transform passes the kind check as UnityHierarchy but fails at
            // run time; the exception message names the kind and wraps the cause.
            var wrapped = Assert.Throws<InvalidConversionException>(() => HybridConversionUtility.Convert("x", typeof(Transform), typeof(GameObject)));
            Assert.Contains("via UnityHierarchy", wrapped.Message);
            Assert.NotNull(wrapped.InnerException);
        }

        // IsUtility: null gives the target's default, a failed non-null gives null, a holder reaches
        // its game object; the generic form goes through shells and generated objects.
        [Fact]
        public void IsReachesThroughHoldersAndShells() => WithObject(go =>
        {
            var first = go.AddBoltComponent(TestClasses.NewClass());
            var shell = go.AddBoltComponent(TestClasses.NewClass());

            // Null returns false and sets the out value to the target's default, 0 for int.
            Assert.False(IsUtility.Is(null, typeof(int), out var converted));
            Assert.Equal(0, converted);
            // A failed non-null value sets the out value to null, not to the default.
            Assert.False(IsUtility.Is("x", typeof(int), out converted));
            Assert.Null(converted);
            Assert.True(IsUtility.Is(shell, typeof(GameObject), out converted));
            Assert.Same(go, converted);
            // The marker was never added to this game object, so the lookup fails.
            Assert.False(IsUtility.Is(go, typeof(HybridMarker), out converted));

            // The shell reaches its own generated object, not another shell's.
            Assert.True(shell.Is<BoltComponent, TestGenerated>(out var generated));
            // The generated object's own shell, not the first one on its game object.
            Assert.True(generated.Is<TestGenerated, BoltComponent>(out var back));
            Assert.Same(shell, back);
            // Starting from the game object, the first shell added wins, so the result is first's
            // generated object rather than shell's.
            Assert.True(go.Is<GameObject, TestGenerated>(out var viaObject));
            Assert.Same(first.AsGenerated<TestGenerated>(), viaObject);
            Assert.False("x".Is<string, GameObject>(out _));
        });

        // Components added and found by a C# type or by a class type.
        [Fact]
        public void HybridComponentsAreAddedAndFoundByType() => WithObject(go =>
        {
            var scorer = TestClasses.NewClass();
            var other = TestClasses.NewClass();
            var child = new GameObject("child");
            child.transform.SetParent(go.transform);

            // With a C# type, that component is added; with a class type, a shell is added whose
            // type field is the class.
            var marker = go.AddHybridComponent(typeof(HybridMarker));
            var first = go.AddHybridComponent(other);
            var shell = child.AddHybridComponent(scorer);

            Assert.IsType<HybridMarker>(marker);
            Assert.Same(scorer, ((BoltComponent)shell).type);
            Assert.Same(marker, go.GetHybridComponent(typeof(HybridMarker)));
            Assert.Same(first, go.GetHybridComponent(other));
            // The scorer shell sits on the child, so the parent's own lookup finds nothing, while
            // the children search includes the child.
            Assert.Null(go.GetHybridComponent(scorer));
            Assert.Same(shell, go.GetHybridComponentInChildren(scorer));
            Assert.Same(first, child.GetHybridComponentInParent(other));
            // A search by C# type returns both shells, the parent's first.
            Assert.Equal(new[] { first, shell }, go.GetHybridComponentsInChildren(typeof(BoltComponent)));
            // GetOrAdd returns the existing shell, and Single confirms no second one was added.
            Assert.Same(shell, child.GetOrAddHybridComponent(scorer));
            Assert.Single(child.GetHybridComponents(scorer));
        });

        [Fact]
        public void HybridComponentAddRefusesANonClassBoltType() => WithObject(go =>
        {
            // An enum is a BoltType but not a class, so adding it throws.
            Assert.Throws<InvalidOperationException>(() => go.AddHybridComponent(ScriptableObject.CreateInstance<BoltEnum>()));
            // The only component left is the game object's Transform, so the refused add left
            // nothing behind.
            Assert.Single(go.GetComponents<Component>());
        });
    }
}

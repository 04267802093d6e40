/*
 * Tests for the data model behind class and enum types. The class tests cover GUID-keyed members,
 * graph roots, scope-derived types, change notification, ownership and disposal; the enum tests
 * cover values. The remaining tests cover serialization callbacks and formatters, type filters and
 * member identifiers. Every test builds its own objects through TestClasses.NewClass or the local
 * NewEnum, so no state carries from one test to the next. The serialization tests call Unity's
 * ISerializationCallbackReceiver methods by hand, OnBeforeSerialize before OnAfterDeserialize,
 * with dependency notifications in between, to drive the deferred rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ludiq.FullSerializer;
using Ludiq.OdinSerializer;
using UnityEngine;
using Xunit;

namespace Ludiq.Bolt.Tests
{
    /// <summary>
    /// The C# enum the code generator would write for the enum built in <see cref="EnumTests"/>.
    /// </summary>
    public enum TestColor
    {
        /// <summary>
        /// Declaration order gives Red 0, Green 1 and Blue 2, matching the positions NewEnum adds
        /// its elements at; a value's index maps onto this enum that way.
        /// </summary>
        Red,
        Green,
        Blue
    }

    public class ClassDefinitionTests
    {
        [Fact]
        public void MembersByGuidGraphRootsAndRootSerializer()
        {
            var @class = TestClasses.NewClass();
            // variables can be indexed by Guid, and members spans both variables and events under
            // the same keys.
            var score = @class.variables[Guid.Parse(TestClasses.ScoreGuid)];

            Assert.True(@class.members.TryGetValue(Guid.Parse(TestClasses.ScoredGuid), out var scored));
            Assert.Same(@class.events.Single(), scored);
            Assert.Same(score, @class.members.Single(m => m.name == "score"));

            var newGuid = Guid.NewGuid();
            // Assigning a new guid re-keys the collection: the new key finds the variable and the
            // old key no longer does.
            score.guid = newGuid;
            Assert.True(@class.members.TryGetValue(newGuid, out var rekeyed));
            Assert.Same(score, rekeyed);
            Assert.False(@class.members.TryGetValue(Guid.Parse(TestClasses.ScoreGuid), out _));

            var graph = new TestClassGraph();
            // Adding a graph creates its root and a definition, both keyed by the graph, and they
            // point at each other.
            @class.graphs.Add(graph);
            var root = @class.graphRoots[graph];
            Assert.Same(graph, root.childGraph);
            Assert.Same(root, @class.graphDefinitions[graph].root);

            IGraphRootSerializer serializer = @class;
            // A root serializes to its graph's guid as a string.
            var data = serializer.SerializeGraphRoot(root);
            Assert.Equal(graph.guid.ToString(), data);
            Assert.True(serializer.CanDeserializeGraphRoot(data));
            Assert.Same(root, serializer.DeserializeGraphRoot(data));
            // Deserialization is refused both for text that is not a GUID and for a GUID that
            // matches no graph of this class.
            Assert.False(serializer.CanDeserializeGraphRoot("not a guid"));
            Assert.False(serializer.CanDeserializeGraphRoot(Guid.NewGuid().ToString()));

            // Removing the graph drops its root and definition, so the same data no longer
            // deserializes.
            @class.graphs.Remove(graph);
            Assert.Empty(@class.graphRoots);
            Assert.Empty(@class.graphDefinitions);
            Assert.False(serializer.CanDeserializeGraphRoot(data));
        }

        [Fact]
        public void ScopeDecidesShellGeneratedBaseAndTargetting()
        {
            // Asset scope gives the asset shell and base and requires targeting; Component scope
            // gives the component shell and base and also requires targeting.
            var @class = TestClasses.NewClass(BoltClassScope.Asset);
            Assert.Equal((typeof(BoltAsset), typeof(GeneratedAsset), true), (@class.shellType, @class.generatedBaseType, @class.requiresTargetting));

            // scope can change after creation, and the derived properties follow it at once.
            @class.scope = BoltClassScope.Component;
            Assert.Equal((typeof(BoltComponent), typeof(GeneratedComponent), true), (@class.shellType, @class.generatedBaseType, @class.requiresTargetting));

            // Scene and Singleton scopes use open generic bases and need no targeting.
            @class.scope = BoltClassScope.Scene;
            Assert.Equal((typeof(BoltComponent), typeof(GeneratedSceneComponent<>), false), (@class.shellType, @class.generatedBaseType, @class.requiresTargetting));

            @class.scope = BoltClassScope.Singleton;
            Assert.Equal((typeof(BoltComponent), typeof(GeneratedSingletonComponent<>), false), (@class.shellType, @class.generatedBaseType, @class.requiresTargetting));
        }

        [Fact]
        public void PropertyChangesAreRaisedForClassAndMembers()
        {
            var @class = TestClasses.NewClass();
            var score = @class.variables.Single();
            var raised = new List<string>();
            var senders = new List<object>();
            // Two handlers record the property names and the senders separately, so the order of
            // each can be checked.
            @class.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
            @class.PropertyChanged += (sender, args) => senders.Add(sender);

            // These are the values the class already had, so nothing fires; only real changes
            // notify.
            @class.name = "Scorer";
            @class.scope = BoltClassScope.Component;
            Assert.Empty(raised);

            // Two class changes, then a variable rename and a parameter rename that reach the
            // class's handlers as "name", then an add that raises "members".
            @class.name = "Keeper";
            @class.scope = BoltClassScope.Asset;
            score.name = "points";
            @class.events.Single().parameters.Single().name = "amount";
            @class.variables.Add(new BoltClassVariable { name = "lives", type = typeof(int) });

            Assert.Equal(new[] { "name", "scope", "name", "name", "members" }, raised);
            // The third notification carries the variable as sender, not the class, so a handler
            // cannot assume the sender is the class.
            Assert.Same(score, senders[2]);
        }

        [Fact]
        public void KeysOwnershipAndDisposal()
        {
            var @class = TestClasses.NewClass();
            var other = TestClasses.NewClass();
            var score = @class.variables.Single();
            var scored = @class.events.Single();
            var lives = new BoltClassVariable { name = "lives", type = typeof(int) };
            @class.variables.Add(lives);
            var livesGuid = lives.guid;

            // Taking a sibling's guid throws ArgumentException and leaves both the guid and its
            // key unchanged.
            Assert.Throws<ArgumentException>(() => lives.guid = score.guid);
            Assert.Equal(livesGuid, lives.guid);
            Assert.Same(lives, @class.variables[livesGuid]);

            var points = scored.parameters.Single();
            var pointsGuid = Guid.NewGuid();
            // Event parameters are keyed by guid too, and re-keying works the same way.
            points.guid = pointsGuid;
            Assert.Same(points, scored.parameters[pointsGuid]);

            var graph = new TestClassGraph();
            @class.graphs.Add(graph);
            // The Ensure checks are silent for items this class owns.
            @class.EnsureOwnsVariable(score);
            @class.EnsureOwnsEvent(scored);
            @class.EnsureOwnsGraph(graph);
            // They throw InvalidOperationException for another class's items and for a graph that
            // was never added.
            Assert.Throws<InvalidOperationException>(() => other.EnsureOwnsVariable(score));
            Assert.Throws<InvalidOperationException>(() => other.EnsureOwnsEvent(scored));
            Assert.Throws<InvalidOperationException>(() => other.EnsureOwnsGraph(graph));
            Assert.Throws<InvalidOperationException>(() => @class.EnsureOwnsGraph(new TestClassGraph()));

            // Removing a member disposes it and clears its parentClass, leaves siblings untouched,
            // and makes the ownership check fail from then on.
            @class.variables.Remove(score);
            @class.events.Remove(scored);
            Assert.True(score.IsDisposed);
            Assert.True(scored.IsDisposed);
            Assert.False(lives.IsDisposed);
            Assert.Null(score.parentClass);
            Assert.Throws<InvalidOperationException>(() => @class.EnsureOwnsVariable(score));
        }
    }

    public class EnumTests
    {
        /// <summary>
        /// Builds an enum with Red, Green and Blue in that order, and points generatedTypeName at
        /// TestColor so values can map onto it.
        /// </summary>
        private static (BoltEnum @enum, BoltEnumElement red, BoltEnumElement green, BoltEnumElement blue) NewEnum()
        {
            var @enum = ScriptableObject.CreateInstance<BoltEnum>();
            @enum.name = "Color";
            @enum.generatedTypeName = typeof(TestColor).FullName;
            var red = new BoltEnumElement { name = "Red" };
            var green = new BoltEnumElement { name = "Green" };
            var blue = new BoltEnumElement { name = "Blue" };
            @enum.elements.Add(red);
            @enum.elements.Add(green);
            @enum.elements.Add(blue);
            return (@enum, red, green, blue);
        }

        [Fact]
        public void ValuesCompareCastPrintAndBecomeTheGeneratedEnum()
        {
            var (@enum, red, green, blue) = NewEnum();
            // An element converts implicitly to a value that refers to that element.
            BoltEnumValue value = green;

            // Ordering follows element position; the object overload of CompareTo agrees.
            Assert.True(value.CompareTo((BoltEnumValue)red) > 0);
            Assert.True(value.CompareTo((object)(BoltEnumValue)blue) < 0);
            // Equality is by element, so a value made afresh from green equals the existing one.
            Assert.True(value == new BoltEnumValue(green));
            Assert.True(value != red);
            // The int cast gives the element's current position, which AsGenerated and ToGenerated
            // map onto TestColor.
            Assert.Equal(1, (int)value);
            Assert.Equal("Green", value.ToString());
            Assert.Equal(TestColor.Green, value.AsGenerated());
            Assert.Equal(TestColor.Green, value.ToGenerated());

            // Removing red moves green to index 0, so the same value now casts to 0 and maps to
            // Red; the index is computed live, not stored.
            @enum.elements.Remove(red);
            Assert.Equal(0, (int)value);
            Assert.Equal(TestColor.Red, value.AsGenerated());

            // With an unknown generated type name, AsGenerated returns null and ToGenerated throws
            // TypeLoadException.
            @enum.generatedTypeName = "Ludiq.Bolt.Tests.NoSuchColor";
            Assert.Null(value.AsGenerated());
            Assert.Throws<TypeLoadException>(() => value.ToGenerated());
        }

        [Fact]
        public void InvalidValuesAndOtherEnums()
        {
            var (@enum, red, green, _) = NewEnum();
            var (_, otherRed, _, _) = NewEnum();
            var invalid = BoltEnumValue.Invalid(@enum);
            // The fallback text is the type's own name, which ToString gives when it has no
            // element name to print.
            var fallback = typeof(BoltEnumValue).ToString();

            // An invalid value casts to -1, has no generated counterpart and prints the fallback.
            Assert.False(invalid.isValid);
            Assert.Equal(-1, (int)invalid);
            Assert.Null(invalid.AsGenerated());
            Assert.Equal(fallback, invalid.ToString());
            // It compares as 0 in both directions, so it is unordered rather than smallest, yet it
            // never equals a real element.
            Assert.Equal(0, invalid.CompareTo((BoltEnumValue)green));
            Assert.Equal(0, ((BoltEnumValue)green).CompareTo(invalid));
            Assert.False(red == invalid);
            // Invalid needs an enum, so a null argument throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => BoltEnumValue.Invalid(null));

            // Same position in another enum: neither equal nor ordered.
            Assert.False(red == (BoltEnumValue)otherRed);
            // Green is at position 1 and otherRed at 0, yet the comparison is 0, because values
            // from different enums are not ordered at all.
            Assert.Equal(0, ((BoltEnumValue)green).CompareTo((BoltEnumValue)otherRed));

            // An element without a name prints the fallback; a removed element casts to -1.
            BoltEnumValue value = red;
            // A name made only of whitespace counts as no name.
            red.name = " ";
            Assert.Equal(fallback, value.ToString());
            // Removing the element disposes it, and a value still pointing at it casts to -1.
            @enum.elements.Remove(red);
            Assert.True(red.IsDisposed);
            Assert.Equal(-1, (int)value);

            // A default value has no enum at all: it casts to -1, compares as 0 and has no
            // generated counterpart.
            var none = default(BoltEnumValue);
            Assert.Equal(-1, (int)none);
            Assert.Equal(0, none.CompareTo((BoltEnumValue)green));
            Assert.Null(none.AsGenerated());
            // ToGenerated throws InvalidOperationException here rather than the TypeLoadException
            // above, because there is no enum whose type name could be looked up.
            Assert.Throws<InvalidOperationException>(() => none.ToGenerated());
        }
    }

    public class SerializationTests
    {
        /// <summary>
        /// Named entries as a serializer hands them to a formatter.
        /// </summary>
        private sealed class Entries : IDataReader
        {
            /// <summary>
            /// A missing name makes TryReadEntry return false, as it would for a field absent from
            /// saved data.
            /// </summary>
            public readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public bool TryReadEntry(string name, out object value) => values.TryGetValue(name, out value);
        }

        [Fact]
        public void ClassSavesMembersAndRebuildsOnceDependenciesAreBack()
        {
            var @class = TestClasses.NewClass();
            var score = @class.variables.Single();
            var graph = new TestClassGraph();
            @class.graphs.Add(graph);
            // The class's serialization callbacks are called directly through the interface.
            ISerializationCallbackReceiver receiver = @class;

            // OnBeforeSerialize takes a snapshot, so the variable added after it is absent from
            // the saved state.
            receiver.OnBeforeSerialize();
            var unsaved = new BoltClassVariable { name = "unsaved", type = typeof(int) };
            @class.variables.Add(unsaved);

            // While score is still marked as deserializing, OnAfterDeserialize holds off: no
            // definitions are rebuilt and the unsaved variable is still present.
            Serialization.NotifyDependencyDeserializing(score);
            receiver.OnAfterDeserialize();
            Assert.Empty(@class.graphDefinitions);
            Assert.Contains(unsaved, @class.variables);

            ((ISerializationCallbackReceiver)score).OnAfterDeserialize();
            // Once the pending variable finishes its own OnAfterDeserialize, the class rebuilds
            // from its snapshot: the unsaved variable is gone, the event is back in members, and
            // graph, root and definition are linked again.
            Assert.DoesNotContain(unsaved, @class.variables);
            Assert.Same(score, @class.variables.Single());
            Assert.Same(@class.events.Single(), @class.members.Single(m => m.name == "Scored"));
            Assert.Same(graph, @class.graphs.Single());
            Assert.Same(graph, @class.graphRoots[graph].childGraph);
            Assert.Same(@class.graphRoots[graph], @class.graphDefinitions[graph].root);
        }

        [Fact]
        public void EventReaddsItsSavedParametersAndRefusesAFilledCollection()
        {
            // The event comes from a fresh class and holds a single parameter.
            var @event = TestClasses.NewClass().events.Single();
            var points = @event.parameters.Single();
            ISerializationCallbackReceiver receiver = @event;

            // OnAfterDeserialize re-adds the saved parameters, so while they are still present the
            // duplicate add throws ArgumentException.
            receiver.OnBeforeSerialize();
            Assert.Throws<ArgumentException>(() => receiver.OnAfterDeserialize());

            // After clearing, the same parameter instance returns, with its parent set back to the
            // event.
            @event.parameters.Clear();
            receiver.OnAfterDeserialize();
            Assert.Same(points, @event.parameters.Single());
            Assert.Same(@event, points.parent);
        }

        [Fact]
        public void FormatterReadsAHybridTypeAndDropsAnInvalidOne()
        {
            // With no entries at all, the formatter returns null.
            var formatter = new HybridTypeFormatter();
            var reader = new Entries();

            Assert.Null(formatter.Deserialize(reader));

            // A commonType entry and a compiled entry both come back as the handle's commonType.
            reader.values["commonType"] = typeof(int);
            Assert.Equal(typeof(int), formatter.Deserialize(reader).commonType);

            reader.values.Clear();
            reader.values["compiled"] = typeof(short);
            Assert.Equal(typeof(short), formatter.Deserialize(reader).commonType);

            var @class = TestClasses.NewClass();
            reader.values.Clear();
            // A boltType entry comes back as that class type.
            reader.values["boltType"] = @class;
            Assert.Same(@class, formatter.Deserialize(reader).boltType);

            // Once the class object is destroyed, the same entry yields null instead of a handle
            // to it.
            UnityEngine.Object.Destroy(@class);
            Assert.Null(formatter.Deserialize(reader));
        }

        [Fact]
        public void ConverterReadsATypeNameAsHybridTypeAndRefusesToWrite()
        {
            var serializer = new fsSerializer();
            object read = null;

            // When reading into HybridType, a full type name string resolves to the interned
            // handle for that type.
            Assert.True(serializer.TryDeserialize(fsData.CreateString(typeof(int).FullName), typeof(HybridType), ref read).Succeeded);
            Assert.Same(HybridType.FromCommonType(typeof(int)), read);

            read = null;
            // Null data counts as a successful read of null.
            Assert.True(serializer.TryDeserialize(fsData.Null, typeof(HybridType), ref read).Succeeded);
            Assert.Null(read);

            // A name that resolves to no type makes the read fail.
            Assert.True(serializer.TryDeserialize(fsData.CreateString("No.Such.Type"), typeof(HybridType), ref read).Failed);

            // The converter only reads: writing reports failure and leaves the data null.
            var written = new HybridTypeConverter().TrySerialize(HybridType.FromCommonType(typeof(int)), out var data, typeof(HybridType));
            Assert.True(written.Failed);
            Assert.True(data.IsNull);
        }
    }

    public class FilterAndIdentifierTests
    {
        [Fact]
        public void TypeFilterAcceptsByBaseTypeAndScope()
        {
            // The filter takes BoltClass as its base type and Component as its class scope.
            var filter = new BoltTypeFilter(typeof(BoltClass)) { ClassScope = BoltClassScope.Component };
            var component = TestClasses.NewClass();
            var asset = TestClasses.NewClass(BoltClassScope.Asset);
            var @enum = ScriptableObject.CreateInstance<BoltEnum>();

            // Only the component-scoped class passes; the asset-scoped class fails on scope, and
            // the enum fails on base type.
            Assert.True(filter.Validate(component));
            Assert.False(filter.Validate(asset));
            Assert.False(filter.Validate(@enum));

            // A clone is a separate object, yet it compares equal and hashes the same until its
            // scope changes.
            var clone = filter.Clone();
            Assert.NotSame(filter, clone);
            Assert.True(clone == filter);
            Assert.Equal(filter.GetHashCode(), clone.GetHashCode());
            clone.ClassScope = BoltClassScope.Asset;
            Assert.True(clone != filter);
            Assert.True(clone.Validate(asset));

            // ScriptableObject as a base type is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new BoltTypeFilter(typeof(ScriptableObject)));
        }

        [Fact]
        public void TypeFilterScopeOnlyNarrowsClasses()
        {
            var any = BoltTypeFilter.Any;
            var @enum = ScriptableObject.CreateInstance<BoltEnum>();

            // Without a scope, Any accepts classes of any scope as well as enums.
            Assert.True(any.Validate(TestClasses.NewClass(BoltClassScope.Singleton)));
            Assert.True(any.Validate(@enum));

            // A scope narrows classes only: the enum still passes, the Scene class passes and the
            // Singleton class fails.
            any.ClassScope = BoltClassScope.Scene;
            Assert.True(any.Validate(@enum));
            Assert.True(any.Validate(TestClasses.NewClass(BoltClassScope.Scene)));
            Assert.False(any.Validate(TestClasses.NewClass(BoltClassScope.Singleton)));
            // Equals returns false for null, while Validate throws for a null type.
            Assert.False(any.Equals(null));
            Assert.Throws<ArgumentNullException>(() => any.Validate(null));
        }

        [Fact]
        public void MemberIdentifiersByLuidGuidOrName()
        {
            var guid = Guid.NewGuid();
            // Implicit conversions build an identifier from an int luid, a Guid or a string name.
            BoltApiMemberIdentifier byLuid = 2;
            BoltApiMemberIdentifier byGuid = guid;
            BoltApiMemberIdentifier byName = "score";
            BoltApiMemberIdentifier byGuidText = guid.ToString();

            // Each form prints its own key.
            Assert.Equal((2, "2"), (byLuid.luid, byLuid.ToString()));
            Assert.Equal((guid, guid.ToString()), (byGuid.guid, byGuid.ToString()));
            Assert.Equal(("score", "score"), (byName.name, byName.ToString()));
            // A string that parses as a GUID becomes a GUID identifier, equal to byGuid and with
            // no name.
            Assert.Equal(byGuid, byGuidText);
            Assert.Null(byGuidText.name);
            // Equality compares the key, so two name identifiers built the same way are equal, and
            // different kinds of key are not.
            Assert.True(byName == new BoltApiMemberIdentifier("score"));
            Assert.True(byName != byGuid);
        }

        [Fact]
        public void MemberIdentifierChecks()
        {
            // A negative luid throws ArgumentOutOfRangeException, and a null name throws
            // ArgumentNullException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new BoltApiMemberIdentifier(-1));
            Assert.Throws<ArgumentException>(() => new BoltApiMemberIdentifier(Guid.Empty));
            Assert.Throws<ArgumentNullException>(() => new BoltApiMemberIdentifier((string)null));

            // 0 is a valid luid that prints as "0" and is distinct from invalid.
            BoltApiMemberIdentifier zero = 0;
            Assert.True(zero != BoltApiMemberIdentifier.invalid);
            Assert.Equal("0", zero.ToString());
            // invalid prints "(Invalid)" and equals the struct's default value.
            Assert.Equal("(Invalid)", BoltApiMemberIdentifier.invalid.ToString());
            Assert.Equal(BoltApiMemberIdentifier.invalid, default(BoltApiMemberIdentifier));

            BoltApiMemberIdentifier empty = "";
            Assert.Equal("", empty.ToString());
            Assert.True(empty != BoltApiMemberIdentifier.invalid);
        }
    }
}

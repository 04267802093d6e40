/*
 * Tests graphs, their element and connection collections, per-element data, ping tags, graph
 * references, event dispatch through references, class graph lookup, and the asset and component
 * types that hold graphs. The small types at the top give the tests connections of elements or of
 * strings, an element that counts the data it makes, one whose dependency check throws, and an
 * asset and components over TestGraph. ClassTree and Dispatch build nested graphs so tests can
 * follow references from a class or asset down into child graphs. Live and WithObject wrap test
 * bodies, and the text ErrorLog returns is searched for logged messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using UnityObject = UnityEngine.Object;
using static Ludiq.Bolt.Tests.TestClasses;

namespace Ludiq.Bolt.Tests
{
    /// <summary>
    /// A graph element that is also a connection between two TestElements, for the typed
    /// GraphConnectionCollection, which looks connections up by either end.
    /// </summary>
    public sealed class TestConnection(TestElement source, TestElement destination) : GraphElement<IGraph>, IConnection<TestElement, TestElement>
    {
        public TestElement source { get; } = source;

        public TestElement destination { get; } = destination;
    }

    /// <summary>
    /// A connection between strings that is not a graph element, for the plain ConnectionCollection
    /// and the map.
    /// </summary>
    public sealed class TestLink(string source, string destination) : IConnection<string, string>
    {
        public string source { get; } = source;

        public string destination { get; } = destination;
    }

    // An element with data and debug data, counting what it made.
    public sealed class DataElement : TestElement, IGraphElementWithData, IGraphElementWithDebugData, IGraphElementData, IGraphElementDebugData
    {
        /// <summary>
        /// Counts CreateData and CreateDebugData calls on this instance; the data test sums two
        /// instances' counts to check that each kind was made once.
        /// </summary>
        public int made;

        /// <summary>
        /// The class implements IGraphElementData itself, so a fresh DataElement serves as the data
        /// object, and each call returns a new one.
        /// </summary>
        public IGraphElementData CreateData()
        {
            made++;
            return new DataElement();
        }

        public IGraphElementDebugData CreateDebugData()
        {
            made++;
            return new DataElement();
        }
    }

    public sealed class ThrowingElement : TestElement
    {
        /// <summary>
        /// Throws with the message 'broken', which the merged-add test looks for in the log beside
        /// the element's name.
        /// </summary>
        public override bool HandleDependencies() => throw new InvalidOperationException("broken");
    }

    public sealed class TestGraphAsset : GraphAsset<TestGraph>
    {
        /// <summary>
        /// Supplies the graph a new asset starts with; the asset tests read it through asset.graph
        /// right after CreateInstance.
        /// </summary>
        protected override TestGraph DefaultGraph() => new TestGraph();
    }

    public sealed class TestGraphComponent : GraphComponent<TestGraph, TestGraphAsset>
    {
    }

    public sealed class PresetGraphComponent : GraphComponent<TestGraph, TestGraphAsset>
    {
        /// <summary>
        /// Kept in a field so the test can count its instances after AddComponent and after the
        /// GameObject is destroyed.
        /// </summary>
        public readonly TestGraph preset = new TestGraph();

        /// <summary>
        /// The nest is filled in the constructor, before the component receives any message.
        /// </summary>
        private PresetGraphComponent()
        {
            nest.source = GraphSource.Embed;
            nest.embed = preset;
        }
    }

    /// <summary>
    /// Used by the lifecycle test, which listens for hooks keyed by this component.
    /// </summary>
    public sealed class TestEventGraphComponent : EventGraphComponent<TestGraph, TestGraphAsset>
    {
    }

    public class GraphTests
    {
        // A class owning graph g, which holds parent p, whose child graph holds e.
        private static (BoltClass @class, TestClassGraph g, TestParentElement p, TestElement e) ClassTree()
        {
            var @class = TestClasses.NewClass();
            var g = new TestClassGraph();
            var p = new TestParentElement();
            var e = new TestElement();
            @class.graphs.Add(g);
            g.items.Add(p);
            // e sits in p's child graph, not in g, so a reference must descend through p to reach
            // it.
            p.child.items.Add(e);
            return (@class, g, p, e);
        }

        // In live runtime each shell gets its own instances of the class graphs.
        [Fact]
        public void LiveRuntimeInstantiatesClassGraphsPerShell() => TestClasses.Live(() => WithObject(go =>
        {
            var @class = TestClasses.NewClass();
            var behaviour = new TestClassGraph();
            var modular = new TestClassGraph { name = "Modular", isModular = true };
            var lazy = new TestClassGraph { name = "Lazy", createInstanceOnClass = false };
            @class.graphs.Add(behaviour);
            @class.graphs.Add(modular);
            @class.graphs.Add(lazy);
            var child = new GameObject("child");
            child.transform.SetParent(go.transform);

            var shell = go.AddBoltComponent(@class);
            var second = child.AddBoltComponent(@class);

            // The behaviour graph has one instance per shell, in the order the shells were added,
            // and every instance is active and listed in GraphInstances.
            Assert.Equal(new UnityObject[] { shell, second }, behaviour.instances.Select(instance => instance.instance));
            Assert.True(behaviour.active.SetEquals(GraphInstances.Of(behaviour)) && behaviour.active.SetEquals(behaviour.instances));
            // The modular graph is instantiated for both shells but none of its instances are
            // active; the lazy graph, with createInstanceOnClass off, has none at all.
            Assert.Equal(2, modular.instances.Count);
            Assert.Empty(modular.active);
            Assert.Empty(lazy.instances);
            // The call reaches the second shell's graph, and the returned text names that shell.
            Assert.Equal($"Graph(3, x) on {second}", second.Invoke<string>("Graph", 3, "x"));

            // Destroying the child removes only the second shell's instance, leaving the one made
            // for shell in instances, active and GraphInstances.
            UnityObject.Destroy(child);

            var kept = Assert.Single(behaviour.instances);
            Assert.Same(shell, kept.instance);
            Assert.Equal(new[] { kept }, behaviour.active);
            Assert.Equal(new[] { kept }, GraphInstances.Of(behaviour));

            UnityObject.Destroy(go);

            // Once go is gone every list is empty, including GraphInstances for the modular graph.
            Assert.Empty(behaviour.active);
            Assert.Empty(behaviour.instances);
            Assert.Empty(GraphInstances.Of(behaviour));
            Assert.Empty(GraphInstances.Of(modular));
        }));

        // Elements keyed by GUID, connections found by either end, merged adds sorted.
        [Fact]
        public void GraphCollectionsKeyElementsAndConnections()
        {
            var graph = new TestGraph();
            var group = new GraphGroup();
            // The order values make the dependency comparer put b (1) before a (2).
            var a = new TestElement { order = 2 };
            var b = new TestElement { order = 1 };
            var added = new List<NotifyCollectionChangedEventArgs>();
            var listed = new List<object>();
            graph.elements.CollectionChanged += (sender, args) =>
            {
                added.Add(args);
                listed.AddRange(args.NewItems.Cast<object>());
            };

            // A single merged add raises one Add notification listing group, b, a, and the graph's
            // items take that same order, though a came first in the array.
            graph.elements.Add(new IGraphElement[] { a, group, b });

            Assert.Equal(NotifyCollectionChangedAction.Add, Assert.Single(added).Action);
            Assert.Equal(new object[] { group, b, a }, listed);
            Assert.Equal(new IGraphElement[] { group, b, a }, graph.items);
            Assert.Same(a, graph.items[a.guid]);
            Assert.Same(graph, group.graph);
            Assert.True(GraphElementDependencyComparer.instance.Compare(b, a) < 0);

            var connections = new GraphConnectionCollection<TestConnection, TestElement, TestElement>(graph);
            var ab = new TestConnection(a, b);
            var ba = new TestConnection(b, a);
            var aa = new TestConnection(a, a);
            // With ab, ba and aa, each lookup returns matches in add order: a as source gives ab
            // then aa, a as destination gives ba then aa, and only ab ends at b.
            connections.Add(ab);
            connections.Add(ba);
            connections.Add(aa);

            Assert.Equal(new[] { ab, aa }, connections.WithSource(a));
            Assert.Equal(new[] { ba, aa }, connections.WithDestination(a));
            Assert.Same(ab, connections.SingleOrDefaultWithDestination(b));

            // Removing ab leaves ba, aa; index 0 then swaps ba for bb, so a's destination lookup
            // loses ba and b's source lookup finds only the new connection.
            connections.Remove(ab);
            connections[0] = new TestConnection(b, b);

            Assert.Equal(new[] { aa }, connections.WithSource(a));
            Assert.Equal(new[] { aa }, connections.WithDestination(a));
            Assert.Same(connections[0], connections.SingleOrDefaultWithSource(b));
        }

        // An element whose dependencies fail is skipped; one that throws is logged and skipped.
        [Fact]
        public void MergedAddSkipsElementsWhoseDependenciesFail()
        {
            var graph = new TestGraph();
            var kept = new TestElement();
            // With dependenciesMet false the add passes this element over without an error, and
            // its graph stays null.
            var refused = new TestElement { dependenciesMet = false };
            var broken = new ThrowingElement();

            // All three arrive in one merged add; kept is the only one to reach the collection,
            // while broken's throw is reported in the returned log text.
            var warnings = ErrorLog(() => graph.elements.Add(new IGraphElement[] { refused, broken, kept }));

            Assert.Equal(new IGraphElement[] { kept }, graph.elements);
            Assert.Null(refused.graph);
            Assert.Contains($"Failed to add element to graph: {broken}", warnings);
            Assert.Contains("broken", warnings);
        }

        // A plain connection collection keeps its lookups in step; the map refuses a connection it
        // holds and SingleOrDefault refuses several matches.
        [Fact]
        public void ConnectionLookupsFollowTheCollection()
        {
            var links = new ConnectionCollection<TestLink, string, string>();
            var ab = new TestLink("a", "b");
            var ac = new TestLink("a", "c");
            links.Add(ab);
            links.Add(ac);

            // ab and ac both start at 'a', so SingleOrDefault refuses; no connection starts at
            // 'z', giving null.
            Assert.Throws<InvalidOperationException>(() => links.SingleOrDefaultWithSource("a"));
            Assert.Null(links.SingleOrDefaultWithSource("z"));

            var bb = new TestLink("b", "b");
            // Replacing index 0 swaps ab for bb, so 'a' now has only ac as source and 'b' only bb
            // as destination.
            links[0] = bb;
            Assert.Same(ac, links.SingleOrDefaultWithSource("a"));
            Assert.Same(bb, links.SingleOrDefaultWithDestination("b"));
            // RemoveAt(1) drops ac and Clear drops bb, and both lookups follow.
            links.RemoveAt(1);
            Assert.Empty(links.WithSource("a"));
            links.Clear();
            Assert.Empty(links.WithDestination("b"));

            var map = new ConnectionCollectionMap<TestLink, string, string>();
            // The map accepts ab until it holds it, then refuses it with
            // InvalidConnectionException; ac, with the same source, stays valid.
            map.EnsureItemValid(ab);
            map.Add(ab);
            Assert.Throws<InvalidConnectionException>(() => map.EnsureItemValid(ab));
            map.EnsureItemValid(ac);
        }

        // Data is made once per element GUID.
        [Fact]
        public void GraphDataIsMadeOncePerGuid()
        {
            var graph = new TestGraph();
            var data = (GraphData<TestGraph>)graph.CreateData();
            var element = new DataElement();
            // twin shares element's GUID, so the data cache treats them as one element.
            var twin = new DataElement { guid = element.guid };
            var parent = new TestParentElement();

            // Trace: here element is asked first and makes the data (element.made = 1) while twin
            // gets the cached object; on the next line twin is asked first and makes the debug
            // data (twin.made = 1), so the sum is 2. A DataElement with a new GUID gets its own
            // data.
            Assert.Same(data.GetElementData(element), data.GetElementData(twin));
            Assert.Same(data.GetElementDebugData(twin), data.GetElementDebugData(element));
            Assert.NotSame(data.GetElementData(element), data.GetElementData(new DataElement()));
            Assert.Equal(2, element.made + twin.made);

            // Child graph data is cached per parent element and describes parent.child.
            var childData = data.GetChildGraphData(parent);
            Assert.Same(childData, data.GetChildGraphData(parent));
            Assert.Same(parent.child, ((GraphData<TestGraph>)childData).definition);
        }

        // A ping tag locates an element through its reference; exceptions carry it.
        [Fact]
        public void GraphPingsTagWrapAttachAndExtract()
        {
            var (@class, g, p, e) = ClassTree();
            // The reference starts at the class's definition of g and descends into p's child
            // graph, where e lives.
            var reference = @class.graphDefinitions[g].ChildReference(p);

            var tag = GraphPingUtility.GetTag(reference, e);

            // After a leading 0, the tag lists the class's instance ID and the GUIDs of g, p and
            // e, in path order.
            Assert.Equal($"<!GraphPing[0,{@class.GetInstanceID()},{g.guid},{p.guid},{e.guid}]!>", tag);

            var failure = new InvalidOperationException("boom");
            // Wrap makes a new exception whose message is the tag and whose inner exception is the
            // failure; Attach returns the failure itself, carrying a tag that TryExtract reads
            // back.
            var wrapped = failure.WrapGraphPing(reference, e);
            Assert.Equal(tag, wrapped.Message);
            Assert.Same(failure, wrapped.InnerException);

            Assert.Same(failure, failure.AttachGraphPing(reference, e));
            Assert.True(failure.TryExtractGraphPing(out var extracted));
            Assert.Equal(tag, extracted);
        }

        // An element outside the referenced graph gets no tag: GetTag and Wrap throw, Attach logs.
        [Fact]
        public void GraphPingsRefuseAnElementOutsideTheGraph()
        {
            var (@class, g, p, e) = ClassTree();
            // This reference stays at g's root, so e, which sits in p's child graph, is outside
            // it.
            var reference = @class.graphDefinitions[g];
            var failure = new Exception("boom");

            Assert.Throws<InvalidOperationException>(() => GraphPingUtility.GetTag(reference, e));
            Assert.Throws<InvalidOperationException>(() => failure.WrapGraphPing(reference, e));
            // A null reference gives a null tag rather than an exception.
            Assert.Null(GraphPingUtility.GetTag(null, e));

            // Attach doesn't throw here: it logs a warning and returns the failure with no tag to
            // extract.
            var warnings = ErrorLog(() => Assert.Same(failure, failure.AttachGraphPing(reference, e)));

            Assert.Contains("Failed to attach graph ping", warnings);
            Assert.False(failure.TryExtractGraphPing(out var tag));
            Assert.Null(tag);
        }

        // A reference only descends into a parent element of its own graph, and only roots with a
        // graph make references; both errors name the pointer.
        [Fact]
        public void GraphReferencesRefuseForeignElementsAndMissingGraphs() => WithObject(go =>
        {
            var (@class, g, p, e) = ClassTree();
            var reference = @class.graphDefinitions[g].ChildReference(p);
            var foreign = new TestParentElement();

            // foreign belongs to no graph of this reference, so descending fails; the error keeps
            // the reference as its pointer, and its message ends with the path, 'Graph > ' then p.
            var error = Assert.Throws<GraphPointerException>(() => reference.ChildReference(foreign));
            Assert.Same(reference, error.pointer);
            Assert.EndsWith($"\nGraph > {p}", error.Message);

            var component = go.AddComponent<TestGraphComponent>();
            // The component's nest has no graph, so no reference can be made from it.
            Assert.Throws<GraphPointerException>(() => GraphReference.New(component, true));
        });

        private static (TestGraphAsset asset, TestElement quiet, TestParentElement parent, TestElement inner) Dispatch()
        {
            var asset = ScriptableObject.CreateInstance<TestGraphAsset>();
            // quiet has listening off, parent holds inner in its child graph, and both quiet and
            // parent sit in the asset's graph.
            var (quiet, parent, inner) = (new TestElement { listening = false }, new TestParentElement(), new TestElement());
            parent.child.items.Add(inner);
            asset.graph.items.Add(quiet);
            asset.graph.items.Add(parent);
            return (asset, quiet, parent, inner);
        }

        // Handlers of a graph and of its child graphs are triggered through a reference.
        [Fact]
        public void EventDispatchReachesHandlersAndChildGraphs()
        {
            var (asset, quiet, parent, inner) = Dispatch();

            // The arguments are a filter on hooks, the event argument, a filter on which elements'
            // child graphs to descend into, and the force flag, here off.
            asset.definition.TriggerEventHandler(hook => hook.id == BoltEvents.Custom, "hit", element => true, false);

            Assert.Empty(quiet.received);
            // parent is triggered through the asset's root reference and inner through a child
            // reference into parent.child whose path is parent's GUID; quiet, not listening,
            // received nothing.
            var (outer, args) = Assert.Single(parent.received);
            Assert.Equal("hit", args);
            Assert.Same(asset.graph, outer.graph);
            var (reference, innerArgs) = Assert.Single(inner.received);
            Assert.Equal("hit", innerArgs);
            Assert.Same(parent.child, reference.graph);
            Assert.Equal(new[] { parent.guid }, reference.parentElementGuids);
        }

        // Force skips the listening check; the predicate, recurse and the argument type filter.
        [Fact]
        public void EventDispatchFilters()
        {
            var (asset, quiet, parent, inner) = Dispatch();

            // Trace: the hook filter rejecting everything stops 'none'; 5, not a string, is
            // filtered out by argument type; 'forced' passes the null hook filter and reaches
            // quiet despite listening off, and parent, but not inner, since the child graph filter
            // rejects every element.
            asset.definition.TriggerEventHandler(hook => false, "none", element => true, true);
            asset.definition.TriggerEventHandler(null, 5, element => true, true);
            asset.definition.TriggerEventHandler(null, "forced", element => false, true);

            Assert.Equal("forced", Assert.Single(quiet.received).args);
            Assert.Equal("forced", Assert.Single(parent.received).args);
            Assert.Empty(inner.received);
        }

        // The class graph, class and class reference of a graph nested two levels down.
        [Fact]
        public void ClassGraphLookupClimbsEmbeddedGraphs()
        {
            var (@class, g, p, e) = ClassTree();
            var deeper = new TestParentElement();
            // deeper sits in p's child graph, two levels below g.
            p.child.items.Add(deeper);

            Assert.Same(g, deeper.child.GetClassGraph());
            Assert.Same(@class, deeper.child.GetClass());
            var reference = deeper.child.GetClassReference();
            Assert.Same(deeper.child, reference.graph);
            Assert.Same(@class, reference.definition);
            // The reference to deeper's child graph starts at the class and records the path p
            // then deeper.
            Assert.Equal(new[] { p.guid, deeper.guid }, reference.parentElementGuids);
        }

        // A class graph outside a class, or an embedded graph whose parent has no graph, has none.
        [Fact]
        public void ClassGraphLookupFailsWithoutAClass()
        {
            var loose = new TestClassGraph();
            var orphan = new TestParentElement();

            // The OrDefault forms return null where the plain forms throw
            // InvalidOperationException.
            Assert.Null(loose.GetClassGraphOrDefault());
            Assert.Null(orphan.child.GetClassOrDefault());
            Assert.Null(orphan.child.GetClassReferenceOrDefault());
            Assert.Throws<InvalidOperationException>(() => loose.GetClass());
            Assert.Throws<InvalidOperationException>(() => orphan.child.GetClassReference());
        }

        // A new asset references its graph and forwards the graph's changes;
        // another graph rebuilds the reference and moves the forwarding.
        [Fact]
        public void GraphAssetReferencesItsGraph()
        {
            var asset = ScriptableObject.CreateInstance<TestGraphAsset>();
            var changes = new List<(object sender, string name)>();
            // Each change is recorded with its sender, telling forwarded graph changes from the
            // asset's own.
            asset.PropertyChanged += (sender, args) => changes.Add((sender, args.PropertyName));
            var first = asset.graph;

            Assert.Same(first, asset.definition.graph);
            Assert.Same(asset, asset.definition.root);
            // Recorded as sent by the graph itself, first, not by the asset.
            first.RaisePropertyChanged("a");

            var next = new TestGraph();
            asset.graph = next;
            var definition = asset.definition;
            // Assigning the graph already held changes nothing: no second 'graph' entry and the
            // same definition object.
            asset.graph = next;
            // first is no longer forwarded, so 'b' is missing from the list, while next's 'c'
            // comes through.
            first.RaisePropertyChanged("b");
            next.RaisePropertyChanged("c");

            Assert.Same(next, definition.graph);
            Assert.Same(definition, asset.definition);
            Assert.Equal(new[] { ((object)first, "a"), (asset, "graph"), (next, "c") }, changes);
            // The asset refuses to hold no graph.
            Assert.Throws<InvalidOperationException>(() => asset.graph = null);
        }

        // The component instantiates the graph of its nest, from the asset or
        // embedded, and releases it when destroyed.
        [Fact]
        public void GraphComponentInstantiatesItsGraph() => WithObject(go =>
        {
            var asset = ScriptableObject.CreateInstance<TestGraphAsset>();
            var embed = new TestGraph();
            var component = go.AddComponent<TestGraphComponent>();

            // Setting the nest's asset instantiates the asset's graph for the component at once.
            component.nest.asset = asset;

            var fromAsset = Assert.Single(asset.graph.instances);
            Assert.Same(component.instance, fromAsset);
            Assert.Same(component, fromAsset.instance);
            Assert.Equal(new[] { fromAsset }, GraphInstances.Of(asset.graph));

            // The instance keeps the graph it was made for, even once the asset holds another.
            var swapped = asset.graph;
            // The asset gets a new graph, then the nest switches to the embedded one; the instance
            // made for swapped is released from swapped, and embed gains one.
            asset.graph = new TestGraph();
            component.nest.source = GraphSource.Embed;
            component.nest.embed = embed;

            Assert.Empty(swapped.instances);
            Assert.Same(embed, Assert.Single(embed.instances).graph);

            // A nest set before Awake is instantiated once, on Awake.
            var preset = go.AddComponent<PresetGraphComponent>();
            Assert.Single(preset.preset.instances);

            // Destroying the GameObject releases the instances of both components, and the first
            // then reports it is no longer instantiated.
            UnityObject.Destroy(go);

            Assert.Empty(preset.preset.instances);
            Assert.Empty(embed.instances);
            Assert.Empty(GraphInstances.Of(embed));
            Assert.False(component.isInstantiated);
        });

        // Lifecycle hooks reach the bus keyed by the component, and a
        // class behaviour graph is active while the component is enabled.
        [Fact]
        public void EventGraphComponentRaisesHooksAndActivatesItsGraph() => WithObject(go =>
        {
            var graph = new TestClassGraph();
            var component = go.AddComponent<TestEventGraphComponent>();
            component.nest.source = GraphSource.Embed;
            component.nest.embed = graph;
            // The nest was set after AddComponent; after a disable and an enable the embedded
            // class graph has one instance, and it is active.
            go.SendMessage("OnDisable");
            go.SendMessage("OnEnable");
            var instance = Assert.Single(graph.instances);
            Assert.Equal(new[] { instance }, graph.active);
            var heard = new List<string>();
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.Start, component), args => heard.Add("Start"));
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.Update, component), args => heard.Add("Update"));
            // Records how many instances are active at the moment OnDisable reaches the bus.
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.OnDisable, component), args => heard.Add($"OnDisable {graph.active.Count}"));
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.OnDestroy, component), args => heard.Add("OnDestroy"));

            go.SendMessage("Start");
            go.SendMessage("Update");
            // Destroying go raises OnDisable while the graph is still active ('OnDisable 1') and
            // then OnDestroy; afterwards the graph has no active instances and none at all.
            UnityObject.Destroy(go);

            Assert.Equal(new[] { "Start", "Update", "OnDisable 1", "OnDestroy" }, heard);
            Assert.Empty(graph.active);
            Assert.Empty(graph.instances);
        });
    }
}

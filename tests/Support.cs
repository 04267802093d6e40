using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ludiq;
using Ludiq.Bolt;
using UnityEngine;
using Xunit;

// The plug-in keeps global state (event bus, shell registry, runtime mode binding, singletons).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ludiq.Bolt.Tests
{
    /// <summary>
    /// A small graph as the plug-in's callers supply them: one element collection, data made by
    /// GraphData, and a record of the instances handed to it.
    /// </summary>
    public class TestGraph : IGraph
    {
        public TestGraph()
        {
            items = new GraphElementCollection<IGraphElement>(this);
            elements = new GraphElementMergedCollection();
            elements.Include(items);
        }

        public readonly GraphElementCollection<IGraphElement> items;

        public Guid guid { get; set; } = Guid.NewGuid();

        public GraphElementMergedCollection elements { get; }

        public readonly List<GraphReference> instances = new List<GraphReference>();

        public bool disposed;

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public IGraphData CreateData() => new GraphData<TestGraph>(this);

        public void Instantiate(GraphReference instance) => instances.Add(instance);

        public void Uninstantiate(GraphReference instance) => instances.Remove(instance);

        public void Dispose() => disposed = true;
    }

    /// <summary>
    /// A graph embedded in a parent element of another graph.
    /// </summary>
    public sealed class TestEmbedGraph : TestGraph, IEmbedGraph
    {
        public IGraphParentElement parentElement { get; set; }
    }

    /// <summary>
    /// A class graph that is a behaviour graph (activated per reference) and an invokable graph.
    /// </summary>
    public sealed class TestClassGraph : TestGraph, IBoltClassBehaviourGraph, IInvokableBoltClassGraph
    {
        public string name { get; set; } = "Graph";

        public bool isPublic => true;

        public bool isModular { get; set; }

        public bool createInstanceOnClass { get; set; } = true;

        public bool IsDisposed => disposed;

        public int prewarms;

        public readonly HashSet<GraphReference> active = new HashSet<GraphReference>();

        public BoltClass parent { get; private set; }

        BoltType ICollectionChild<BoltType>.parent
        {
            get => parent;
            set => parent = (BoltClass)value;
        }

        void INotifiedCollectionChild<BoltType>.BeforeAdd(BoltType type) { }
        void INotifiedCollectionChild<BoltType>.AfterAdd(BoltType type) { }
        void INotifiedCollectionChild<BoltType>.BeforeRemove(BoltType type) { }
        void INotifiedCollectionChild<BoltType>.AfterRemove(BoltType type) { }

        public void Prewarm() => prewarms++;

        public void Activate(GraphReference reference) => active.Add(reference);

        public void Deactivate(GraphReference reference) => active.Remove(reference);

        public bool IsActive(GraphReference reference) => active.Contains(reference);

        public object Invoke(GraphReference reference, params object[] args) => $"{name}({string.Join(", ", args)}) on {reference.instance}";

        public override string ToString() => name;
    }

    /// <summary>
    /// A graph element that handles string events and can refuse to be added.
    /// </summary>
    public class TestElement : GraphElement<IGraph>, IGraphEventHandler<string>
    {
        public int order;

        public bool dependenciesMet = true;

        public bool listening = true;

        public readonly List<(GraphReference reference, string args)> received = new List<(GraphReference, string)>();

        public override int dependencyOrder => order;

        public override bool HandleDependencies() => dependenciesMet;

        public EventHook GetHook(GraphReference reference) => new EventHook(BoltEvents.Custom, reference.instance);

        public bool IsListening(GraphReference reference) => listening;

        public void Invoke(GraphReference reference, string args) => received.Add((reference, args));
    }

    /// <summary>
    /// A graph element that holds an embedded child graph.
    /// </summary>
    public sealed class TestParentElement : TestElement, IGraphParentElement
    {
        public TestParentElement()
        {
            child = new TestEmbedGraph { parentElement = this };
        }

        public TestEmbedGraph child;

        public IGraph childGraph => child;

        public bool isSerializationRoot => false;

        public UnityEngine.Object serializedObject => null;

        public IGraph parentGraph => graph;
    }

    /// <summary>
    /// What the code generator writes for <see cref="TestClasses.NewClass"/>: member 0 is the
    /// "score" variable, 1 the "Scored" event, 2 a behaviour that can be switched on and off.
    /// </summary>
    public sealed class TestGenerated : GeneratedComponent
    {
        public TestGenerated(BoltComponent shell) : base(shell) { }

        public int score;

        public bool behaviourActive;

        public int activations;

        public int deactivations;

        public readonly List<object[]> scored = new List<object[]>();

        public override void Bind()
        {
            BindMember(TestClasses.ScoreGuid, 0);
            BindMember(TestClasses.ScoredGuid, 1);
            score = BindVariable<int>(TestClasses.ScoreGuid);
        }

        public void Schedule(MonoBehaviour runner, Coroutine coroutine) => ScheduleCoroutineAutoStop(runner, coroutine);

        protected override void ActivateImplementation() => activations++;

        protected override void DeactivateImplementation() => deactivations++;

        public override object Get(int member) => member == 0 ? score : base.Get(member);

        public override void Set(int member, object value)
        {
            if (member != 0) base.Set(member, value);
            score = (int)value;
        }

        public override object Invoke(int member, params object[] args)
        {
            if (member != 1) return base.Invoke(member, args);
            scored.Add(args);
            return args.Length;
        }

        public override void SetActive(int member, bool active)
        {
            if (member != 2) base.SetActive(member, active);
            behaviourActive = active;
        }

        public override bool IsActive(int member) => member == 2 ? behaviourActive : base.IsActive(member);
    }

    public static class TestClasses
    {
        public const string ScoreGuid = "0c4f3a3e-5b1a-4f6e-8d2c-7a9b1c2d3e01";
        public const string ScoredGuid = "0c4f3a3e-5b1a-4f6e-8d2c-7a9b1c2d3e02";

        /// <summary>
        /// A class with an int variable "score" (default 10) and an event "Scored(int points)",
        /// whose generated code is <see cref="TestGenerated"/> and up to date.
        /// </summary>
        public static BoltClass NewClass(BoltClassScope scope = BoltClassScope.Component)
        {
            var @class = ScriptableObject.CreateInstance<BoltClass>();
            @class.name = "Scorer";
            @class.scope = scope;
            var score = new BoltClassVariable { guid = Guid.Parse(ScoreGuid), name = "score", type = typeof(int) };
            score.defaultValue = 10;
            @class.variables.Add(score);
            var scored = new BoltClassEvent { guid = Guid.Parse(ScoredGuid), name = "Scored" };
            scored.parameters.Add(new BoltClassEventParameter { name = "points", type = typeof(int) });
            @class.events.Add(scored);
            @class.generatedTypeName = typeof(TestGenerated).FullName;
            @class.liveVersionID = 1;
            @class.generatedVersionID = 1;
            return @class;
        }

        /// <summary>
        /// Runs the test body with a new game object, and destroys the object after.
        /// </summary>
        public static void WithObject(Action<GameObject> body)
        {
            var go = new GameObject("test");

            try
            {
                body(go);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>
        /// What the body logged as warnings, errors and exceptions (the error console).
        /// </summary>
        public static string ErrorLog(Action body)
        {
            var original = Console.Error;
            var log = new System.IO.StringWriter();
            Console.SetError(log);

            try
            {
                body();
            }
            finally
            {
                Console.SetError(original);
            }

            return log.ToString();
        }

        /// <summary>
        /// Runs the test body with the runtime mode binding set to Live, and puts it back after.
        /// </summary>
        public static void Live(Action body)
        {
            EditorRuntimeModeBinding.runtimeModeBinding = () => GlobalRuntimeMode.Live;

            try
            {
                body();
            }
            finally
            {
                EditorRuntimeModeBinding.runtimeModeBinding = null;
            }
        }
    }
}

/*
 * Tests how Bolt shells host a class: BoltComponent on game objects and BoltAsset on scriptable
 * objects. Each test builds a class with TestClasses.NewClass, attaches it, drives engine messages
 * through SendMessage or reflection, and checks the generated instance, the shell's trait and
 * data, and the BoltTypeShells registry. The event bus, the shell registry, Application.isPlaying
 * and the runtime mode binding are global. So tests reset what they change and destroy their
 * objects at the end, which leaves the registry empty for the next test. Live-mode tests run
 * inside TestClasses.Live, and the rest use the generated TestGenerated code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Ludiq.Bolt.Tests.TestClasses;

namespace Ludiq.Bolt.Tests
{
    /// <summary>
    /// What the code generator writes for an asset-scoped copy of the Scorer class.
    /// </summary>
    public sealed class ShellAssetGenerated : GeneratedAsset
    {
        public ShellAssetGenerated(BoltAsset shell) : base(shell) { }

        /// <summary>
        /// Filled by Bind from the variable with ScoreGuid; the asset test expects 10, the class
        /// default.
        /// </summary>
        public int score;

        /// <summary>
        /// Counts real deactivations; destroying the asset once leaves it at 1.
        /// </summary>
        public int deactivations;

        /// <summary>
        /// Binds only the variable value and calls no BindMember, so this generated asset maps no
        /// member luids.
        /// </summary>
        public override void Bind() => score = BindVariable<int>(TestClasses.ScoreGuid);

        protected override void DeactivateImplementation() => deactivations++;
    }

    /// <summary>
    /// A generated component added by code, with no class behind its shell.
    /// </summary>
    public sealed class ShellHelperGenerated : GeneratedComponent
    {
        /// <summary>
        /// Only hands the shell to the base, so its shell resolves no luids; asking for member 3
        /// reports "Missing member: 3".
        /// </summary>
        public ShellHelperGenerated(BoltComponent shell) : base(shell) { }
    }

    /// <summary>
    /// The singleton test shows Instance is made once and lives on a game object named "Bolt
    /// Singleton Container".
    /// </summary>
    public sealed class ShellSingletonGenerated : GeneratedSingletonComponent<ShellSingletonGenerated>
    {
        public ShellSingletonGenerated(BoltComponent shell) : base(shell) { }
    }

    /// <summary>
    /// Instance(scene) gives one object per scene, on a game object named "Bolt Scene Container".
    /// </summary>
    public sealed class ShellSceneGenerated : GeneratedSceneComponent<ShellSceneGenerated>
    {
        public ShellSceneGenerated(BoltComponent shell) : base(shell) { }
    }

    public class ShellTests
    {
        /// <summary>
        /// Finds the variable by name; First throws InvalidOperationException if the class has no
        /// "score".
        /// </summary>
        private static BoltClassVariable Score(BoltClass @class) => @class.variables.First(v => v.name == "score");

        /// <summary>
        /// Takes the first event; NewClass adds "Scored" first, so events appended later, such as
        /// "Said", never shift this result.
        /// </summary>
        private static BoltClassEvent Scored(BoltClass @class) => @class.events.First();

        /// <summary>
        /// Throws InvalidCastException when the shell has no TestGenerated, for example when it
        /// runs live or its version check failed.
        /// </summary>
        private static TestGenerated Generated(BoltComponent component) => (TestGenerated)((IBoltClassShell)component).data.generated;

        /// <summary>
        /// Sets the static play-mode flag to false for the body only; the finally puts it back to
        /// true even if an assert throws, so later tests still run in play mode.
        /// </summary>
        private static void AtEditTime(Action body)
        {
            Application.isPlaying = false;

            try
            {
                body();
            }
            finally
            {
                Application.isPlaying = true;
            }
        }

        /// <summary>
        /// Assert.Throws matches the exact type, so the outer exception must be exactly
        /// BoltApiException and its inner exactly TInner; the inner is returned so callers can
        /// check its message.
        /// </summary>
        private static TInner Fails<TInner>(Action call) where TInner : Exception
        {
            var error = Assert.Throws<BoltApiException>(call);
            return Assert.IsType<TInner>(error.InnerException);
        }

        [Fact]
        public void BoltComponent_RunsItsClassThroughTheEngineMessages()
        {
            var @class = TestClasses.NewClass();
            var go = new GameObject("Player");
            var component = go.AddBoltComponent(@class);
            IBoltClassShell shell = component;
            // Adding the component builds the generated instance at once, already active and
            // bound: score holds the variable default 10.
            var generated = Assert.IsType<TestGenerated>(shell.data.generated);
            Assert.Same(@class, component.type);
            Assert.True(shell.trait.isGenerated);
            Assert.True(generated.isActive);
            Assert.Equal(10, generated.score);
            Assert.Equal(new IBoltTypeShell[] { component }, BoltTypeShells.OfType(@class));

            var raised = new List<string>();
            // One bus handler per engine hook on this component records the hook's member name, so
            // the raised list shows which messages reached the bus and in what order.
            var hooks = new[] { UnityEvents.Start, UnityEvents.Update, UnityEvents.FixedUpdate, UnityEvents.LateUpdate, UnityEvents.OnDrawGizmos, UnityEvents.OnDrawGizmosSelected, UnityEvents.OnDisable, UnityEvents.OnEnable, UnityEvents.OnDestroy };

            foreach (var id in hooks)
            {
                EventBus.Add<EmptyEventArgs>(new EventHook(id, component), _ => raised.Add(id.memberName));
            }

            var animationEvent = new AnimationEvent();
            // Records "AnimationEvent" only if the same AnimationEvent object comes through the
            // bus.
            EventBus.Add<AnimationEvent>(new EventHook(UnityEvents.AnimationEvent, component), e => raised.Add(e == animationEvent ? "AnimationEvent" : "other"));
            EventBus.Add<string>(new EventHook(UnityEvents.UnityEvent, component), name => raised.Add("UnityEvent " + name));

            // OnDisable is sent last, so the generated instance should end up inactive with one
            // deactivation.
            foreach (var message in new[] { "Start", "Update", "FixedUpdate", "LateUpdate", "OnDrawGizmos", "OnDrawGizmosSelected", "OnDisable" })
            {
                go.SendMessage(message);
            }

            Assert.False(generated.isActive);
            Assert.Equal(1, generated.deactivations);
            // Adding the component counted one activation, so re-enabling makes two.
            go.SendMessage("OnEnable");
            Assert.Equal(2, generated.activations);
            component.InvokeAnimationEvent(animationEvent);
            component.InvokeUnityEvent("Jump");
            // Destroying runs OnDisable and OnDestroy, which shows in the tail of the expected
            // list and in the second deactivation.
            UnityEngine.Object.Destroy(go);

            // OnDisable appears twice: once from SendMessage and once from Destroy.
            Assert.Equal(new[] { "Start", "Update", "FixedUpdate", "LateUpdate", "OnDrawGizmos", "OnDrawGizmosSelected", "OnDisable", "OnEnable", "AnimationEvent", "UnityEvent Jump", "OnDisable", "OnDestroy" }, raised);
            Assert.Equal(2, generated.deactivations);
            Assert.Null(shell.data.generated);
            // After destruction the shell drops its generated instance, goes idle and leaves the
            // registry.
            Assert.True(shell.trait.isIdle);
            Assert.Empty(BoltTypeShells.OfType(@class));
        }

        [Fact]
        public void GeneratedVersionCheck_RefusesOutdatedGeneratedCode()
        {
            // Each tuple is generated version, live version and whether the generated code should
            // run: (0,0) and (1,2) are refused and (3,2) runs; NewClass itself uses 1 and 1, which
            // runs.
            foreach (var (generatedVersion, liveVersion, runs) in new[] { (0ul, 0ul, false), (1ul, 2ul, false), (3ul, 2ul, true) })
            {
                var @class = TestClasses.NewClass();
                @class.generatedVersionID = generatedVersion;
                @class.liveVersionID = liveVersion;
                var go = new GameObject("Player");
                BoltComponent component = null;

                // The lambda assigns the outer variable so the component built while the error
                // console is captured can be checked afterwards.
                var errors = ErrorLog(() => component = go.AddBoltComponent(@class));

                // A refused version still yields a component, but it holds no TestGenerated, is
                // not registered and logs both version numbers.
                Assert.Equal(runs, ((IBoltClassShell)component).data.generated is TestGenerated);
                Assert.Equal(runs, BoltTypeShells.OfType(@class).Contains(component));
                Assert.Equal(!runs, errors.Contains($"Generated Version: {generatedVersion}. Live Version: {liveVersion}"));
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void BoltComponentLookups_FindComponentsByClass()
        {
            var a = TestClasses.NewClass();
            var b = TestClasses.NewClass();
            var parent = new GameObject("Parent");
            var child = new GameObject("Child");
            child.transform.SetParent(parent.transform);
            var onParent = parent.AddBoltComponent(a);
            var onChild = child.AddBoltComponent(b);

            // Lookups match by class, not only by component type: the parent has a component of
            // class a, so asking for b returns null.
            Assert.Null(parent.GetBoltComponent(b));
            Assert.Same(onParent, parent.GetBoltComponent(a));
            Assert.Same(onChild, parent.GetBoltComponentInChildren(b));
            Assert.Same(onParent, child.GetBoltComponentInParent(a));
            // Get-or-add returns the existing component when the object already has one of that
            // class.
            Assert.Same(onChild, child.GetOrAddBoltComponent(b));

            // The a component sits on the parent, not the child, so get-or-add on the child adds a
            // new one.
            var added = child.GetOrAddBoltComponent(a);
            Assert.NotSame(onParent, added);
            Assert.Same(a, added.type);
            Assert.Equal(new[] { added }, child.GetBoltComponents(a));
            // Searching children lists the parent's component first; searching parents starts from
            // the child.
            Assert.Equal(new[] { onParent, added }, parent.GetBoltComponentsInChildren(a));
            Assert.Equal(new[] { added, onParent }, child.GetBoltComponentsInParent(a));

            var assetClass = TestClasses.NewClass(BoltClassScope.Asset);
            // An asset-scoped class is refused on a game object; the next line confirms nothing
            // was added.
            Assert.Throws<InvalidOperationException>(() => parent.AddBoltComponent(assetClass));
            Assert.Single(parent.GetComponents<BoltComponent>());
            UnityEngine.Object.Destroy(parent);
            // Destroying the parent also takes the child with it, so both components of class a
            // leave the registry.
            Assert.Empty(BoltTypeShells.OfType(a));
        }

        [Fact]
        public void BoltAsset_InstantiatesWhenEnabledAndDestroysWhenDisabled()
        {
            // Calls the asset's non-public OnEnable or OnDisable, with no arguments, by
            // reflection.
            void Send(BoltAsset target, string message) => typeof(BoltAsset).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

            var @class = TestClasses.NewClass(BoltClassScope.Asset);
            // Points the class at ShellAssetGenerated so the asset shell builds that type.
            @class.generatedTypeName = typeof(ShellAssetGenerated).FullName;
            var asset = ScriptableObject.CreateInstance<BoltAsset>();
            IBoltClassShell shell = asset;
            // Assigning the class to the trait builds the generated instance at once.
            shell.trait.@class = @class;
            Assert.IsType<ShellAssetGenerated>(shell.data.generated);
            var changes = 0;
            // Counts change notifications from the trait, which shows whether it still watches the
            // class.
            shell.trait.PropertyChanged += (sender, args) => changes++;

            // While disabled, the asset drops its instance and renaming the class raises no
            // notification.
            Send(asset, "OnDisable");
            Assert.Null(shell.data.generated);
            Assert.False(shell.data.isAlive);
            @class.name = "Asleep";
            Assert.Equal(0, changes);

            // After re-enabling and deserializing, one rename gives exactly one notification, and
            // the asset is rebuilt and registered again.
            Send(asset, "OnEnable");
            ((ISerializationCallbackReceiver)shell.trait).OnAfterDeserialize();
            @class.name = "Awake";
            Assert.Equal(1, changes);
            var generated = Assert.IsType<ShellAssetGenerated>(shell.data.generated);
            Assert.True(generated.isActive);
            Assert.Equal(10, generated.score);
            Assert.Same(asset, generated.shell);
            Assert.Equal(new IBoltTypeShell[] { asset }, BoltTypeShells.OfType(@class));

            // Destroying the asset deactivates the instance once, clears it and empties the
            // registry.
            UnityEngine.Object.Destroy(asset);
            Assert.False(generated.isActive);
            Assert.Equal(1, generated.deactivations);
            Assert.Null(shell.data.generated);
            Assert.Empty(BoltTypeShells.OfType(@class));
        }

        [Fact]
        public void ScriptingApi_ReachesTheGeneratedClassByNameGuidAndLuid()
        {
            var go = new GameObject("Player");
            var component = go.AddBoltComponent(TestClasses.NewClass());
            var generated = Generated(component);

            // The luids come from TestGenerated.Bind, which maps score to 0 and Scored to 1.
            Assert.Equal(0, component.GetMemberID("score").luid);
            Assert.Equal(1, component.GetMemberID(Guid.Parse(TestClasses.ScoredGuid)).luid);
            Assert.Equal(10, component.Get<int>("score"));
            component.Set(Guid.Parse(TestClasses.ScoreGuid), 25);
            Assert.Equal(25, generated.score);
            // Member 1 is the event; TestGenerated.Invoke returns the argument count, here 1 for
            // the single argument 5.
            Assert.Equal(1, component.Invoke<int>(1, 5));
            component.Invoke("Scored", 7);
            Assert.Equal(new[] { new object[] { 5 }, new object[] { 7 } }, generated.scored);

            // Member 2 is the switchable behaviour, and Toggle returns the new state: on to off
            // gives false, and off to on gives true.
            component.Activate(2);
            Assert.True(component.IsActive(2));
            Assert.False(component.Toggle(2));
            Assert.False(generated.behaviourActive);
            Assert.True(component.Toggle(2));
            component.Deactivate(2);
            Assert.False(generated.behaviourActive);

            // An unknown name comes back as a BoltApiException wrapping another BoltApiException
            // that quotes the name.
            Assert.Contains("'missing'", Fails<BoltApiException>(() => component.Get<int>("missing")).Message);
            // TestGenerated.Get handles only luid 0, so luid 2 falls to the base and reports it
            // missing.
            Assert.Equal("Missing member: 2", Fails<BoltApiException>(() => component.Get<int>(2)).Message);
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void LiveBinding_RunsTheShellThroughMembersAndGraphs()
        {
            // The runtime mode is Live, so the shell runs its class through graphs and members
            // instead of generated code.
            TestClasses.Live(() =>
            {
                var @class = TestClasses.NewClass();
                var graph = new TestClassGraph { name = "Move" };
                @class.graphs.Add(graph);
                // "Jump" is not instantiated on the class, yet the Invoke below still reaches it.
                @class.graphs.Add(new TestClassGraph { name = "Jump", createInstanceOnClass = false });
                var go = new GameObject("Player");
                var component = go.AddBoltComponent(@class);
                IBoltClassShell shell = component;

                Assert.True(shell.trait.isLive);
                Assert.Null(shell.data.generated);
                Assert.Null(component.AsGenerated<TestGenerated>());
                Assert.Throws<InvalidOperationException>(() => component.ToGenerated<TestGenerated>());
                // The "Move" graph holds exactly one instance, whose instance is the component,
                // and it starts active.
                var instance = Assert.Single(graph.instances);
                Assert.Same(component, instance.instance);
                Assert.Contains(instance, graph.active);

                Assert.Equal(10, component.Get<int>("score"));
                component.Set("score", 4);
                Assert.Equal(4, component.Get<int>(Guid.Parse(TestClasses.ScoreGuid)));
                // TestClassGraph.Invoke formats the graph name, its arguments and the reference's
                // instance, which is the component.
                Assert.Equal($"Move(1, 2) on {component}", component.Invoke<string>("Move", 1, 2));
                Assert.Equal($"Jump(3) on {component}", component.Invoke<string>("Jump", 3));
                // Toggling the active "Move" graph turns it off and returns false; the graph's
                // guid then reports it inactive.
                Assert.False(component.Toggle("Move"));
                Assert.False(component.IsActive(graph.guid));
                component.Activate("Move");
                Assert.Contains(instance, graph.active);

                // Destroying the shell uninstantiates and deactivates every graph reference.
                UnityEngine.Object.Destroy(go);
                Assert.Empty(graph.instances);
                Assert.Empty(graph.active);
            });
        }

        [Fact]
        public void LiveApiFailures_ComeBackAsBoltApiExceptionsWithTheirCause()
        {
            TestClasses.Live(() =>
            {
                var @class = TestClasses.NewClass();
                var go = new GameObject("Player");
                var component = go.AddBoltComponent(@class);
                var calls = 0;
                ((IBoltClassShell)component).trait.AddEventHandler(Scored(@class), _ => calls++);

                // Names are matched as written: "jump" differs from the graph name "Jump" and is
                // not found.
                Assert.Contains("no member with name 'jump'", Fails<BoltApiException>(() => component.Get<int>("jump")).Message);
                Assert.Contains("Expected a", Fails<BoltApiException>(() => component.Get<int>("Scored")).Message);
                // Luid 0 is refused in live mode, which only addresses members by GUID or name.
                Assert.Contains("GUID or name", Fails<BoltApiException>(() => component.Get<int>(0)).Message);
                Assert.Contains("graph or event", Fails<BoltApiException>(() => component.Invoke("score")).Message);
                // A wrong value type comes back wrapped: an ArgumentException for a variable, an
                // InvalidOperationException for event arguments.
                Fails<ArgumentException>(() => component.Set("score", "four"));
                Fails<InvalidOperationException>(() => component.Invoke("Scored", "three"));
                // The failed event call never reached the handler.
                Assert.Equal(0, calls);

                Assert.Equal("Events do not support return values.", Fails<BoltApiException>(() => component.Invoke<int>("Scored", 3)).Message);
                UnityEngine.Object.Destroy(go);
            });
        }

        [Fact]
        public void Variables_OverrideAtEditTimeAndHoldTransientValuesAtPlayTime()
        {
            var @class = TestClasses.NewClass();
            var score = Score(@class);
            var go = new GameObject("Player");
            var trait = ((IBoltClassShell)go.AddBoltComponent(@class)).trait;

            // At edit time SetVariable stores an override on the shell.
            AtEditTime(() => trait.SetVariable(score, 25));
            Assert.True(trait.HasVariableOverride(score));
            Assert.Equal(25, trait.GetVariable(score));

            // At play time SetVariable writes a transient value; the override stays 25, and
            // edit-time reads still see it.
            trait.SetVariable(score, 30);
            Assert.Equal(30, trait.GetVariable(score));
            Assert.Equal(25, trait.GetVariableOverride(score));
            AtEditTime(() => Assert.Equal(25, trait.GetVariable(score)));
            // A string is refused for the int variable and the transient value stays 30.
            Assert.Throws<ArgumentException>(() => trait.SetVariable(score, "thirty"));
            Assert.Equal(30, trait.GetTransientVariable(score));
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void VariableOverrides_RefuseWrongTypesAndAreDroppedWhenTheyNoLongerFit()
        {
            var @class = TestClasses.NewClass();
            var score = Score(@class);
            // A second variable with default 3 lets the test drop one override while another
            // stays.
            var lives = new BoltClassVariable { name = "lives", type = typeof(int) };
            lives.defaultValue = 3;
            @class.variables.Add(lives);
            var go = new GameObject("Player");
            var trait = ((IBoltClassShell)go.AddBoltComponent(@class)).trait;

            AtEditTime(() =>
            {
                trait.SetVariableOverride(score, 25);
                trait.SetVariableOverride(lives, 5);
                // Both a string and null are refused for an int override, and the stored 25 is
                // kept.
                Assert.Throws<ArgumentException>(() => trait.SetVariableOverride(score, "25"));
                Assert.Throws<ArgumentException>(() => trait.SetVariableOverride(score, null));
                Assert.Equal(25, trait.GetVariableOverride(score));

                // Once lives is not overridable, reads give its default 3 although 5 is stored,
                // and validation then deletes the stored value.
                lives.isOverridable = false;
                Assert.Equal(3, trait.GetVariableOverride(lives));
                trait.ValidateVariableOverrides();
                Assert.False(trait.HasVariableOverride(lives));
                Assert.True(trait.HasVariableOverride(score));

                // Changing the variable's type to string makes the stored int override unfit, so
                // validation drops it.
                score.type = typeof(string);
                trait.ValidateVariableOverrides();
                Assert.False(trait.HasVariableOverride(score));
            });
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void ClassEvents_ReachTheHandlersAddedToTheShell()
        {
            TestClasses.Live(() =>
            {
                var @class = TestClasses.NewClass();
                var go = new GameObject("Player");
                var component = go.AddBoltComponent(@class);
                var trait = ((IBoltClassShell)component).trait;
                var received = new List<object[]>();
                BoltClassEventHandler handler = args => received.Add(args);

                trait.AddEventHandler(Scored(@class), handler);
                component.Invoke("Scored", 3);
                trait.RemoveEventHandler(Scored(@class), handler);
                component.Invoke("Scored", 4);

                // Only the call made while the handler was attached reaches it, with argument 3.
                Assert.Equal(new object[] { 3 }, Assert.Single(received));
                UnityEngine.Object.Destroy(go);
            });
        }

        [Fact]
        public void InvokeEvent_ChecksArgumentCountAndTypes()
        {
            var @class = TestClasses.NewClass();
            var said = new BoltClassEvent { name = "Said" };
            said.parameters.Add(new BoltClassEventParameter { name = "text", type = typeof(string) });
            @class.events.Add(said);
            var go = new GameObject("Player");
            var trait = ((IBoltClassShell)go.AddBoltComponent(@class)).trait;
            var calls = 0;
            trait.AddEventHandler(Scored(@class), _ => calls++);
            // This handler adds 10 only when it receives null, so the total shows which calls got
            // through.
            trait.AddEventHandler(said, args => calls += args[0] == null ? 10 : 0);

            // Too few or too many arguments, a string, or null for the int parameter are all
            // refused before any handler runs.
            Assert.Contains("count", Assert.Throws<InvalidOperationException>(() => trait.InvokeEvent(Scored(@class), new object[0])).Message);
            Assert.Contains("count", Assert.Throws<InvalidOperationException>(() => trait.InvokeEvent(Scored(@class), new object[] { 1, 2 })).Message);
            Assert.Contains("received System.String", Assert.Throws<InvalidOperationException>(() => trait.InvokeEvent(Scored(@class), new object[] { "1" })).Message);
            Assert.Contains("received null", Assert.Throws<InvalidOperationException>(() => trait.InvokeEvent(Scored(@class), new object[] { null })).Message);
            Assert.Equal(0, calls);

            trait.InvokeEvent(Scored(@class), new object[] { 1 });
            // Null is accepted for the string parameter, so 11 = 1 from Scored plus 10 from Said.
            trait.InvokeEvent(said, new object[] { null });
            Assert.Equal(11, calls);
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void GeneratedClasses_BindFromOverridesAndAreFoundOnTheGameObject()
        {
            var @class = TestClasses.NewClass();
            var go = new GameObject("Player");
            var component = go.AddBoltComponent(@class);
            // Stores 42 as an edit-time override for the rebind below to read.
            AtEditTime(() => ((IBoltClassShell)component).trait.SetVariable(Score(@class), 42));

            // The shell wakes again (as after a reload) and binds its generated class anew.
            go.SendMessage("OnDisable");
            // Awake rebinds the generated instance, so score takes the override 42 instead of the
            // default 10.
            go.SendMessage("OnDestroy");
            go.SendMessage("Awake");
            go.SendMessage("OnEnable");
            var generated = Generated(component);
            Assert.Equal(42, generated.score);
            Assert.Equal(1, generated.GetMemberLuid(Guid.Parse(TestClasses.ScoredGuid)));

            // The helper is active at once and shares the game object with the class's generated
            // instance.
            var helper = go.AddGeneratedComponent<ShellHelperGenerated>();
            Assert.True(helper.isActive);
            Assert.Equal("Missing member: 3", Fails<BoltApiException>(() => helper.shell.Get<int>(3)).Message);
            Assert.Same(go, helper.gameObject);
            Assert.Same(helper, go.GetGeneratedComponent<ShellHelperGenerated>());
            // Generated lookups see every generated component on the same game object, in either
            // direction.
            Assert.Same(helper, generated.GetGeneratedComponent<ShellHelperGenerated>());
            Assert.Same(generated, helper.GetGeneratedComponent<TestGenerated>());
            Assert.Same(generated, component.ToGenerated<TestGenerated>());
            // AsGenerated returns null when the component's generated type differs from the one
            // asked for.
            Assert.Null(component.AsGenerated<ShellHelperGenerated>());
            UnityEngine.Object.Destroy(go);
            // Destroying the game object deactivates the helper too.
            Assert.False(helper.isActive);
        }

        [Fact]
        public void GeneratedClass_KeepsItsActivationStateAndRefusesUnknownMembers()
        {
            var go = new GameObject("Player");
            var generated = Generated(go.AddBoltComponent(TestClasses.NewClass()));

            // The instance is already active from creation, so Activate adds nothing: activations
            // stays 1.
            generated.Activate();
            Assert.Equal(1, generated.activations);
            // Toggle deactivates once; the later Deactivate on an inactive instance leaves
            // deactivations at 1, and SetActive(true) makes activations 2.
            generated.Toggle();
            Assert.False(generated.isActive);
            generated.Deactivate();
            Assert.Equal(1, generated.deactivations);
            generated.SetActive(true);
            Assert.True(generated.isActive);
            Assert.Equal(2, generated.activations);

            // An unknown GUID and luid 9 are both refused with BoltApiException.
            Assert.Throws<BoltApiException>(() => generated.GetMemberLuid(Guid.NewGuid()));
            Assert.Equal("Missing member: 9", Assert.Throws<BoltApiException>(() => generated.Invoke(9)).Message);
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void GeneratedClass_StopsItsScheduledCoroutinesWhenItDeactivates()
        {
            var stopped = false;

            // stopped turns true only when the iterator's finally block runs, when the routine is
            // stopped before it resumes.
            IEnumerator Routine()
            {
                try
                {
                    yield return null;
                }
                finally
                {
                    stopped = true;
                }
            }

            var go = new GameObject("Player");
            var component = go.AddBoltComponent(TestClasses.NewClass());
            // Hands the running coroutine to the generated instance so it is stopped when the
            // instance deactivates.
            Generated(component).Schedule(component, component.StartCoroutine(Routine()));
            Assert.False(stopped);

            // Disabling deactivates the instance, which stops the routine and runs its finally.
            go.SendMessage("OnDisable");
            Assert.True(stopped);
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void Singletons_AreMadeOnceOverallOrOncePerScene()
        {
            // Repeated reads give the same singleton, alone on its container object.
            var one = ShellSingletonGenerated.Instance;
            Assert.Same(one, ShellSingletonGenerated.Instance);
            Assert.Equal("Bolt Singleton Container", one.gameObject.name);
            Assert.Single(one.gameObject.GetGeneratedComponents<ShellSingletonGenerated>());

            var @class = TestClasses.NewClass(BoltClassScope.Singleton);
            // A singleton-scoped class gets one shell, made once, on the same container object as
            // the generated singleton.
            var instance = BoltSingletonContainer.GetInstance(@class);
            Assert.Same(@class, instance.type);
            Assert.Same(instance, BoltSingletonContainer.GetInstance(@class));
            Assert.Same(one.gameObject, instance.gameObject);
            UnityEngine.Object.Destroy(instance);

            var main = SceneManager.GetActiveScene();
            var second = SceneManager.CreateScene("Second");
            // Each scene gets its own instance, built once and tied to that scene.
            var inMain = ShellSceneGenerated.Instance(main);
            var inSecond = ShellSceneGenerated.Instance(second);
            Assert.NotSame(inMain, inSecond);
            Assert.Same(inSecond, ShellSceneGenerated.Instance(second));
            Assert.Equal(main, inMain.scene);
            Assert.Equal(second, inSecond.scene);
            Assert.Equal("Bolt Scene Container", inSecond.gameObject.name);
        }
    }
}

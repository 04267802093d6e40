/*
 * Binds one shell object to a class definition and runs that class for the shell, either as live
 * graph instances or as an instance of its generated code, chosen from the global editor runtime
 * mode when instantiating. Runtime state (alive flag, effective mode, live data, generated object)
 * lives on the shell's data object, while the class reference and the per-shell variable overrides
 * are the fields serialized here. Initialize marks the shell alive, watches the class and
 * instantiates. Assigning a new class, or a class property change in live mode, tears down,
 * validates and rebuilds, and Dispose reverses all of it. Public API calls resolve members by
 * GUID, name or LUID and dispatch to the graphs, events and variables in live mode or to the
 * generated object in generated mode, and graph roots are serialized as graph GUID strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

using UnityObject = UnityEngine.Object;

namespace Ludiq.Bolt
{
    [RenamedFrom("Ludiq.Bolt.ClassHost")]
    [RenamedFrom("Ludiq.Bolt.BoltClassHost")]
    public class BoltClassShellTrait : ISerializationCallbackReceiver, INotifyPropertyChanged, IGraphRootSerializer, IDisposable, IBoltClassShellApi, IBoltTypeShellApi
    {
        /// <summary>
        /// Creates the override store and a read-only view wrapping that same dictionary, so later
        /// Set or Clear calls show through variableOverrides without copying.
        /// </summary>
        public BoltClassShellTrait()
        {
            _variableOverrides = new Dictionary<Guid, object>();
            variableOverrides = new ReadOnlyDictionary<Guid, object>(_variableOverrides);
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Subscribes to the class restored by deserialization so its property changes keep
        /// reaching this shell; nothing is instantiated here, which waits for Initialize or
        /// OnAfterInstanceDependenciesDeserialized.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            StartWatchingClass();
        }

        public override string ToString()
        {
            // Gives text such as "BoltClassShellTrait[<shell text>]#<hash code>", and falls back
            // to the default object text inside the brackets when no shell is set.
            return $"{nameof(BoltClassShellTrait)}[{shell?.ToString() ?? base.ToString()}]#{GetHashCode()}";
        }

        #region ClassInstance

        [DoNotSerialize]
        public IBoltClassShell shell
        {
            get => _shell;
            set => _shell = value;
        }

        /// <summary>
        /// Every runtime property below reads through shell.data, so the shell must be assigned
        /// first; with a null shell these accessors throw a NullReferenceException.
        /// </summary>
        [DoNotSerialize]
        private BoltClassShellData data => shell.data;

        [DoNotSerialize]
        private BoltClassShellLiveData live
        {
            // Live data is kept on the shell's data object, not on a field of this trait, and is
            // null until EnsureLiveDataExists creates it.
            get => data.live;
            set => data.live = value;
        }

        [DoNotSerialize]
        private IGeneratedClass generated
        {
            get => data.generated;
            set => data.generated = value;
        }

        [SerializeAs("shell")]
        [UnityEngine.Serialization.FormerlySerializedAs("_instance")]
        [UnityEngine.Serialization.FormerlySerializedAs("instance")]
        private IBoltClassShell _shell;

        /// <summary>
        /// Events are hooked by both an id and the shell, so only listeners registered for this
        /// shell receive them.
        /// </summary>
        private EventHook CreateEventHook(EventHookID id)
        {
            return new EventHook(id, shell);
        }

        protected void InvokeEvent(EventHookID id)
        {
            // Events that carry no payload are sent with a default EmptyEventArgs value.
            EventBus.Invoke(CreateEventHook(id), default(EmptyEventArgs));
        }

        protected void InvokeEvent<TArgs>(EventHookID id, TArgs args)
        {
            EventBus.Invoke<TArgs>(CreateEventHook(id), args);
        }

        #endregion

        #region Class

        [DoNotSerialize]
        public BoltClass @class
        {
            get => _class;
            set
            {
                // Assigning the same class again returns early, which avoids tearing down and
                // rebuilding running instances for no change.
                if (value == @class) return;
                OnClassChanging();
                _class = value;
                OnClassChanged();
            }
        }

        [SerializeAs("class")]
        [UnityEngine.Serialization.FormerlySerializedAs("_definition")]
        [UnityEngine.Serialization.FormerlySerializedAs("definition")]
        private BoltClass _class;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Guard shared by the graph, variable and event checks; it throws
        /// InvalidOperationException rather than the BoltApiException used by the public API.
        /// </summary>
        private void EnsureHasClass()
        {
            if (@class == null)
            {
                throw new InvalidOperationException($"Class shell {this} is missing an associated class.");
            }
        }

        private void StartWatchingClass()
        {
            if (@class != null)
            {
                // Taken off first, so watching again after Dispose or a second load subscribes once.
                @class.PropertyChanged -= OnClassPropertyChanged;
                @class.PropertyChanged += OnClassPropertyChanged;
            }
        }

        private void StopWatchingClass()
        {
            if (@class != null)
            {
                @class.PropertyChanged -= OnClassPropertyChanged;
            }
        }

        private void Validate()
        {
            if (isLive)
            {
                ValidateVariableOverrides();
                ValidateTransientVariables();
            }
        }

        /// <summary>
        /// Runs while _class still holds the old class, so unsubscribing and uninstantiating act on
        /// the old definition before the field changes.
        /// </summary>
        private void OnClassChanging()
        {
            StopWatchingClass();
            Uninstantiate();
        }

        private void OnClassChanged()
        {
            Validate();

            if (data.isAlive)
            {
                Instantiate();
            }

            OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(@class)));

            StartWatchingClass();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// Forwards every class property change to this shell's listeners, with the class kept as
        /// sender. In live mode it first rebuilds the graph instances and revalidates variables so
        /// they match the changed definition.
        /// </summary>
        private void OnClassPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (ClassPropertyChangeRequiresReinstantiation(sender, args))
            {
                // Captured before teardown because isInstantiated turns false once Uninstantiate
                // runs, and only what was running before is rebuilt.
                var wasInstantiated = isInstantiated;

                if (wasInstantiated)
                {
                    Uninstantiate();
                }

                Validate();

                if (wasInstantiated)
                {
                    Instantiate();
                }
            }

            OnPropertyChanged(sender, args);
        }

        /// <summary>
        /// Returns true only in live mode; generated and idle shells just forward the notification.
        /// </summary>
        private bool ClassPropertyChangeRequiresReinstantiation(object sender, PropertyChangedEventArgs args)
        {
            if (isLive)
            {
                return true;
            }
            else if (isGenerated)
            {
                return false;
            }

            return false;
        }

        #endregion

        #region RuntimeMode

        /// <summary>
        /// The three flags compare the same enum value, so at most one of them is true at a time.
        /// </summary>
        [DoNotSerialize]
        public bool isIdle => data.runtimeMode == EffectiveRuntimeMode.Idle;
        [DoNotSerialize]
        public bool isLive => data.runtimeMode == EffectiveRuntimeMode.Live;
        [DoNotSerialize]
        public bool isGenerated => data.runtimeMode == EffectiveRuntimeMode.Generated;

        /// <summary>
        /// Live mode reads the flag on the live data, generated mode checks whether a generated
        /// object exists, and idle counts as not instantiated.
        /// </summary>
        private bool isInstantiated
        {
            get
            {
                if (isLive) return live.isInstantiated;
                if (isGenerated) return generated != null;
                return false;
            }
        }

        /// <summary>
        /// The alive flag makes repeated calls harmless: a second Initialize returns without
        /// subscribing or instantiating again.
        /// </summary>
        public void Initialize()
        {
            if (data.isAlive) return;
            data.isAlive = true;
            StartWatchingClass();
            Instantiate();
        }

        /// <summary>
        /// Reads the global editor mode each time. The effective mode on the data is set only when
        /// instantiation succeeds, so a failure leaves data.runtimeMode unchanged, and any global
        /// mode other than Live or Generated instantiates nothing. A success registers the shell in
        /// BoltTypeShells and then raises the instantiated notification.
        /// </summary>
        private void Instantiate()
        {
            if (isInstantiated) return;

            var mode = EditorRuntimeModeBinding.runtimeMode;
            var instantiated = false;

            if (mode == GlobalRuntimeMode.Live)
            {
                instantiated = InstantiateLive();

                if (instantiated)
                {
                    data.runtimeMode = EffectiveRuntimeMode.Live;
                }
            }
            else if (mode == GlobalRuntimeMode.Generated)
            {
                instantiated = InstantiateGenerated();

                if (instantiated)
                {
                    data.runtimeMode = EffectiveRuntimeMode.Generated;
                }
            }

            if (instantiated)
            {
                BoltTypeShells.Add(shell);
                data.InvokeInstantiated();
            }
        }

        /// <summary>
        /// The uninstantiating notification is raised before teardown so listeners still see the
        /// running instances. The effective mode is not reset here, so isLive or isGenerated stays
        /// true afterwards, which lets Validate and a later Instantiate still act on it.
        /// </summary>
        private void Uninstantiate()
        {
            if (!isInstantiated) return;

            data.InvokeUninstantiating();

            if (isLive)
            {
                UninstantiateLive();
            }
            else if (isGenerated)
            {
                UninstantiateGenerated();
            }

            if (@class != null)
            {
                BoltTypeShells.Remove(shell);
            }
        }

        /// <summary>
        /// Uninstantiates while the effective mode still says which teardown to run, then resets
        /// the mode to Idle and drops the live data, discarding transient variables and event
        /// handlers; a later Initialize starts from scratch.
        /// </summary>
        public void Dispose()
        {
            Uninstantiate();
            StopWatchingClass();
            data.isAlive = false;
            data.runtimeMode = EffectiveRuntimeMode.Idle;
            ClearLiveData();
        }

        #endregion

        #region Live

        /// <summary>
        /// Creates live data only once and seeds a transient value for each variable the class has
        /// at that moment, taken from GetVariableOverride, meaning the stored override for an
        /// overridable variable or else the default. It needs a non-null class, which every caller
        /// checks first.
        /// </summary>
        private void EnsureLiveDataExists()
        {
            if (live == null)
            {
                live = new BoltClassShellLiveData();

                foreach (var variable in @class.variables)
                {
                    live.variableData[variable.guid] = GetVariableOverride(variable);
                }
            }
        }

        private void ClearLiveData()
        {
            live = null;
        }

        /// <summary>
        /// Only graphs flagged createInstanceOnClass get an instance: each is prewarmed, given a
        /// root bound to this shell, registered under its graph in both live maps, and then
        /// instantiated. A class with no such graphs still counts as a success and returns true.
        /// </summary>
        private bool InstantiateLive()
        {
            if (@class == null)
            {
                return false;
            }

            EnsureLiveDataExists();

            foreach (var graph in @class.graphs)
            {
                if (graph.createInstanceOnClass)
                {
                    graph.Prewarm();

                    var root = new BoltClassShellGraphRoot(shell, graph);
                    var instance = GraphReference.New(root, true);

                    live.graphRoots.Add(graph, root);
                    live.graphInstances.Add(graph, instance);

                    GraphInstances.Instantiate(instance);
                }
            }

            live.isInstantiated = true;

            return true;
        }

        /// <summary>
        /// Clears the graph maps but keeps the live data object, so transient variables and event
        /// handlers survive a teardown and rebuild caused by a class property change.
        /// </summary>
        private void UninstantiateLive()
        {
            foreach (var instance in live.graphInstances.Values)
            {
                GraphInstances.Uninstantiate(instance);
            }

            live.graphInstances.Clear();
            live.graphRoots.Clear();
            live.isInstantiated = false;
        }

        #endregion

        #region Generated

        /// <summary>
        /// Builds the generated object straight from T's single public constructor, bypassing the
        /// global mode, the version check and the instantiator cache. It sets the mode to
        /// Generated, but neither marks the shell alive nor registers it in BoltTypeShells.
        /// </summary>
        public T InitializeGenerated<T>()
        {
            InstantiateGenerated(CreateGeneratedClassInstantiator(typeof(T)));
            data.runtimeMode = EffectiveRuntimeMode.Generated;
            return (T)generated;
        }

        private void InstantiateGenerated(Func<IBoltClassShell, IGeneratedClass> instantiator)
        {
            Ensure.That(nameof(instantiator)).IsNotNull(instantiator);

            // The instantiator passes this shell to the generated constructor, and Bind is called
            // only after the object is stored, so it runs on the instance the shell now holds.
            generated = instantiator(shell);
            generated.Bind();
        }

        private bool InstantiateGenerated()
        {
            if (@class == null)
            {
                return false;
            }

            // Generated code runs only if its version is positive and not behind the live version:
            // generated 3 against live 3 runs, generated 2 against live 3 is rejected and logged,
            // and generated 0 is always rejected.
            if (!(@class.generatedVersionID > 0 && @class.generatedVersionID >= @class.liveVersionID))
            {
                Debug.LogError($"Generated code for '{@class.ToSafeString()}' is outdated and will not be run on the current runtime.\nGenerated Version: {@class.generatedVersionID}. Live Version: {@class.liveVersionID}", shell as UnityEngine.Object);

                return false;
            }

            Func<IBoltClassShell, IGeneratedClass> instantiator;

            // A type lookup or constructor failure is logged and reported as false, leaving the
            // shell uninstantiated instead of throwing out of Instantiate.
            try
            {
                instantiator = GetGeneratedClassInstantiator(@class.generatedTypeName);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Could not find generated class for {@class}.\n{ex}");
                return false;
            }

            InstantiateGenerated(instantiator);

            return true;
        }

        /// <summary>
        /// The generated object is disposed only when it implements IDisposable, and is cleared
        /// either way, which makes isInstantiated false in generated mode.
        /// </summary>
        private void UninstantiateGenerated()
        {
            (generated as IDisposable)?.Dispose();
            generated = null;
        }

        #endregion

        #region Graphs

        /// <summary>
        /// A graph is accepted only if it is non-null, a class is present, and that class owns the
        /// graph.
        /// </summary>
        private void EnsureValidGraph(IBoltClassGraph graph)
        {
            Ensure.That(nameof(graph)).IsNotNull(graph);
            EnsureHasClass();
            @class.EnsureOwnsGraph(graph);
        }

        /// <summary>
        /// Gets a reference to a graph but doesn't spawn an instance.
        /// </summary>
        public GraphReference GetGraphDefinition(IBoltClassGraph graph)
        {
            EnsureValidGraph(graph);
            return @class.graphDefinitions[graph];
        }

        public GraphReference GetGraphInstance(IBoltClassGraph graph)
        {
            EnsureValidGraph(graph);
            return live.graphInstances[graph];
        }

        /// <summary>
        /// Returns the running instance when live instantiation has happened and the class-level
        /// definition otherwise. The instance lookup indexes the live map directly;
        /// GetOrCreateGraphInstance also handles graphs that got no instance.
        /// </summary>
        public GraphReference GetGraphReference(IBoltClassGraph graph)
        {
            if (isLive && live.isInstantiated)
            {
                return GetGraphInstance(graph);
            }
            else
            {
                return GetGraphDefinition(graph);
            }
        }

        /// <summary>
        /// Uses the registered live instance when there is one and otherwise falls back to a new
        /// transient instance, so callers always receive a reference they can run.
        /// </summary>
        public GraphReference GetOrCreateGraphInstance(IBoltClassGraph graph)
        {
            if (isLive && live.isInstantiated && live.graphInstances.ContainsKey(graph))
            {
                return GetGraphInstance(graph);
            }
            else
            {
                return CreateTransientGraphInstance(graph);
            }
        }

        /// <summary>
        /// The instance is neither stored in the live maps nor passed to
        /// GraphInstances.Instantiate, so every call returns a fresh reference whose state is not
        /// kept between calls.
        /// </summary>
        public GraphReference CreateTransientGraphInstance(IBoltClassGraph graph)
        {
            EnsureValidGraph(graph);
            var root = new BoltClassShellGraphRoot(shell, graph);
            var instance = GraphReference.New(root, true);
            return instance;
        }

        #endregion

        #region Variables

        [DoNotSerialize]
        public IReadOnlyDictionary<Guid, object> variableOverrides { get; }

        [SerializeAs("variableOverrides")]
        private Dictionary<Guid, object> _variableOverrides;

        private void EnsureValidVariable(BoltClassVariable variable)
        {
            Ensure.That(nameof(variable)).IsNotNull(variable);
            EnsureHasClass();
            @class.EnsureOwnsVariable(variable);
        }

        /// <summary>
        /// A stored override is used only when the variable is overridable; otherwise, or when none
        /// is stored, the variable's default value is returned.
        /// </summary>
        public object GetVariableOverride(BoltClassVariable variable)
        {
            EnsureValidVariable(variable);

            if (variable.isOverridable && _variableOverrides.TryGetValue(variable.guid, out var overrideValue))
            {
                return overrideValue;
            }
            else
            {
                return variable.defaultValue;
            }
        }

        /// <summary>
        /// Only the value's type is checked here, so an override stored for a non-overridable
        /// variable is ignored by GetVariableOverride and removed by ValidateVariableOverrides.
        /// </summary>
        public void SetVariableOverride(BoltClassVariable variable, object value)
        {
            EnsureValidVariable(variable);
            Ensure.That(nameof(value)).IsOfHybridType(value, variable.type);
            _variableOverrides[variable.guid] = value;
        }

        public bool HasVariableOverride(BoltClassVariable variable)
        {
            EnsureValidVariable(variable);
            return _variableOverrides.ContainsKey(variable.guid);
        }

        public bool ClearVariableOverride(BoltClassVariable variable)
        {
            EnsureValidVariable(variable);
            return _variableOverrides.Remove(variable.guid);
        }

        public void ClearVariableOverrides()
        {
            _variableOverrides.Clear();
        }

        /// <summary>
        /// Drops overrides whose variable has become non-overridable or whose value no longer fits
        /// the variable's type. Entries whose GUID matches no class variable are kept. Keys are
        /// gathered first and removed afterwards, because removing from a Dictionary while
        /// enumerating it throws.
        /// </summary>
        public void ValidateVariableOverrides()
        {
            if (@class == null || _variableOverrides == null)
            {
                return;
            }

            var invalidOverrideGuids = HashSetPool<Guid>.New();

            foreach (var entry in _variableOverrides)
            {
                if (@class.variables.TryGetValue(entry.Key, out var variable))
                {
                    if (!variable.isOverridable || !variable.type.IsInstanceOfTypeNullable(entry.Value))
                    {
                        invalidOverrideGuids.Add(entry.Key);
                    }
                }
            }

            foreach (var invalidOverrideGuid in invalidOverrideGuids)
            {
                _variableOverrides.Remove(invalidOverrideGuid);
            }
        }

        /// <summary>
        /// The first access creates live data seeded from every current class variable, so the
        /// fallback to the override or default applies only to variables added to the class after
        /// that seeding.
        /// </summary>
        public object GetTransientVariable(BoltClassVariable variable)
        {
            EnsureValidVariable(variable);
            EnsureLiveDataExists();

            if (live != null && live.variableData.TryGetValue(variable.guid, out var value))
            {
                return value;
            }
            else
            {
                return GetVariableOverride(variable);
            }
        }

        /// <summary>
        /// Writes only the live copy; the serialized override store is left unchanged, so the value
        /// lasts until the live data is dropped.
        /// </summary>
        public void SetTransientVariable(BoltClassVariable variable, object value)
        {
            EnsureValidVariable(variable);
            Ensure.That(nameof(value)).IsOfHybridType(value, variable.type);
            EnsureLiveDataExists();
            live.variableData[variable.guid] = value;
        }

        /// <summary>
        /// Unlike the getter, this check does not create live data, so it returns false until
        /// something else has created it.
        /// </summary>
        public bool HasTransientVariable(BoltClassVariable variable)
        {
            EnsureValidVariable(variable);
            return live?.variableData.ContainsKey(variable.guid) == true;
        }

        /// <summary>
        /// Applies the same rule as ValidateVariableOverrides to the live values: a known variable
        /// that is non-overridable or holds a value of the wrong type loses its entry, and unknown
        /// GUIDs are kept.
        /// </summary>
        private void ValidateTransientVariables()
        {
            if (@class == null || live?.variableData == null)
            {
                return;
            }

            var invalidTransientGuids = HashSetPool<Guid>.New();

            foreach (var entry in live.variableData)
            {
                if (@class.variables.TryGetValue(entry.Key, out var variable))
                {
                    if (!variable.isOverridable || !variable.type.IsInstanceOfTypeNullable(entry.Value))
                    {
                        invalidTransientGuids.Add(entry.Key);
                    }
                }
            }

            foreach (var invalidTransientGuid in invalidTransientGuids)
            {
                live.variableData.Remove(invalidTransientGuid);
            }
        }

        /// <summary>
        /// In play mode reads and writes go to the transient live values; in edit mode they go to
        /// the serialized overrides.
        /// </summary>
        public object GetVariable(BoltClassVariable variable)
        {
            if (Application.isPlaying)
            {
                return GetTransientVariable(variable);
            }
            else
            {
                return GetVariableOverride(variable);
            }
        }

        public void SetVariable(BoltClassVariable variable, object value)
        {
            if (Application.isPlaying)
            {
                SetTransientVariable(variable, value);
            }
            else
            {
                SetVariableOverride(variable, value);
            }
        }

        #endregion

        #region Events

        private void EnsureValidEvent(BoltClassEvent @event)
        {
            Ensure.That(nameof(@event)).IsNotNull(@event);
            EnsureHasClass();
            @class.EnsureOwnsEvent(@event);
        }

        /// <summary>
        /// Handlers are kept in a set per event GUID, so adding the same delegate twice registers
        /// it once.
        /// </summary>
        public void AddEventHandler(BoltClassEvent @event, BoltClassEventHandler handler)
        {
            EnsureValidEvent(@event);
            Ensure.That(nameof(handler)).IsNotNull(handler);
            EnsureLiveDataExists();

            if (!live.eventData.TryGetValue(@event.guid, out var handlers))
            {
                handlers = new HashSet<BoltClassEventHandler>();
                live.eventData.Add(@event.guid, handlers);
            }

            handlers.Add(handler);
        }

        /// <summary>
        /// An event whose last handler is removed loses its set entirely, so eventData holds only
        /// events that still have handlers.
        /// </summary>
        public void RemoveEventHandler(BoltClassEvent @event, BoltClassEventHandler handler)
        {
            EnsureValidEvent(@event);
            Ensure.That(nameof(handler)).IsNotNull(handler);
            EnsureLiveDataExists();

            if (live.eventData.TryGetValue(@event.guid, out var handlers))
            {
                if (handlers.Remove(handler))
                {
                    if (handlers.Count == 0)
                    {
                        live.eventData.Remove(@event.guid);
                    }
                }
            }
        }

        /// <summary>
        /// Validation runs even when no handler is registered: the argument count must equal the
        /// parameter count, and each argument must pass IsInstanceOfTypeNullable for its parameter
        /// type, otherwise InvalidOperationException is thrown before any handler runs.
        /// </summary>
        public void InvokeEvent(BoltClassEvent @event, object[] args)
        {
            EnsureValidEvent(@event);
            Ensure.That(nameof(args)).IsNotNull(args);
            EnsureLiveDataExists();

            if (args.Length != @event.parameters.Count)
            {
                throw new InvalidOperationException($"Argument count mismatch. Expected {@event.parameters.Count}, received {args.Length}.");
            }

            for (var i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                var parameter = @event.parameters[i];

                if (!parameter.type.IsInstanceOfTypeNullable(arg))
                {
                    throw new InvalidOperationException($"Argument type mismatch. Expected {parameter.type}, received {arg?.GetType().ToString() ?? "null"}.");
                }
            }

            if (live.eventData.TryGetValue(@event.guid, out var handlers))
            {
                // Handlers run over a pooled copy, so a handler that adds or removes handlers does
                // not break the loop; the finally frees the copy even if a handler throws.
                var handlersCopy = handlers.ToHashSetPooled();

                try
                {
                    foreach (var handler in handlersCopy)
                    {
                        handler(args);
                    }
                }
                finally
                {
                    XHashSetPool.Free(handlersCopy);
                }
            }
        }

        #endregion

        #region UnitSerializer

        /// <summary>
        /// The data is the graph GUID text written by SerializeGraphRoot. When live data exists
        /// only its roots are consulted, so an uninstantiated shell with emptied live maps answers
        /// false; without live data the class-level roots decide.
        /// </summary>
        public bool CanDeserializeGraphRoot(string data)
        {
            if (@class == null)
            {
                return false;
            }

            if (!Guid.TryParse(data, out var guid))
            {
                return false;
            }

            if (!@class.graphs.TryGetValue(guid, out var graph))
            {
                return false;
            }

            if (live?.graphRoots != null)
            {
                return live.graphRoots.ContainsKey(graph);
            }

            return @class.graphRoots.ContainsKey(graph);
        }

        /// <summary>
        /// Makes the same choice between live and class roots but without the checks, so it expects
        /// CanDeserializeGraphRoot to have returned true and throws otherwise.
        /// </summary>
        public IGraphRoot DeserializeGraphRoot(string data)
        {
            var graph = @class.graphs[Guid.Parse(data)];

            if (live?.graphRoots != null)
            {
                return live.graphRoots[graph];
            }

            return @class.graphRoots[graph];
        }

        public string SerializeGraphRoot(IGraphRoot root)
        {
            return root.childGraph.guid.ToString();
        }

        #endregion

        #region InstanceSerializer

        /// <summary>
        /// Together with OnAfterInstanceDependenciesDeserialized this brackets deserialization in
        /// live mode: instances are torn down before loading and rebuilt afterwards, but only if
        /// the shell is still alive.
        /// </summary>
        public void OnBeforeInstanceDeserialize()
        {
            if (isLive)
            {
                Uninstantiate();
            }
        }

        public void OnAfterInstanceDependenciesDeserialized()
        {
            if (isLive && data.isAlive)
            {
                Instantiate();
            }
        }

        /// <summary>
        /// Yields the class when one is set and nothing otherwise.
        /// </summary>
        public IEnumerable<ISerializationDependency> deserializationDependencies
        {
            get
            {
                if (@class != null)
                {
                    yield return @class;
                }
            }
        }

        #endregion

        #region Activation

        /// <summary>
        /// Activates only the non-modular behaviour graphs that got instances during instantiation
        /// and then sets the live active flag; modular graphs are switched one at a time through
        /// Activate(member). Generated mode delegates to the generated object, and an idle shell
        /// does nothing.
        /// </summary>
        public void Activate()
        {
            if (isLive)
            {
                foreach (var entry in live.graphInstances)
                {
                    if (entry.Key is IBoltClassBehaviourGraph behaviourGraph && !behaviourGraph.isModular)
                    {
                        behaviourGraph.Activate(entry.Value);
                    }
                }

                live.isActive = true;
            }
            else if (isGenerated)
            {
                data.generated.Activate();
            }
        }

        public void Deactivate()
        {
            if (isLive)
            {
                foreach (var entry in live.graphInstances)
                {
                    if (entry.Key is IBoltClassBehaviourGraph behaviourGraph && !behaviourGraph.isModular)
                    {
                        behaviourGraph.Deactivate(entry.Value);
                    }
                }

                live.isActive = false;
            }
            else if (isGenerated)
            {
                data.generated.Deactivate();
            }
        }

        #endregion

        #region Generated Class Cache

        /// <summary>
        /// Static cache shared by every shell, keyed by generated type name and filled on first
        /// lookup.
        /// </summary>
        private static readonly Dictionary<string, Func<IBoltClassShell, IGeneratedClass>> generatedClassInstantiators = new Dictionary<string, Func<IBoltClassShell, IGeneratedClass>>();

        private static Func<IBoltClassShell, IGeneratedClass> CreateGeneratedClassInstantiator(Type generatedType)
        {
            // Single throws unless the type has exactly one public constructor; the instantiator
            // calls it with the shell as its one argument and casts the result to IGeneratedClass.
            var constructor = generatedType.GetConstructors().Single();

            return (instance) =>
            {
                return constructor.Invoke(new object[] { instance }).CastTo<IGeneratedClass>();
            };
        }

        /// <summary>
        /// The first request for a name deserializes the type and builds the instantiator, and
        /// later requests reuse the cached one.
        /// </summary>
        private static Func<IBoltClassShell, IGeneratedClass> GetGeneratedClassInstantiator(string generatedTypeName)
        {
            Ensure.That(nameof(generatedTypeName)).IsNotNull(generatedTypeName);

            if (!generatedClassInstantiators.TryGetValue(generatedTypeName, out var instantiator))
            {
                instantiator = CreateGeneratedClassInstantiator(RuntimeCodebase.DeserializeType(generatedTypeName));
                generatedClassInstantiators.Add(generatedTypeName, instantiator);
            }

            return instantiator;
        }

        #endregion

        #region API

        /// <summary>
        /// Only in play mode and only while no generated object exists; since Initialize does
        /// nothing once the shell is alive, a shell already running live keeps a null generated
        /// object here.
        /// </summary>
        private void EnsureGeneratedInitialized()
        {
            if (generated == null && Application.isPlaying)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Returns null when no generated object could be obtained, whereas ToGenerated throws in
        /// that case.
        /// </summary>
        public object AsGenerated()
        {
            EnsureGeneratedInitialized();

            return generated;
        }

        public object ToGenerated()
        {
            EnsureGeneratedInitialized();

            if (generated == null)
            {
                throw new InvalidOperationException("Missing generated instance.");
            }

            return generated;
        }

        private void EnsureHasClassForApi()
        {
            if (@class == null)
            {
                throw new BoltApiException("Missing class.");
            }
        }

        /// <summary>
        /// A name that parses as a GUID is looked up as a GUID; any other name must exactly match a
        /// member name, and the first match wins.
        /// </summary>
        public BoltApiMemberIdentifier GetMemberID(string name)
        {
            Ensure.That(nameof(name)).IsNotNull(name);

            if (Guid.TryParse(name, out var guid))
            {
                return GetMemberID(guid);
            }

            EnsureHasClassForApi();

            var member = @class.members.FirstOrDefault(m => m.name == name);

            if (member == null)
            {
                throw new BoltApiException($"Found no member with name '{name}' on class {@class}.");
            }

            return GetMemberID(member);
        }

        public BoltApiMemberIdentifier GetMemberID(Guid guid)
        {
            EnsureHasClassForApi();

            if (!@class.members.TryGetValue(guid, out var member))
            {
                throw new BoltApiException($"Found no member with GUID '{guid}' on class {@class}.");
            }

            return GetMemberID(member);
        }

        /// <summary>
        /// In live and idle modes the identifier is the member GUID, and in generated mode it is
        /// the LUID that the generated object assigns to that GUID.
        /// </summary>
        private BoltApiMemberIdentifier GetMemberID(IBoltMember member)
        {
            Ensure.That(nameof(member)).IsNotNull(member);

            if (isLive)
            {
                return member.guid;
            }
            else if (isGenerated)
            {
                return generated.GetMemberLuid(member.guid);
            }

            return member.guid;
        }

        /// <summary>
        /// Allowed outside generated mode only. An identifier without a GUID is first turned into
        /// one through its name, and the member found must be of type TMember; error messages quote
        /// the identifier as originally passed.
        /// </summary>
        private TMember ResolveMember<TMember>(BoltApiMemberIdentifier id) where TMember : IBoltMember
        {
            var originalId = id;

            if (isGenerated)
            {
                throw new BoltApiException("Member resolution is only available during live runtime.");
            }

            EnsureHasClassForApi();

            if (!id.hasGuid)
            {
                if (id.hasName)
                {
                    id = GetMemberID(id.name);
                }
                else
                {
                    throw new BoltApiException("Member ID must contain a GUID or name for resolution in live runtime.");
                }
            }

            if (@class.members.TryGetValue(id.guid, out var member))
            {
                if (member is TMember tMember)
                {
                    return tMember;
                }
                else
                {
                    throw new BoltApiException($"Expected a {typeof(TMember)} for {originalId} on class {@class}, but found a {member.GetType()} instead.");
                }
            }
            else
            {
                throw new BoltApiException($"Found no member with ID {originalId} on class {@class}.");
            }
        }

        /// <summary>
        /// In generated mode a missing LUID is filled in from the GUID or the name through
        /// GetMemberID, which returns LUIDs in that mode; in any other mode this throws.
        /// </summary>
        private int ResolveMemberLuid(BoltApiMemberIdentifier id)
        {
            if (isGenerated)
            {
                if (!id.hasLuid)
                {
                    if (id.hasGuid)
                    {
                        id = GetMemberID(id.guid);
                    }
                    else if (id.hasName)
                    {
                        id = GetMemberID(id.name);
                    }
                    else
                    {
                        throw new BoltApiException("Member ID must contain a LUID, GUID or name for resolution in generated runtime.");
                    }
                }

                return id.luid;
            }

            throw new BoltApiException("Member LUID resolution is only available during generated runtime.");
        }

        /// <summary>
        /// Every failure, including a BoltApiException from member resolution, is rethrown wrapped
        /// in a new BoltApiException that names the member and class.
        /// </summary>
        public T Get<T>(BoltApiMemberIdentifier member)
        {
            try
            {
                if (isGenerated)
                {
                    return generated.Get(ResolveMemberLuid(member)).CastTo<T>();
                }
                else
                {
                    return GetVariable(ResolveMember<BoltClassVariable>(member)).CastTo<T>();
                }
            }
            catch (Exception ex)
            {
                throw new BoltApiException($"Failed to get variable {member} on class {@class}.", ex);
            }
        }

        public void Set<T>(BoltApiMemberIdentifier member, T value)
        {
            try
            {
                if (isGenerated)
                {
                    generated.Set(ResolveMemberLuid(member), value);
                }
                else
                {
                    SetVariable(ResolveMember<BoltClassVariable>(member), value);
                }
            }
            catch (Exception ex)
            {
                throw new BoltApiException($"Failed to set variable {member} on class {@class}.", ex);
            }
        }

        /// <summary>
        /// In live mode a graph runs on its registered instance or on a transient one. An event is
        /// fired before the return type is checked, so its handlers have already run when a TResult
        /// other than object makes this throw.
        /// </summary>
        public TResult Invoke<TResult>(BoltApiMemberIdentifier member, params object[] args)
        {
            try
            {
                if (isGenerated)
                {
                    return generated.Invoke(ResolveMemberLuid(member), args).CastTo<TResult>();
                }
                else
                {
                    var resolvedMember = ResolveMember<IBoltMember>(member);

                    if (resolvedMember is IInvokableBoltClassGraph invokableGraph)
                    {
                        var reference = GetOrCreateGraphInstance(invokableGraph);
                        return invokableGraph.Invoke(reference, args).CastTo<TResult>();
                    }
                    else if (resolvedMember is BoltClassEvent evt)
                    {
                        InvokeEvent(evt, args);

                        if (typeof(TResult) != typeof(object))
                        {
                            throw new BoltApiException("Events do not support return values.");
                        }

                        return default;
                    }
                    else
                    {
                        throw new BoltApiException($"Invoked member must be a graph or event. Found {resolvedMember.GetType()}");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new BoltApiException($"Failed to invoke member {member} on class {@class}.", ex);
            }
        }

        /// <summary>
        /// Outside generated mode the member must resolve to a behaviour graph; one without a
        /// registered live instance is activated on a new transient instance.
        /// </summary>
        public void Activate(BoltApiMemberIdentifier member)
        {
            try
            {
                if (isGenerated)
                {
                    generated.SetActive(ResolveMemberLuid(member), true);
                }
                else
                {
                    var graph = ResolveMember<IBoltClassBehaviourGraph>(member);
                    var reference = GetOrCreateGraphInstance(graph);
                    graph.Activate(reference);
                }
            }
            catch (Exception ex)
            {
                throw new BoltApiException($"Failed to activate member {member} on class {@class}.", ex);
            }
        }

        public void Deactivate(BoltApiMemberIdentifier member)
        {
            try
            {
                if (isGenerated)
                {
                    generated.SetActive(ResolveMemberLuid(member), false);
                }
                else
                {
                    var graph = ResolveMember<IBoltClassBehaviourGraph>(member);
                    var reference = GetOrCreateGraphInstance(graph);
                    graph.Deactivate(reference);
                }
            }
            catch (Exception ex)
            {
                throw new BoltApiException($"Failed to deactivate member {member} on class {@class}.", ex);
            }
        }

        /// <summary>
        /// Returns the new state: true when the member has just been activated, false when it has
        /// just been deactivated.
        /// </summary>
        public bool Toggle(BoltApiMemberIdentifier member)
        {
            try
            {
                if (isGenerated)
                {
                    var luid = ResolveMemberLuid(member);
                    var isActive = generated.IsActive(luid);
                    generated.SetActive(luid, !isActive);
                    return !isActive;
                }
                else
                {
                    var graph = ResolveMember<IBoltClassBehaviourGraph>(member);
                    var reference = GetOrCreateGraphInstance(graph);

                    if (graph.IsActive(reference))
                    {
                        graph.Deactivate(reference);
                        return false;
                    }
                    else
                    {
                        graph.Activate(reference);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new BoltApiException($"Failed to toggle member {member} on class {@class}.", ex);
            }
        }

        /// <summary>
        /// Outside generated mode a graph without a registered instance is checked on a fresh
        /// transient instance, so the answer reflects that new instance's state.
        /// </summary>
        public bool IsActive(BoltApiMemberIdentifier member)
        {
            try
            {
                if (isGenerated)
                {
                    return generated.IsActive(ResolveMemberLuid(member));
                }
                else
                {
                    var graph = ResolveMember<IBoltClassBehaviourGraph>(member);
                    var reference = GetOrCreateGraphInstance(graph);
                    return graph.IsActive(reference);
                }
            }
            catch (Exception ex)
            {
                throw new BoltApiException($"Failed to check member {member} activation on class {@class}.", ex);
            }
        }

        #endregion
    }
}

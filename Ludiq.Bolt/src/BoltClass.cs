/*
 * Defines a class made of three member collections (graphs, variables, events), all included in
 * the shared `members` set. For each graph it keeps two derived, unserialized dictionaries: a
 * `BoltClassGraphRoot` and a `GraphReference` to it. These are cleared before deserialization,
 * rebuilt once members are deserialized, and rebuilt again on any change to `graphs`. `scope`
 * picks the shell type, generated base type and targetting rule. As a graph root serializer it
 * writes a graph's GUID and resolves it back to that graph's root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using UnityEngine;

namespace Ludiq.Bolt
{
	/// <summary>
	/// Contains all the data and instructions to generate a full-blown class or can be subclassed manually.
	/// </summary>
	[RenamedFrom("Ludiq.Bolt.ClassDefinition")]
	public sealed class BoltClass : BoltType, IPrewarmable, IGraphRootSerializer
	{
		[SerializeAs("scope")]
		private BoltClassScope _scope;

		/// <summary>
		/// Derived from `graphs`; the two dictionaries always hold the same keys because
		/// `CreateGraphDefinitions` fills them together.
		/// </summary>
		[DoNotSerialize]
		private readonly Dictionary<IBoltClassGraph, BoltClassGraphRoot> _graphRoots;
		[DoNotSerialize]
		private readonly Dictionary<IBoltClassGraph, GraphReference> _graphDefinitions;

		public BoltClass()
		{
			graphs = new BoltMemberCollection<IBoltClassGraph>(this);
			variables = new BoltMemberCollection<BoltClassVariable>(this);
			events = new BoltMemberCollection<BoltClassEvent>(this);

			_graphRoots = new Dictionary<IBoltClassGraph, BoltClassGraphRoot>();
			_graphDefinitions = new Dictionary<IBoltClassGraph, GraphReference>();

			// Read-only views over the live dictionaries, so callers see each rebuild without
			// getting new objects.
			graphRoots = new ReadOnlyDictionary<IBoltClassGraph, BoltClassGraphRoot>(_graphRoots);
			graphDefinitions = new ReadOnlyDictionary<IBoltClassGraph, GraphReference>(_graphDefinitions);

			members.Include(graphs);
			members.Include(variables);
			members.Include(events);

			// Keeps the root and reference dictionaries in step with graphs being added or
			// removed.
			graphs.CollectionChanged += OnGraphsChanged;
		}

		#region Scope

		[DoNotSerialize]
		public BoltClassScope scope
		{
			get
			{
				return _scope;
			}
			set
			{
				// Returning early keeps `PropertyChanged` from firing when the scope is unchanged.
				if (_scope == value)
				{
					return;
				}

				_scope = value;

				OnPropertyChanged(nameof(scope));
			}
		}

		/// <summary>
		/// Component, Scene and Singleton scopes all map to `BoltComponent`; only Asset maps to
		/// `BoltAsset`. Any other enum value throws.
		/// </summary>
		public override Type shellType
		{
			get
			{
				switch (scope)
				{
					case BoltClassScope.Component:
						return typeof(BoltComponent);
					case BoltClassScope.Asset:
						return typeof(BoltAsset);
					case BoltClassScope.Scene:
						return typeof(BoltComponent);
					case BoltClassScope.Singleton:
						return typeof(BoltComponent);
					default:
						throw EnumUtility.Unexpected(scope);
				}
			}
		}

		/// <summary>
		/// Scene and Singleton return open generic types, which still need a type argument.
		/// </summary>
		public Type generatedBaseType
		{
			get
			{
				switch (scope)
				{
					case BoltClassScope.Component:
						return typeof(GeneratedComponent);
					case BoltClassScope.Asset:
						return typeof(GeneratedAsset);
					case BoltClassScope.Scene:
						return typeof(GeneratedSceneComponent<>);
					case BoltClassScope.Singleton:
						return typeof(GeneratedSingletonComponent<>);
					default:
						throw EnumUtility.Unexpected(scope);
				}
			}
		}

		/// <summary>
		/// True for each of the four known scopes; any other value throws.
		/// </summary>
		public override bool isNullable
		{
			get
			{
				switch (scope)
				{
					case BoltClassScope.Asset:
						return true;
					case BoltClassScope.Component:
						return true;
					case BoltClassScope.Scene:
						return true;
					case BoltClassScope.Singleton:
						return true;
					default:
						throw EnumUtility.Unexpected(scope);
				}
			}
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Clearing before the base deserializes keeps roots for old graphs from surviving into the
		/// reloaded state.
		/// </summary>
		protected override void OnBeforeDeserialize()
		{
			ClearGraphDefinitions();
			base.OnBeforeDeserialize();
		}

		/// <summary>
		/// Runs after members are restored, so `graphs` holds the loaded graphs when the
		/// dictionaries are rebuilt.
		/// </summary>
		protected override void OnAfterMembersDeserialized()
		{
			base.OnAfterMembersDeserialized();
			CreateGraphDefinitions();
		}

		#endregion

		#region Targetting

		/// <summary>
		/// Component and Asset classes need a target instance; Scene and Singleton do not.
		/// </summary>
		public override bool requiresTargetting
		{
			get
			{
				switch (scope)
				{
					case BoltClassScope.Component:
						return true;
					case BoltClassScope.Asset:
						return true;
					case BoltClassScope.Scene:
						return false;
					case BoltClassScope.Singleton:
						return false;
					default:
						throw EnumUtility.Unexpected(scope);
				}
			}
		}

		#endregion

		#region Graphs

		[DoNotSerialize]
		[InspectorWide]
		public BoltMemberCollection<IBoltClassGraph> graphs { get; }

		[DoNotSerialize]
		public IReadOnlyDictionary<IBoltClassGraph, BoltClassGraphRoot> graphRoots { get; }

		[DoNotSerialize]
		public IReadOnlyDictionary<IBoltClassGraph, GraphReference> graphDefinitions { get; }

		/// <summary>
		/// A null graph fails the `Ensure` check; a graph whose `parent` is another class throws
		/// `InvalidOperationException`.
		/// </summary>
		public void EnsureOwnsGraph(IBoltClassGraph graph)
		{
			Ensure.That(nameof(graph)).IsNotNull(graph);

			if (graph.parent != this)
			{
				throw new InvalidOperationException($"Class {this} doesn't own graph {graph}.");
			}
		}

		/// <summary>
		/// Rebuilds from scratch, creating new root and reference objects for every graph, so
		/// earlier roots are dropped. Clearing first keeps `Add` from throwing on keys left from a
		/// prior build.
		/// </summary>
		private void CreateGraphDefinitions()
		{
			ClearGraphDefinitions();

			foreach (var graph in graphs)
			{
				var definition = new BoltClassGraphRoot(this, graph);
				var reference = GraphReference.New(definition, true);
				_graphRoots.Add(graph, definition);
				_graphDefinitions.Add(graph, reference);
			}
		}

		private void ClearGraphDefinitions()
		{
			_graphDefinitions.Clear();
			_graphRoots.Clear();
		}

		#endregion

		#region Variables

		[DoNotSerialize]
		[InspectorWide]
		public BoltMemberCollection<BoltClassVariable> variables { get; }

		public void EnsureOwnsVariable(BoltClassVariable variable)
		{
			if (variable.parentClass != this)
			{
				throw new InvalidOperationException($"Class {this} doesn't own variable {variable}.");
			}
		}

		#endregion

		#region Events

		[DoNotSerialize]
		[InspectorWide]
		public BoltMemberCollection<BoltClassEvent> events { get; }

		public void EnsureOwnsEvent(BoltClassEvent @event)
		{
			if (@event.parentClass != this)
			{
				throw new InvalidOperationException($"Class {this} doesn't own event {@event}.");
			}
		}

		#endregion

		/// <summary>
		/// Null entries in `graphs` are skipped.
		/// </summary>
		public void Prewarm()
		{
			foreach (var graph in graphs.NotNull())
			{
				graph.Prewarm();
			}
		}

		#region Debuging

		[ContextMenu("Show Data...")]
		protected override void ShowData()
		{
			base.ShowData();
		}

		#endregion

		/// <summary>
		/// Any change, even a single insert, rebuilds the dictionaries for every graph.
		/// </summary>
		private void OnGraphsChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			CreateGraphDefinitions();
		}

		#region Definition

		/// <summary>
		/// Returns false rather than throwing: for example "abc" fails `Guid.TryParse`, a valid
		/// GUID with no matching graph fails the lookup, and a graph without a built root fails the
		/// last check.
		/// </summary>
		bool IGraphRootSerializer.CanDeserializeGraphRoot(string data)
		{
			if (!Guid.TryParse(data, out var guid))
			{
				return false;
			}

			if (!graphs.TryGetValue(guid, out var graph))
			{
				return false;
			}

			return _graphRoots.ContainsKey(graph);
		}

		/// <summary>
		/// Performs the same steps as `CanDeserializeGraphRoot` without checks: `Guid.Parse` throws
		/// on a non-GUID string, and the dictionary indexer throws when no root exists.
		/// </summary>
		IGraphRoot IGraphRootSerializer.DeserializeGraphRoot(string data)
		{
			return _graphRoots[graphs[Guid.Parse(data)]];
		}

		string IGraphRootSerializer.SerializeGraphRoot(IGraphRoot root)
		{
			// Only the child graph's GUID is written, and the root is looked up from it again on
			// read.
			return root.childGraph.guid.ToString();
		}

		#endregion
	}
}

/*
 * Hosts a class instance inside a Unity asset, and every shell, serialization, graph-root and
 * scripting member forwards to the single `_trait` field. Loading is two-phase:
 * `OnBeforeDeserialize` prepares the trait, `OnAfterDeserialize` registers with the dependency
 * system, and the trait finishes only when `OnAfterDependenciesDeserialized` fires. `OnEnable` and
 * `OnDisable` drive the trait's lifecycle, and the constructor links the trait back to this asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Ludiq.Bolt
{
	/// <summary>
	/// An asset that hosts an instance of an asset-scoped <see cref="BoltClass"/>.
	/// </summary>
	[RenamedFrom("Ludiq.Bolt.ClassAsset")]
	[Extract]
	public sealed class BoltAsset : LudiqAsset, IBoltClassShell, ISerializationDepender
	{
		/// <summary>
		/// Stored under the key "trait"; the `FormerlySerializedAs` entries let data saved under
		/// "_host" or "host" still load into this field. The inline initializer gives every
		/// instance a trait before the constructor body runs.
		/// </summary>
		[SerializeAs("trait")]
		[FormerlySerializedAs("_host")]
		[FormerlySerializedAs("host")]
		private BoltUnityClassShellTrait _trait = new BoltUnityClassShellTrait();

		/// <summary>
		/// Runtime-only per-instance data, never written to disk, so it starts empty after every
		/// load.
		/// </summary>
		[DoNotSerialize]
		internal BoltClassShellData data { get; } = new BoltClassShellData();

		/// <summary>
		/// The back-reference set here is how the trait reaches this asset, so it must be set
		/// before any forwarded call.
		/// </summary>
		private BoltAsset()
		{
			trait.shell = this;
		}

		#region IBoltClassShell

		/// <summary>
		/// Fixed to Asset, matching `BoltClass.shellType` mapping the Asset scope to this type.
		/// </summary>
		[DoNotSerialize]
		BoltClassScope IBoltClassShell.scope => BoltClassScope.Asset;

		[DoNotSerialize]
		internal BoltUnityClassShellTrait trait => _trait;

		[DoNotSerialize]
		BoltClassShellTrait IBoltClassShell.trait => trait;

		[DoNotSerialize]
		public BoltClass type => trait.@class;

		[DoNotSerialize]
		BoltType IBoltTypeShell.type => type;

		[DoNotSerialize]
		BoltClassShellData IBoltClassShell.data => data;

		object IBoltTypeShell.AsGenerated()
		{
			return trait.AsGenerated();
		}

		object IBoltTypeShell.ToGenerated()
		{
			return trait.ToGenerated();
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The trait decides what must finish deserializing first;
		/// `Serialization.AwaitDependencies` reads this list.
		/// </summary>
		IEnumerable<ISerializationDependency> ISerializationDepender.deserializationDependencies => trait.deserializationDependencies;

		protected override void OnBeforeDeserialize()
		{
			trait.OnBeforeInstanceDeserialize();
		}

		/// <summary>
		/// Only registers and returns, so the trait's work waits until the dependency callback
		/// below.
		/// </summary>
		protected override void OnAfterDeserialize()
		{
			Serialization.AwaitDependencies(this);
		}

		void ISerializationDepender.OnAfterDependenciesDeserialized()
		{
			// This method is a direct callback by the dependency system,
			// no matter how things have been scheduled in the meantime.
			// We should never do work here directly, instead scheduling it for later.
			// This callback guarantees that the asset's own inherent data
			// (value serialization data AND default graph root serialization data)
			// are both fully deserialized and available for work.

			trait.OnAfterInstanceDependenciesDeserialized();
		}

		/// <summary>
		/// Unity calls this on enable and `OnDisable` on disable, so the trait's awake/enable and
		/// disable/destroy steps follow the asset's state.
		/// </summary>
		private void OnEnable()
		{
			trait.AwakeAndEnable();
		}

		private void OnDisable()
		{
			trait.DisableAndDestroy();
		}

		#endregion

		#region Definition

		bool IGraphRootSerializer.CanDeserializeGraphRoot(string data)
		{
			return trait.CanDeserializeGraphRoot(data);
		}

		IGraphRoot IGraphRootSerializer.DeserializeGraphRoot(string data)
		{
			return trait.DeserializeGraphRoot(data);
		}

		string IGraphRootSerializer.SerializeGraphRoot(IGraphRoot root)
		{
			return trait.SerializeGraphRoot(root);
		}

		#endregion

		#region Scripting API

		/// <summary>
		/// The scripting API members below add no logic: each passes the member identifier, values
		/// or arguments straight to the trait.
		/// </summary>
		[Extract(false)]
		public BoltApiMemberIdentifier GetMemberID(string name)
		{
			return trait.GetMemberID(name);
		}

		[Extract(false)]
		public BoltApiMemberIdentifier GetMemberID(Guid guid)
		{
			return trait.GetMemberID(guid);
		}

		[Extract(false)]
		public T Get<T>(BoltApiMemberIdentifier member)
		{
			return trait.Get<T>(member);
		}

		[Extract(false)]
		public void Set<T>(BoltApiMemberIdentifier member, T value)
		{
			trait.Set<T>(member, value);
		}

		[Extract(false)]
		public TResult Invoke<TResult>(BoltApiMemberIdentifier member, params object[] args)
		{
			return trait.Invoke<TResult>(member, args);
		}

		[Extract(false)]
		public void Activate(BoltApiMemberIdentifier member)
		{
			trait.Activate(member);
		}

		[Extract(false)]
		public void Deactivate(BoltApiMemberIdentifier member)
		{
			trait.Deactivate(member);
		}

		[Extract(false)]
		public bool Toggle(BoltApiMemberIdentifier member)
		{
			return trait.Toggle(member);
		}

		[Extract(false)]
		public bool IsActive(BoltApiMemberIdentifier member)
		{
			return trait.IsActive(member);
		}

		#endregion

		#region Debuging

		[ContextMenu("Show Data...")]
		protected override void ShowData()
		{
			base.ShowData();
		}

		/// <summary>
		/// Appends the hosted class via `ToSafeString`.
		/// </summary>
		public override string ToString()
		{
			return base.ToString() + " [" + trait.@class.ToSafeString() + "]";
		}

		#endregion

		/// <summary>
		/// Maps the shell's name onto the Unity object's own name.
		/// </summary>
		string IBoltClassShell.name
		{
			get => base.name;
			set => base.name = value;
		}
	}
}

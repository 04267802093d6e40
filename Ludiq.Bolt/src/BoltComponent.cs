/*
 * Unity component that hosts one Bolt class in a scene; nearly all of its behaviour is forwarded
 * to a serialized BoltUnityClassShellTrait. The trait keeps a back-reference to this component,
 * set in the constructor and restored by FixTrait on Reset and around deserialization, which also
 * rebuilds the trait if it loaded as null. Loading is two-phase: the trait prepares before Unity
 * deserializes, and after it the component waits on Serialization until its dependencies are
 * loaded before the trait completes setup. Unity lifecycle messages, animation and Unity events,
 * graph-root serialization and the member API (ids, get, set, invoke, activation) are all relayed
 * to the trait.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

namespace Ludiq.Bolt
{
    [AddComponentMenu("Bolt/Bolt Component")]
    [DisableAnnotation]
    [RenamedFrom("Ludiq.Bolt.ClassComponent")]
    [Extract(true)]
    public sealed class BoltComponent : LudiqComponent, IBoltClassShell, IGraphRootSerializer, ISerializationDepender
    {
        #region Serialization

        /// <summary>
        /// The FormerlySerializedAs names let components saved under older field names load their
        /// trait into this field.
        /// </summary>
        [SerializeAs("trait")]
        [FormerlySerializedAs("_host")]
        [FormerlySerializedAs("host")]
		private BoltUnityClassShellTrait _trait = new BoltUnityClassShellTrait();

        /// <summary>
        /// Runtime-only shell data, created per instance and never serialized.
        /// </summary>
        [DoNotSerialize]
        internal BoltClassShellData data { get; } = new BoltClassShellData();

        #endregion

        #region Initialization

        private BoltComponent()
		{
            // The back-reference is set at construction so the trait can reach its component
            // before any Unity message arrives.
            trait.shell = this;
        }

        /// <summary>
        /// Deserialization can replace or null _trait, losing the back-reference; this recreates an
        /// empty trait if needed and always re-links it to this component.
        /// </summary>
        private void FixTrait()
		{
			if (trait == null)
			{
				_trait = new BoltUnityClassShellTrait();
			}

            trait.shell = this;
        }

        private void Reset()
        {
            FixTrait();
        }

        #endregion

        #region IBoltClassShell

        [DoNotSerialize]
        BoltClassScope IBoltClassShell.scope => BoltClassScope.Component;

        [DoNotSerialize]
        internal BoltUnityClassShellTrait trait => _trait;

        [DoNotSerialize]
        BoltClassShellTrait IBoltClassShell.trait => trait;

        /// <summary>
        /// The hosted class is whatever the trait holds; it stays null until assigned, for example
        /// by AddBoltComponent.
        /// </summary>
        [DoNotSerialize]
        [Extract(false)]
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

        #region ISerializationDepender

        IEnumerable<ISerializationDependency> ISerializationDepender.deserializationDependencies
        {
            get { return trait.deserializationDependencies; }
        }

        #endregion

        #region Unity Events

        protected override void OnBeforeDeserialize()
        {
            FixTrait();

            trait.OnBeforeInstanceDeserialize();
        }

        protected override void OnAfterDeserialize()
        {
            FixTrait();

            // Setup is deferred: the component registers with Serialization.AwaitDependencies, and
            // the trait's instance setup runs in OnAfterDependenciesDeserialized below.
            Serialization.AwaitDependencies(this);
        }

        void ISerializationDepender.OnAfterDependenciesDeserialized()
        {
            trait.OnAfterInstanceDependenciesDeserialized();
        }

        private void Awake()
        {
            trait.Awake();
        }

        private void OnEnable()
        {
            trait.OnEnable();
        }

        [Extract(false)]
        public void AwakeAndEnable()
        {
            trait.AwakeAndEnable();
        }

        private void Start()
        {
            trait.Start();
        }

        private void Update()
        {
            trait.Update();
        }

        private void FixedUpdate()
        {
            trait.FixedUpdate();
        }

        private void LateUpdate()
        {
            trait.LateUpdate();
        }

        private void OnDisable()
        {
            trait.OnDisable();
        }

        private void OnDestroy()
        {
            trait.OnDestroy();
        }

        private void OnDrawGizmos()
        {
            trait.OnDrawGizmos();
        }

        private void OnDrawGizmosSelected()
        {
            trait.OnDrawGizmosSelected();
        }

        [Extract(false)]
        public void InvokeAnimationEvent(AnimationEvent animationEvent)
        {
            trait.InvokeAnimationEvent(animationEvent);
        }

        [Extract(false)]
        public void InvokeUnityEvent(string name)
		{
			trait.InvokeUnityEvent(name);
		}

		#endregion

		#region Serialization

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

        #region API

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
            trait.Set(member, value);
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

        #region Inspection

        [ContextMenu("Show Data...")]
        protected override void ShowData()
        {
            base.ShowData();
        }

        public override string ToString()
		{
			// The base Unity text is followed by the hosted class in square brackets.
			return base.ToString() + " [" + trait.@class.ToSafeString() + "]";
		}

		#endregion

		#region IBoltClassShell implementation

        /// <summary>
        /// The shell's name is the Unity object name, so renaming through the interface renames the
        /// component's GameObject.
        /// </summary>
        string IBoltClassShell.name
        {
            get
            {
                return base.name;
            }
            set
            {
                base.name = value;
            }
        }

		#endregion
	}
}

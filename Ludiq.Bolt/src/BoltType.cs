/*
 * Base asset for a Bolt-defined type. It stores a name, category, summary, icon and member list,
 * and raises PropertyChanged whenever any of them or any member changes. At runtime the members
 * live in a merged collection, which is copied into the serialized _members list before
 * serialization. On load, the old members are disposed and the asset waits on the Serialization
 * dependency system; the collection is rebuilt from _members only when
 * OnAfterDependenciesDeserialized runs. Enabling and disabling the asset reports it as available
 * or unavailable to that system, and subclasses supply the shell type, nullability and targeting
 * rules used by the instance and assignability checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Ludiq.Bolt
{
    [RenamedFrom("Ludiq.Bolt.TypeDefinition")]
    public abstract class BoltType : LudiqAsset, ISerializationDepender, ISerializationDependency, INotifyPropertyChanged
    {
        /// <summary>
        /// Hooks the collection's events once, so edits to any member or to the member list itself
        /// surface as PropertyChanged on this type. Member changes forward the member's own sender
        /// and args unchanged.
        /// </summary>
        protected BoltType()
        {
            members = new BoltMemberMergedCollection();
            members.ItemPropertyChanged += OnPropertyChanged;
            members.CollectionChanged += OnMembersChanged;
        }

        #region Loader Data

        /// <summary>
        /// The backing fields are the serialized form. The public properties below are marked
        /// DoNotSerialize so each value is stored only once.
        /// </summary>
        [SerializeAs("name")]
        private string _name;

        [SerializeAs("category")]
        private string _category;

        [SerializeAs("summary")]
        private string _summary;

        [SerializeAs("icon")]
        private Texture2D _icon;

        // Do not remove, this is necessary for the serialization dependency functionality
        [SerializeAs("members")]
        private List<IBoltMember> _members = new List<IBoltMember>();

        #endregion

        #region Names

        [DoNotSerialize]
        public abstract Type shellType { get; }

        [DoNotSerialize]
        [InspectorDelayed]
        public string name
        {
            get { return _name; }
            set
            {
                // An equal assignment returns early, so setting the same value raises no
                // PropertyChanged.
                if (value == _name) return;

                _name = value;

                OnPropertyChanged("name");
            }
        }

        /// <summary>
        /// The public name property hides the Unity object name, so this exposes base.name
        /// separately. The Bolt name and the asset name can hold different values.
        /// </summary>
        [DoNotSerialize]
        public string assetName
        {
            get { return base.name; }
            set { base.name = value; }
        }

        #endregion

        #region Metadata

        [DoNotSerialize]
        [InspectorDelayed]
        [InspectorPlaceholderLabel("(None)")]
        public string category
        {
            get { return _category; }
            set
            {
                if (value == _category) return;

                _category = value;

                OnPropertyChanged("category");
            }
        }

        [DoNotSerialize]
        [InspectorDelayed]
        public string summary
        {
            get { return _summary; }
            set
            {
                if (value == _summary) return;

                _summary = value;

                OnPropertyChanged("summary");
            }
        }

        [DoNotSerialize]
        public Texture2D icon
        {
            get { return _icon; }
            set
            {
                if (value == _icon) return;

                _icon = value;

                OnPropertyChanged("icon");
            }
        }

        #endregion

        #region Members

        [DoNotSerialize]
        public BoltMemberMergedCollection members { get; }

        /// <summary>
        /// Built from the serialized list rather than from members, because during deserialization
        /// members has not been rebuilt from the newly loaded data yet.
        /// </summary>
        public virtual IEnumerable<ISerializationDependency> deserializationDependencies => _members.OfType<ISerializationDependency>();

        #endregion

        #region Serialization

        /// <summary>
        /// Snapshots the live collection into _members so that list is what gets written. Clearing
        /// first keeps members from an earlier save from piling up.
        /// </summary>
        protected override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();

            // Overriden serialization data

            _members.Clear();
            _members.AddRange(members);
        }

        /// <summary>
        /// Disposes the current members and announces to Serialization that this dependency is
        /// deserializing. Both happen before the base class overwrites the serialized data.
        /// </summary>
        protected override void OnBeforeDeserialize()
        {
            foreach (var member in members)
            {
                member.Dispose();
            }

            // Serialization data

            Serialization.NotifyDependencyDeserializing(this);

            base.OnBeforeDeserialize();
        }

        /// <summary>
        /// Registers with Serialization to await dependencies. The member rebuild is deferred to
        /// OnAfterDependenciesDeserialized.
        /// </summary>
        protected override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            // Serialization data

            Serialization.AwaitDependencies(this);
        }

        /// <summary>
        /// Replaces the live members with the deserialized ones and lets subclasses react through
        /// OnAfterMembersDeserialized. Only then does it report this type as deserialized, so
        /// anything notified afterwards sees the complete member list.
        /// </summary>
        public virtual void OnAfterDependenciesDeserialized()
        {
            // Serialization data

            members.Replace(_members);

            OnAfterMembersDeserialized();

            Serialization.NotifyDependencyDeserialized(this);
        }

        protected virtual void OnAfterMembersDeserialized() { }

        /// <summary>
        /// Availability follows the Unity enable state and is reported to Serialization on each
        /// OnEnable and OnDisable.
        /// </summary>
        protected virtual void OnEnable()
        {
            Serialization.NotifyDependencyAvailable(this);
        }

        protected virtual void OnDisable()
        {
            Serialization.NotifyDependencyUnavailable(this);
        }

        #endregion

        #region Naming

        /// <summary>
        /// Falls back to the base ToString when the Bolt name is null, empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }

            return base.ToString();
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// CallerMemberName fills in the property name when this is called from a setter without an
        /// argument; the setters here pass the name explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnMembersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            OnPropertyChanged("members");
        }

        #endregion

        #region Subtyping

        /// <summary>
        /// Returns true only for a shell whose type is set, whose runtime object is an instance of
        /// that type's shellType, and whose type passes IsAssignableFrom against this one. Null and
        /// non-shell objects give false.
        /// </summary>
        public bool IsInstanceOfType(object o)
        {
            if (o != null)
            {
                if (o is IBoltTypeShell shell)
                {
                    var type = shell.type;

                    if (type == null)
                    {
                        return false;
                    }

                    if (!type.shellType.IsInstanceOfType(o))
                    {
                        return false;
                    }

                    return IsAssignableFrom(type);
                }
            }

            return false;
        }

        /// <summary>
        /// A null object matches only when the subclass reports the type as nullable.
        /// </summary>
        public bool IsInstanceOfTypeNullable(object o)
        {
            if (o == null)
            {
                return isNullable;
            }
            else
            {
                return IsInstanceOfType(o);
            }
        }

        [DoNotSerialize]
        public abstract bool isNullable { get; }

        [DoNotSerialize]
        public abstract bool requiresTargetting { get; }

        /// <remarks>
        /// For internal use only. Do not use directly.
        /// For direct reflection check, use shellType.IsAssignableFrom(c.shellType)
        /// </remarks>
        public bool IsAssignableFrom(BoltType c)
        {
            // Throws through Ensure on a null c. Both conditions must hold: the shell types must
            // be assignable and c must compare equal to this asset with ==, so a distinct BoltType
            // is rejected even when its shellType derives from this one.
            Ensure.That(nameof(c)).IsNotNull(c);

            return shellType.IsAssignableFrom(c.shellType) && this == c;
        }

        #endregion

        #region Versioning

        [Serialize]
        public ulong liveVersionID { get; set; }

        [Serialize]
        public ulong generatedVersionID { get; set; }

        [Serialize]
        public ulong generatorVersionID { get; set; }

        [Serialize]
        public string generatedTypeName { get; set; }

        #endregion
    }
}

/*
 * Holds one variable of a Bolt class: a guid identity, name, summary, hybrid type, default value
 * and four access flags. Each public setter returns early on an equal value, writes the backing
 * field and raises PropertyChanged. A guid change is routed through the parent class's variable
 * collection so the item's key stays in step. The owning collection sets the parent and sends
 * add/remove callbacks, and removal marks the variable disposed. After Unity deserializes it, the
 * variable reports itself to Serialization so anything waiting on it can finish loading.
 */
using System.ComponentModel;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Ludiq.Bolt
{
    [RenamedFrom("Ludiq.Bolt.ClassVariable")]
	public sealed class BoltClassVariable : IBoltMember, ISerializationDependency, ISerializationCallbackReceiver
	{
		#region Serialization

		/// <summary>
		/// A fresh Guid is made for each new instance; it is the key under which the variable sits
		/// in its parent's member collection.
		/// </summary>
		[SerializeAs("guid")]
		private Guid _guid = Guid.NewGuid();

		[SerializeAs("name")]
		private string _name;

		[SerializeAs("summary")]
		private string _summary;

		[SerializeAs("type")]
		private HybridType _type;

		[SerializeAs("defaultValue")]
		private object _defaultValue;

		/// <summary>
		/// FormerlySerializedAs lets data saved under the old field name still load into the
		/// renamed field; the same applies to the three flags below.
		/// </summary>
		[SerializeAs("isPubliclyGettable")]
		[FormerlySerializedAs("publiclyGettable")]
		private bool _isPubliclyGettable = true;

		[SerializeAs("isPubliclySettable")]
		[FormerlySerializedAs("publiclySettable")]
		private bool _isPubliclySettable = true;

		[SerializeAs("isInspectable")]
		[FormerlySerializedAs("inspectable")]
		private bool _isInspectable = true;

		[SerializeAs("isOverridable")]
		[FormerlySerializedAs("overridable")]
		private bool _isOverridable = true;

        #endregion

        [DoNotSerialize]
        public Guid guid
		{
			get
			{
				return _guid;
			}

			set
			{
				// The equality check comes before any re-keying, so assigning the current guid
				// neither touches the collection nor raises a notification.
				if (guid == value)
				{
					return;
				}

				if (parentClass != null)
				{
					// The backing field is passed by ref so the collection can move the item to
					// the new key and write the field itself; assigning it directly here would
					// leave the collection indexed under the old guid.
					parentClass.variables.UpdateItemKey(this, ref _guid, value);
				}
				else
				{
					_guid = value;
				}

				OnPropertyChanged(nameof(guid));
			}
		}

        [DoNotSerialize]
		[InspectorPlaceholderLabel("(Name)")]
		[InspectorDelayed]
		public string name
		{
			get
			{
				return _name;
			}

			set
			{
				if (name == value)
					return;

				_name = value;
				OnPropertyChanged(nameof(name));
			}
		}

        [DoNotSerialize]
        [InspectorWrap]
		[InspectorDelayed]
		public string summary
		{
			get
			{
				return _summary;
			}

			set
			{
				if (summary == value)
					return;

				_summary = value;
				OnPropertyChanged(nameof(summary));
			}
		}

        [DoNotSerialize]
		public HybridType type
		{
			get
			{
				return _type;
			}

			set
			{
				if (type == value)
					return;

				_type = value;
				// Changing the type replaces the default with TypeUtility.PseudoDefault of the new
				// instance type, so the stored default never keeps a value of the old type; both
				// properties are announced.
				_defaultValue = TypeUtility.PseudoDefault(value.instanceType);
				OnPropertyChanged(nameof(type));
				OnPropertyChanged(nameof(defaultValue));
			}
		}

        [DoNotSerialize]
		[InspectorLabel("Default")]
		public object defaultValue
		{
			get
			{
				return _defaultValue;
			}

			set
			{
				// Validation runs before the equality check, so every assignment is checked
				// against the current type.
				Ensure.That(nameof(value)).IsOfHybridType(value, type);

				// On object operands == compares references, so a new boxed value equal to the
				// stored one still counts as a change and raises the event.
				if (defaultValue == value)
					return;

				_defaultValue = value;
				OnPropertyChanged(nameof(defaultValue));
			}
		}

        #region Modifiers

        [DoNotSerialize]
        [InspectorLabel("Get")]
        [InspectorToggleLeft]
        public bool isPubliclyGettable
        {
            get { return _isPubliclyGettable; }
            set
            {
                if (isPubliclyGettable == value)
                    return;

                _isPubliclyGettable = value;
                OnPropertyChanged(nameof(isPubliclyGettable));
            }
        }

        [DoNotSerialize]
        [InspectorLabel("Set")]
        [InspectorToggleLeft]
        public bool isPubliclySettable
        {
            get { return _isPubliclySettable; }
            set
            {
                if (isPubliclySettable == value)
                    return;

                _isPubliclySettable = value;
                OnPropertyChanged(nameof(isPubliclySettable));
            }
        }

        [DoNotSerialize]
        [InspectorLabel("Inspect")]
        [InspectorToggleLeft]
        public bool isInspectable
        {
            get { return _isInspectable; }
            set
            {
                if (isInspectable == value) return;
                _isInspectable = value;
                OnPropertyChanged(nameof(isInspectable));
            }
        }

        [DoNotSerialize]
        [InspectorLabel("Override")]
        [InspectorToggleLeft]
        public bool isOverridable
        {
            // Reads false whenever the variable is not inspectable. Because the setter compares
            // against this combined value, setting false while not inspectable returns early, and
            // setting true stores the flag but still reads false until isInspectable is true.
            get { return _isInspectable && _isOverridable; }
            set
            {
                if (isOverridable == value)
                    return;

                _isOverridable = value;
                OnPropertyChanged(nameof(isOverridable));
            }
        }

        [DoNotSerialize]
        bool IBoltMember.isPublic
        {
            // A variable counts as public if either accessor is public.
            get { return isPubliclyGettable || isPubliclySettable; }
        }

        public bool CanGetFrom(BoltClass @class)
        {
            // Access is granted either publicly or to the owning class itself; with no parent, a
            // null class also matches.
            return isPubliclyGettable || @class == parentClass;
        }

        public bool CanSetFrom(BoltClass @class)
        {
            return isPubliclySettable || @class == parentClass;
        }

        #endregion

        #region Hierarchy

        [DoNotSerialize]
        public BoltClass parentClass { get; private set; }

        BoltType ICollectionChild<BoltType>.parent
        {
            get { return parentClass; }
            // The cast throws InvalidCastException if the collection is owned by a BoltType that
            // is not a BoltClass.
            set { parentClass = (BoltClass)value; }
        }

        void INotifiedCollectionChild<BoltType>.BeforeAdd(BoltType type)
        {
            BeforeAdd((BoltClass)type);
        }

        void INotifiedCollectionChild<BoltType>.AfterAdd(BoltType type)
        {
            AfterAdd((BoltClass)type);
        }

        void INotifiedCollectionChild<BoltType>.BeforeRemove(BoltType type)
        {
            BeforeRemove((BoltClass)type);
        }

        void INotifiedCollectionChild<BoltType>.AfterRemove(BoltType type)
        {
            AfterRemove((BoltClass)type);
        }

        private void BeforeAdd(BoltClass @class)
        {
        }

        private void AfterAdd(BoltClass @class)
        {
        }

        private void BeforeRemove(BoltClass @class)
        {
            // The variable is flagged disposed before it leaves the collection, so handlers
            // running during removal already see IsDisposed.
            Dispose();
        }

        private void AfterRemove(BoltClass @class)
        {
        }

        #endregion

        #region Disposing

        public void Dispose()
        {
            // Disposing only sets the flag; PropertyChanged subscribers are kept.
            IsDisposed = true;
        }

        [DoNotSerialize]
        public bool IsDisposed { get; private set; }

        #endregion

        #region Change Notification

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// CallerMemberName fills the name when omitted; the setters in this class pass nameof
        /// explicitly.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Serialization Callbacks

        public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			// Lets the serialization system know this dependency is loaded, so dependers such as a
			// component that awaited it can complete their setup.
			Serialization.NotifyDependencyDeserialized(this);
		}

		#endregion

		public override string ToString()
		{
			// Falls back to the default type-name text when the name is null, empty or whitespace.
			if (!string.IsNullOrWhiteSpace(name))
			{
				return name;
			}
			else
			{
				return base.ToString();
			}
		}
	}
}

/*
 * An element of a Bolt enum that holds a serialized GUID, name and summary, and raises
 * PropertyChanged whenever one of them is set to a different value. Its parent enum is set only
 * through the collection-child interface. Its index is read from that enum's element collection
 * each time rather than stored. A GUID change made while the element has a parent goes through the
 * parent's element collection, and removal from the enum disposes the element.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.Serialization;

namespace Ludiq.Bolt
{
	public sealed class BoltEnumElement : IBoltMember
	{
        #region Serialization

		[SerializeAs("guid")]
		private Guid _guid = Guid.NewGuid();

		[SerializeAs("name")]
		private string _name;

		[SerializeAs("summary")]
		private string _summary;

		#endregion

        [DoNotSerialize]
		[InspectorReadOnly]
		public Guid guid
		{
			get
			{
				return _guid;
			}

			set
			{
				// Setting the same GUID returns early, so no collection update and no change
				// notification happen.
				if (guid == value)
					return;

				if (parentEnum != null)
				{
					// The parent's element collection receives the field by reference along with
					// the new value, so the key change is made through it rather than by writing
					// _guid here.
					parentEnum.elements.UpdateItemKey(this, ref _guid, value);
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
		public int index
		{
			get
			{
				// An element with no parent has no position and reports -1. Otherwise the value
				// follows the element's current place; for example, the third element gives 2.
				if (parentEnum == null)
				{
					return -1;
				}

				return parentEnum.elements.IndexOf(this);
			}
		}

		[DoNotSerialize]
		bool IBoltMember.isPublic => true;

        #region Hierarchy

        [DoNotSerialize]
        public BoltEnum parentEnum { get; private set; }

		BoltType ICollectionChild<BoltType>.parent
		{
			get { return parentEnum; }
			// A non-null type that is not a BoltEnum throws InvalidCastException here, while null
			// clears the parent.
			set { parentEnum = (BoltEnum)value; }
		}

		void INotifiedCollectionChild<BoltType>.BeforeAdd(BoltType type)
		{
			BeforeAdd((BoltEnum)type);
		}

		void INotifiedCollectionChild<BoltType>.AfterAdd(BoltType type)
		{
			AfterAdd((BoltEnum)type);
		}

		void INotifiedCollectionChild<BoltType>.BeforeRemove(BoltType type)
		{
			BeforeRemove((BoltEnum)type);
		}

		void INotifiedCollectionChild<BoltType>.AfterRemove(BoltType type)
		{
			AfterRemove((BoltEnum)type);
		}

		private void BeforeAdd(BoltEnum @enum)
		{
		}

		private void AfterAdd(BoltEnum @enum)
		{
		}

		private void BeforeRemove(BoltEnum @enum)
		{
			// Nothing sets IsDisposed back to false, so the element stays marked disposed after
			// removal.
			Dispose();
		}

		private void AfterRemove(BoltEnum @enum)
		{
		}

		#endregion

        #region Disposing

        public void Dispose()
        {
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

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public override string ToString()
		{
			// Null, empty or whitespace names fall back to the default type-name text.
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

/*
 * Models one event declared on a Bolt class: its identity, name, summary, visibility and an owned
 * collection of parameters. Each property setter does nothing for an equal value and otherwise
 * raises PropertyChanged. Changes inside the parameter collection are sent through the same event,
 * so one subscription sees every edit. Unity serialization goes through a plain list:
 * OnBeforeSerialize copies the live collection into it, and OnAfterDeserialize rebuilds the
 * collection from it. The owning class's collection sets the parent link and triggers disposal
 * through the hierarchy callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Serialization;

namespace Ludiq.Bolt
{
    [RenamedFrom("Ludiq.Bolt.ClassEvent")]
    public sealed class BoltClassEvent : IBoltMember, IObservableDisposable, IDisposable, IIdentifiable, INotifyPropertyChanged, INotifiedCollectionChild<BoltType>, ICollectionChild<BoltType>, ISerializationDependency, ISerializationCallbackReceiver
    {
        [SerializeAs("name")]
        string _name;

        [SerializeAs("summary")]
        string _summary;

        /// <summary>
        /// Each new instance starts with a fresh identifier, which is also the key the guid setter
        /// updates in the owning class's event collection.
        /// </summary>
        [SerializeAs("guid")]
        Guid _guid = Guid.NewGuid();

        /// <summary>
        /// Serialized copy of parameters that is only kept in step around serialization: it is
        /// refilled before writing and read back after loading.
        /// </summary>
        [SerializeAs("parameters")]
        List<BoltClassEventParameter> _parameters = new List<BoltClassEventParameter>();

        [SerializeAs(nameof(isPubliclyInvokable))]
        [FormerlySerializedAs("publiclyInvokable")]
        bool _isPubliclyInvokable = true;

        /// <summary>
        /// Creates the parameter collection with this event as its parent, so every parameter added
        /// to it belongs to this event.
        /// </summary>
        public BoltClassEvent()
        {
            parameters = new BoltClassEventParameterCollection(this);
            parameters.CollectionChanged += OnParametersChanged;
            // Parameter edits keep the parameter as sender, so listeners can tell a parameter edit
            // from an edit on this event, whose sender is the event itself.
            parameters.ItemPropertyChanged += OnPropertyChanged;
        }        

        /// <summary>
        /// The unique identifier for this event.
        /// </summary>
        [DoNotSerialize]
        [Inspectable]
        public Guid guid
        {
            get { return _guid; }
            set
            {
                if (guid == value)
                {
                    return;
                }

                // While the event is owned, the owning class's event collection makes the change
                // and receives the field by reference, so the field and the collection key change
                // in that one call rather than by direct assignment.
                if (parentClass != null)
                {
                    parentClass.events.UpdateItemKey(this, ref _guid, value);
                }
                else
                {
                    _guid = value;
                }

                OnPropertyChanged(nameof(guid));
            }
        }

        /// <summary>
        /// The name of the event.
        /// </summary>
        [DoNotSerialize]
        [InspectorPlaceholderLabel("(Name)")]
        [InspectorDelayed]
        public string name
        {
            get { return _name; }
            set
            {
                if (name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(name));
            }
        }

        /// <summary>
        /// A short summary of how the event works.
        /// </summary>
        [DoNotSerialize]
        [InspectorWrap]
        [InspectorDelayed]
        public string summary
        {
            get { return _summary; }
            set
            {
                if (summary == value)
                {
                    return;
                }

                _summary = value;
                OnPropertyChanged(nameof(summary));
            }
        }

        /// <summary>
        /// Whether the event can be invoked by other classes, or only by itself.
        /// </summary>
        [DoNotSerialize]
        [Inspectable]
        [InspectorLabel("Public Invoke")]
        public bool isPubliclyInvokable
        {
            get { return _isPubliclyInvokable; }
            set
            {
                if (isPubliclyInvokable == value)
                {
                    return;
                }

                _isPubliclyInvokable = value;
                OnPropertyChanged(nameof(isPubliclyInvokable));
            }
        }

        [DoNotSerialize]
        bool IBoltMember.isPublic => isPubliclyInvokable;

        /// <summary>
        /// The collection of parameters for the event.
        /// </summary>
        [DoNotSerialize]
        [InspectorWide]
        public BoltClassEventParameterCollection parameters { get; }

        /// <summary>
        /// Returns true for any caller when public invoke is on; otherwise only the owning class
        /// passes. Example: with isPubliclyInvokable false, a call from parentClass returns true
        /// and a call from any other class returns false.
        /// </summary>
        public bool CanInvokeFrom(BoltClass @class)
        {
            return isPubliclyInvokable || @class == parentClass;
        }

        #region Hierarchy

        /// <summary>
        /// The class that owns this event.
        /// </summary>
        [DoNotSerialize]
        public BoltClass parentClass { get; private set; }

        BoltType ICollectionChild<BoltType>.parent
        {
            get { return parentClass; }
            // The cast means only a BoltClass can become the parent; any other BoltType throws
            // InvalidCastException.
            set { parentClass = (BoltClass)value; }
        }

        void INotifiedCollectionChild<BoltType>.BeforeAdd(BoltType type) => BeforeAdd((BoltClass)type);
        void INotifiedCollectionChild<BoltType>.AfterAdd(BoltType type) => AfterAdd((BoltClass)type);
        void INotifiedCollectionChild<BoltType>.BeforeRemove(BoltType type) => BeforeRemove((BoltClass)type);
        void INotifiedCollectionChild<BoltType>.AfterRemove(BoltType type) => AfterRemove((BoltClass)type);

        void BeforeAdd(BoltClass @class) { }

        void AfterAdd(BoltClass @class) { }

        /// <summary>
        /// Removal from the class marks the event disposed; nothing clears IsDisposed if the event
        /// is added again.
        /// </summary>
        void BeforeRemove(BoltClass @class)
        {
            Dispose();
        }

        void AfterRemove(BoltClass @class) { }

        #endregion

        #region Disposal

        /// <summary>
        /// Whether this event has been disposed of.
        /// <seealso cref="IDisposable"/>
        /// </summary>
        [DoNotSerialize]
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Marks this event as disposed. This happens when it is removed from its class.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        #endregion

        #region Notifications

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Keeps the given sender, which serves both this event's own changes and the parameter
        /// changes passed through from the collection.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(sender, args);
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Any change to the collection is reported as a single change of the parameters property,
        /// without the collection's details.
        /// </summary>
        void OnParametersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(parameters)));
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The list is cleared and rebuilt on every call, so it always matches the live collection
        /// at the moment Unity writes.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _parameters.Clear();
            _parameters.AddRange(parameters);
        }

        public void OnAfterDeserialize()
        {
            // Deserialization expects an empty collection, as left by the constructor; if items
            // are already present, Ensure fails before anything is added, so nothing gets
            // duplicated.
            Ensure.That(nameof(parameters)).SizeIs(parameters, 0);
            parameters.Add(_parameters);
            // Dependents are notified only after the parameters have been restored.
            Serialization.NotifyDependencyDeserialized(this);
        }

        #endregion

        #region Utility

        public override string ToString()
        {
            // An empty or whitespace-only name falls back to the default object text.
            if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }

            return base.ToString();
        }

        #endregion
    }
}

/*
 * Describes one parameter of a class event: a guid identity, a name, a summary, a HybridType and
 * an optional default value. Setters do nothing for equal values and otherwise raise
 * PropertyChanged. The type and the default value are kept consistent. Changing the type resets or
 * clears a default that no longer fits. Setting a default is refused until a type that supports
 * literal initializers is chosen. The owning collection sets the parent through ICollectionChild.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Ludiq.Bolt
{
    [RenamedFrom("Ludiq.Bolt.ClassEventParameter")]
    public sealed class BoltClassEventParameter : ICollectionChild<BoltClassEvent>, INotifyPropertyChanged
    {
        /// <summary>
        /// This guid is also the key in the parent event's parameter collection.
        /// </summary>
        [SerializeAs("guid")]
        Guid _guid = Guid.NewGuid();

        [SerializeAs("name")]
        string _name;

        [SerializeAs("summary")]
        string _summary;

        [SerializeAs("defaultValue")]
        object _defaultValue;

        [SerializeAs("hasDefaultValue")]
        bool _hasDefaultValue;

        [SerializeAs("type")]
        HybridType _type;

        [DoNotSerialize]
        public BoltClassEvent parent { get; private set; }

        [DoNotSerialize]
        BoltClassEvent ICollectionChild<BoltClassEvent>.parent
        {
            get { return parent; }
            set { parent = value; }
        }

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

                // While the parameter is owned, the parent's collection receives the field by
                // reference and changes it together with its key.
                if (parent != null)
                {
                    parent.parameters.UpdateItemKey(this, ref _guid, value);
                }
                else
                {
                    _guid = value;
                }

                OnPropertyChanged(nameof(guid));
            }
        }

        [DoNotSerialize]
        [InspectorDelayed]
        public string name
        {
            get { return _name; }
            set
            {
                if (value == name)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(name));
            }
        }

        [DoNotSerialize]
        [Inspectable]
        [InspectorDelayed]
        public string summary
        {
            get { return _summary; }
            set
            {
                if (value == summary)
                {
                    return;
                }

                _summary = value;
                OnPropertyChanged(nameof(summary));
            }
        }

        /// <summary>
        /// This is false when no type is set, so the null check also guards the
        /// HasLiteralInitializer call.
        /// </summary>
        public bool supportsDefaultValue => type != null && type.HasLiteralInitializer();

        [DoNotSerialize]
        [Inspectable]
        public HybridType type
        {
            get { return _type; }
            set
            {
                if (type == value)
                {
                    return;
                }

                _type = value;

                // This branch runs only when the current default does not fit the new type; a
                // default that still fits is kept.
                if (!type.IsInstanceOfTypeNullable(defaultValue))
                {
                    // Example: if the new type rejects the current default but has a literal
                    // initializer, the default becomes that type's pseudo default and
                    // hasDefaultValue stays as it was; a type without one turns the default off
                    // and sets it to null.
                    if (supportsDefaultValue)
                    {
                        _defaultValue = TypeUtility.PseudoDefault(type.instanceType);
                    }
                    else
                    {
                        _hasDefaultValue = false;
                        _defaultValue = null;
                    }
                }

                // defaultValue is reported even when it was kept, so the type and the default
                // always refresh together.
                OnPropertyChanged(nameof(type));
                OnPropertyChanged(nameof(defaultValue));
            }
        }

        [DoNotSerialize]
        [Inspectable]
        [InspectorLabel("Has Default")]
        public bool hasDefaultValue
        {
            // This flag is independent of supportsDefaultValue; the default is shown only when
            // both are true.
            get { return _hasDefaultValue; }
            set
            {
                if (hasDefaultValue == value)
                {
                    return;
                }

                _hasDefaultValue = value;
                OnPropertyChanged(nameof(hasDefaultValue));
            }
        }

        [DoNotSerialize]
        [InspectableIf(nameof(showDefaultValue))]
        [InspectorLabel("Default")]
        public object defaultValue
        {
            get { return _defaultValue; }
            set
            {
                // These checks and the type validation run before the equality test, so even
                // assigning the current value throws when the type is missing or unsuitable.
                if (type == null)
                {
                    throw new InvalidOperationException("A type must be defined before setting the default value.");
                }

                if (!supportsDefaultValue)
                {
                    throw new InvalidOperationException("The selected type does not support default values.");
                }

                HybridTypeUtility.IsOfHybridType(Ensure.That(nameof(value)), value, type);

                // object == compares references, so an equal value boxed separately still counts
                // as a change and raises a notification.
                if (defaultValue == value)
                {
                    return;
                }

                _defaultValue = value;
                OnPropertyChanged(nameof(defaultValue));
            }
        }

        /// <summary>
        /// Convenience property for inspectability conditions.
        /// </summary>
        [DoNotSerialize]
        bool showDefaultValue => supportsDefaultValue && hasDefaultValue;

        #region Notifications

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(sender, args);
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}

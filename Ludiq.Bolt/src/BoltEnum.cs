/*
 * Bolt type for an enum whose members are its elements, kept in a guid-keyed collection that is
 * also merged into the inherited members. Its values are shelled by BoltEnumValue, generated over
 * int, and never nullable.
 */
using System;
using UnityEngine;

namespace Ludiq.Bolt
{
    public sealed class BoltEnum : BoltType
    {
        public BoltEnum()
        {
            elements = new BoltMemberCollection<BoltEnumElement>(this);
            members.Include(elements);
        }

        public override Type shellType => typeof(BoltEnumValue);

        public Type generatedBaseType => typeof(int);

        public override bool isNullable => false;

        public override bool requiresTargetting => true;

        [DoNotSerialize]
        [InspectorWide]
        public BoltMemberCollection<BoltEnumElement> elements { get; }

        /// <summary>
        /// Throws InvalidOperationException unless the element's parentEnum is this enum.
        /// </summary>
        public void EnsureOwnsElement(BoltEnumElement element)
		{
			if (element.parentEnum != this)
			{
				throw new InvalidOperationException($"Enum {this} doesn't own element {element}.");
			}
		}

        [ContextMenu("Show Data...")]
        protected override void ShowData()
        {
            base.ShowData();
        }
    }
}

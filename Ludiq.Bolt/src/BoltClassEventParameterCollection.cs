/*
 * Stores an event's parameters keyed by guid and gives the base class the owning event as the
 * parent of every item.
 */
using System;

namespace Ludiq.Bolt
{
    [RenamedFrom("Ludiq.Bolt.ClassEventParameterCollection")]
    public sealed class BoltClassEventParameterCollection : ParentCollection<BoltClassEvent, Guid, BoltClassEventParameter>
    {
        public BoltClassEventParameterCollection(BoltClassEvent parent) : base(parent) { }

        protected override Guid GetKeyForItem(BoltClassEventParameter item)
        {
            return item.guid;
        }
    }
}

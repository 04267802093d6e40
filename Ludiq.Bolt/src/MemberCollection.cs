/*
 * Member collections owned by a BoltType and keyed by each member's guid, plus a merged collection
 * that combines several of them.
 */
using System;

namespace Ludiq.Bolt
{
    public sealed class BoltMemberCollection<TMember> : ParentCollection<BoltType, Guid, TMember>
		where TMember : IBoltMember
	{
		public BoltMemberCollection(BoltType type) : base(type) { }

		protected override Guid GetKeyForItem(TMember item)
		{
			// The guid is the key, which is why BoltClassVariable re-keys through UpdateItemKey
			// when its guid changes.
			return item.guid;
		}
	}

	public sealed class BoltMemberMergedCollection : ParentMergedCollection<BoltType, Guid, IBoltMember>
	{
		public BoltMemberMergedCollection() { }
	}
}

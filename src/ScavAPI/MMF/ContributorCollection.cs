/*
 * Keeps metadata contributors in an index-based list that only this assembly can add to or remove
 * from.
 */
using System;

using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.MMF {
	public class ContributorCollection : SonicCollectionBase
	{
		public ContributorCollection() : base()
		{
		}

		public Common.IMetadataContributor this[int iIndex]
		{
			get
			{
				// An out-of-range index returns null instead of throwing.
				return ((iIndex < 0 || iIndex >= this.Count) ? null : ((Common.IMetadataContributor)m_alObjects[iIndex]));
			}

		}


		internal int Add(Common.IMetadataContributor contributor)
		{
			return base.Add(contributor);
		}

		internal new int Remove(int iIndex)
		{
			// An out-of-range index removes nothing and returns Count instead.
			return ((iIndex >= 0 && iIndex < this.Count) ? base.Remove(iIndex) : this.Count);
		}
	} // class
} // namespace

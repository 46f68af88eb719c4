/*
 * String collection over the base ArrayList, whose indexer casts each stored object back to
 * string.
 */
using System;

namespace SelveVia.ScavAPI.Collections
{
	/// <summary>
	/// Collection of strings
	/// </summary>
	public class SonicStringsCollection : SonicCollectionBase
	{
		public SonicStringsCollection()
		{
		}

		public string this[int iIndex]
		{
			get { return (string)m_alObjects[iIndex]; }
		}

		public int Add(string sValue)
		{
			return base.Add(sValue);
		}
	}
}

using System;
using System.Collections;

namespace SelveVia.ScavAPI.Collections
{
	/// <summary>
	/// Base of the ArrayList-based object collections
	/// </summary>
	public class SonicCollectionBase : IDisposable
	{
		protected ArrayList m_alObjects = new ArrayList();

		public SonicCollectionBase()
		{
		}

		/// <summary>
		/// Number of objects within collection
		/// </summary>
		public int Count
		{
			get { return m_alObjects.Count; }
		}

		/// <summary>
		/// Add object
		/// </summary>
		/// <param name="obj">object to add</param>
		/// <returns>Zero-based index of object within collection</returns>
		public int Add(Object obj)
		{
			return m_alObjects.Add(obj);
		}

		/// <summary>
		/// Remove object
		/// </summary>
		/// <param name="iIndex">Zero-based index of object to be removed</param>
		/// <returns>Zero-based index of last element within collection</returns>
		public int Remove(int iIndex)
		{
			m_alObjects.RemoveAt(iIndex);
			return m_alObjects.Count - 1;
		}

		public void Clear()
		{
			m_alObjects.Clear();
		}

		public void Dispose()
		{
			Clear();
		}
	}
}

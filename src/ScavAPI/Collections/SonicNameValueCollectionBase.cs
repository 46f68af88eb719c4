using System;
using System.Collections;

namespace SelveVia.ScavAPI.Collections
{
	/// <summary>
	/// Base of the collections that keep a name beside each object
	/// </summary>
	public class SonicNameValueCollectionBase : IDisposable
	{
		protected ArrayList m_alNames = new ArrayList();
		protected ArrayList m_alObjects = new ArrayList();

		public SonicNameValueCollectionBase()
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
		/// Object index
		/// </summary>
		public Object this[int iIndex]
		{
			get { return m_alObjects[iIndex]; }
			set { m_alObjects[iIndex] = value; }
		}

		/// <summary>
		/// Name of the object at the given index
		/// </summary>
		public string NameByIndex(int iIndex)
		{
			return (string)m_alNames[iIndex];
		}

		/// <summary>
		/// Add named object
		/// </summary>
		/// <returns>The new size of this collection</returns>
		public int Add(string sName, Object obj)
		{
			m_alNames.Add(sName);
			m_alObjects.Add(obj);
			return Count;
		}

		/// <summary>
		/// Remove object
		/// </summary>
		/// <param name="iIndex">Zero-based index of object to be removed</param>
		/// <returns>The new size of this collection</returns>
		public int Remove(int iIndex)
		{
			m_alNames.RemoveAt(iIndex);
			m_alObjects.RemoveAt(iIndex);
			return Count;
		}

		/// <summary>
		/// Remove object by name
		/// </summary>
		/// <returns>The new size of this collection</returns>
		public int Remove(string sName)
		{
			int iIndex = IndexOf(sName);
			return iIndex == -1 ? Count : Remove(iIndex);
		}

		/// <summary>
		/// Zero-based index of the named object, -1 if there is none
		/// </summary>
		public int IndexOf(string sName)
		{
			return m_alNames.IndexOf(sName);
		}

		public void Clear()
		{
			m_alNames.Clear();
			m_alObjects.Clear();
		}

		public void Dispose()
		{
			Clear();
		}
	}
}

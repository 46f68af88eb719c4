using System;

using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Data
{
	/// <summary>
	/// Collection of metadata elements
	/// </summary>
	public class RawSourceCollectionEx : SonicCollectionBase
	{
		public RawSourceCollectionEx()
		{
		}

		public IRawValueEx this[int iIndex]
		{
			get { return (IRawValueEx)m_alObjects[iIndex]; }
		}

		public int Add(IRawValueEx element)
		{
			return base.Add(element);
		}

		/// <summary>
		/// Checks whether the collection holds an element the path accepts
		/// </summary>
		public bool IsExists(DescriptorPath descriptorPath)
		{
			return IndexOf(descriptorPath) != -1;
		}

		/// <summary>
		/// Zero-based index of the first element the path accepts, -1 if there is none
		/// </summary>
		internal int IndexOf(DescriptorPath descriptorPath)
		{
			for(int i = 0; i < Count; i++)
			{
				if(descriptorPath.IsValid(DescriptorPath.Create(this[i].MetadataGroup, this[i].MetadataNamespace, this[i].Term)))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Removes every element the path accepts
		/// </summary>
		public void Remove(DescriptorPath descriptorPath)
		{
			for(int i = IndexOf(descriptorPath); i != -1; i = IndexOf(descriptorPath))
				RemoveAt(i);
		}

		public void RemoveAt(int iIndex)
		{
			base.Remove(iIndex);
		}
	}
}

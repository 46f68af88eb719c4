using System;
using System.Collections;

using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// List of descriptor paths; an empty list stands for every descriptor
	/// </summary>
	public class DescriptorPathList : SonicCollectionBase
	{
		public DescriptorPathList()
		{
		}

		public DescriptorPathList(string[] descriptorPaths)
		{
			foreach(string sPath in descriptorPaths)
				Add(new DescriptorPath(sPath));
		}

		/// <summary>
		/// Creates an empty list, which stands for all descriptors
		/// </summary>
		public static DescriptorPathList CreateList()
		{
			return new DescriptorPathList();
		}

		public DescriptorPath this[int iIndex]
		{
			get { return (DescriptorPath)m_alObjects[iIndex]; }
		}

		public int Add(DescriptorPath descriptorPath)
		{
			return base.Add(descriptorPath);
		}

		public void Add(DescriptorPathList descriptorPaths)
		{
			for(int i = 0; i < descriptorPaths.Count; i++)
				Add(descriptorPaths[i]);
		}

		/// <summary>
		/// Checks whether some path of the list accepts the given one
		/// </summary>
		/// <returns>true if a path accepts it or the list is empty</returns>
		public bool IsExists(DescriptorPath descriptorPath)
		{
			if(Count == 0)
				return true;

			for(int i = 0; i < Count; i++)
			{
				if(this[i].IsValid(descriptorPath))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Distinct metadata groups of the list
		/// </summary>
		public string[] MetadataGroups()
		{
			ArrayList groups = new ArrayList();
			for(int i = 0; i < Count; i++)
			{
				if(!groups.Contains(this[i].MetadataGroup))
					groups.Add(this[i].MetadataGroup);
			}
			return (string[])groups.ToArray(typeof(string));
		}
	}
}

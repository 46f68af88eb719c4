using System;

using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Tags
{
	/// <summary>
	/// Collection of tags
	/// </summary>
	public class TagInfoCollection : SonicCollectionBase
	{
		public TagInfoCollection()
		{
		}

		public TagInfo this[int iIndex]
		{
			get { return (TagInfo)m_alObjects[iIndex]; }
		}

		public int Add(TagInfo tag)
		{
			return base.Add(tag);
		}

		/// <summary>
		/// Adds all tags of the given collection; null adds nothing
		/// </summary>
		public void Add(TagInfoCollection tags)
		{
			if(tags == null)
				return;

			for(int i = 0; i < tags.Count; i++)
				Add(tags[i]);
		}

		/// <summary>
		/// Zero-based index of the first tag whose path accepts the given one, -1 if there is none
		/// </summary>
		public int IndexOf(DescriptorPath descriptorPath)
		{
			for(int i = 0; i < Count; i++)
			{
				if(this[i].DescriptorPath.IsValid(descriptorPath))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Descriptor paths of the tags
		/// </summary>
		public DescriptorPathList Descriptors
		{
			get
			{
				DescriptorPathList list = new DescriptorPathList();
				for(int i = 0; i < Count; i++)
					list.Add(this[i].DescriptorPath);
				return list;
			}
		}
	}
}

using System;

using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Common;

namespace SelveVia.ScavAPI.Tags
{
	/// <summary>
	/// A tag that a plug-in or an info element offers
	/// </summary>
	public class TagInfo
	{
		private DescriptorPath m_DescriptorPath;
		private EType m_Type;
		private bool m_bReadOnly;

		public TagInfo(DescriptorPath descriptorPath, EType type, bool bReadOnly)
		{
			m_DescriptorPath = descriptorPath;
			m_Type = type;
			m_bReadOnly = bReadOnly;
		}

		public DescriptorPath DescriptorPath
		{
			get { return m_DescriptorPath; }
		}

		/// <summary>
		/// Fills the element's parts, descriptor path, type and read-only flag from this tag
		/// </summary>
		public void ToRawSourceElement(RawSourceElementEx rse)
		{
			rse.MetadataGroup = m_DescriptorPath.MetadataGroup;
			rse.MetadataNamespace = m_DescriptorPath.MetadataNamespace;
			rse.Term = m_DescriptorPath.Term;
			rse.DescriptorPath = m_DescriptorPath;
			rse.CurrentType = m_Type;
			rse.ReadOnly = m_bReadOnly;
		}
	}
}

using System;
using System.Xml;
using System.Collections;

using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Common;

namespace SelveVia.ScavAPI.Vocabulary
{
	/// <summary>
	/// Alternate names of descriptors
	/// </summary>
	public class Vocabulary
	{
		private ArrayList m_alPaths = new ArrayList();
		private ArrayList m_alAlternates = new ArrayList();

		public Vocabulary()
		{
		}

		/// <summary>
		/// Load a vocabulary file: &lt;Vocabulary&gt;&lt;Term Path="G/N/T"&gt;alternate&lt;/Term&gt;&lt;/Vocabulary&gt;
		/// </summary>
		/// <param name="sFileName">File name</param>
		/// <returns>true if file successfully loaded, false if not</returns>
		public bool Load(string sFileName)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(sFileName);
				if(doc.DocumentElement.Name != "Vocabulary")
					return false;

				foreach(XmlNode child in doc.DocumentElement.ChildNodes)
				{
					if(child.NodeType != XmlNodeType.Element || child.Name != "Term")
						continue;

					m_alPaths.Add(new DescriptorPath(child.Attributes["Path"].Value));
					m_alAlternates.Add(child.InnerText.Trim());
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Sets the element's alternate name from the first entry whose path accepts the element's
		/// </summary>
		public void SetupAlternate(RawSourceElementEx rse)
		{
			DescriptorPath path = DescriptorPath.Create(rse.MetadataGroup, rse.MetadataNamespace, rse.Term);
			for(int i = 0; i < m_alPaths.Count; i++)
			{
				if(((DescriptorPath)m_alPaths[i]).IsValid(path))
				{
					rse.Alternate = (string)m_alAlternates[i];
					return;
				}
			}
		}
	}
}

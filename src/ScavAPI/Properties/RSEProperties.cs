using System;
using System.Xml;
using System.Collections;

using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Common;

namespace SelveVia.ScavAPI.Properties
{
	/// <summary>
	/// Properties of raw source elements, read from the RawSourceElement items of a VRSEConfig file
	/// </summary>
	public class RSEProperties
	{
		private ArrayList m_alPaths = new ArrayList();
		private ArrayList m_alProperties = new ArrayList();

		public RSEProperties()
		{
		}

		/// <summary>
		/// Load the RawSourceElement items of a VRSEConfig file
		/// </summary>
		/// <param name="sFileName">File name</param>
		/// <returns>true if file successfully loaded, false if not</returns>
		public bool Load(string sFileName)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(sFileName);
				if(doc.DocumentElement.Name.Trim().ToLower() != "vrseconfig")
					return false;

				XmlNode itemNode = doc.DocumentElement["Items"];
				if(itemNode == null)
					return false;

				foreach(XmlNode child in itemNode.ChildNodes)
				{
					if(child.Name.Trim().ToLower() != "rawsourceelement")
						continue;

					PropertiesCollection properties = new PropertiesCollection();
					properties.Load(child);
					m_alPaths.Add(new DescriptorPath(child.Attributes["Path"].Value));
					m_alProperties.Add(properties);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Copies the properties of every item whose path accepts the element's
		/// </summary>
		public void SetupProperties(RawSourceElementEx rse)
		{
			DescriptorPath path = DescriptorPath.Create(rse.MetadataGroup, rse.MetadataNamespace, rse.Term);
			for(int i = 0; i < m_alPaths.Count; i++)
			{
				if(((DescriptorPath)m_alPaths[i]).IsValid(path))
					((PropertiesCollection)m_alProperties[i]).ToRawSourceElement(rse);
			}
		}
	}
}

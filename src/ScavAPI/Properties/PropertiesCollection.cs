using System;
using System.Xml;

using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Properties
{
	/// <summary>
	/// Name/value properties of a metadata element
	/// </summary>
	public class PropertiesCollection : SonicNameValueCollectionBase
	{
		public PropertiesCollection()
		{
		}

		/// <summary>
		/// Adds the &lt;Property Name="..."&gt;value&lt;/Property&gt; children of a configuration node
		/// </summary>
		internal void Load(XmlNode _node)
		{
			foreach(XmlNode child in _node.ChildNodes)
			{
				if(child.NodeType == XmlNodeType.Element && child.Name == "Property")
					Add(child.Attributes["Name"].Value, child.InnerText);
			}
		}

		/// <summary>
		/// Copies the properties into the element's own, replacing those of the same name
		/// </summary>
		public void ToRawSourceElement(RawSourceElementEx rse)
		{
			for(int i = 0; i < Count; i++)
			{
				string sName = NameByIndex(i);
				int iIndex = rse.Properties.IndexOf(sName);
				if(iIndex == -1)
					rse.Properties.Add(sName, this[i]);
				else
					rse.Properties[iIndex] = this[i];
			}
		}
	}
}

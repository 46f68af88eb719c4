using System;

using SelveVia.ScavAPI.Data;

namespace SelveVia.ScavAPI.Properties
{
	/// <summary>
	/// Reads the properties of a metadata element by name
	/// </summary>
	public class PropertiesProvider
	{
		private PropertiesCollection m_Properties;

		public PropertiesProvider(IRawValueEx element)
		{
			m_Properties = element.Properties;
		}

		public bool IsExists(string sName)
		{
			return m_Properties.IndexOf(sName) != -1;
		}

		/// <summary>
		/// Value of the named property, null if there is none
		/// </summary>
		public Object this[string sName]
		{
			get
			{
				int iIndex = m_Properties.IndexOf(sName);
				return iIndex == -1 ? null : m_Properties[iIndex];
			}
		}
	}
}

using System;

namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// What a plug-in tells about itself when it is initialized
	/// </summary>
	public class PluginInfo
	{
		private string m_sGuid = "";

		/// <summary>
		/// Plug-in guid, kept in Guid.ToString() form whatever form it is given in, so that it
		/// matches the names PluginsCollection looks up by Guid
		/// </summary>
		public string guid
		{
			get { return m_sGuid; }
			set { m_sGuid = new Guid(value).ToString(); }
		}

		/// <summary>
		/// Descriptors the plug-in handles
		/// </summary>
		public DescriptorPathList descriptorPaths = new DescriptorPathList();
	}
}

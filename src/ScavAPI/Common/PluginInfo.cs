namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// What a plug-in tells about itself when it is initialized
	/// </summary>
	public class PluginInfo
	{
		/// <summary>
		/// Plug-in guid in Guid.ToString() form
		/// </summary>
		public string guid = "";

		/// <summary>
		/// Descriptors the plug-in handles
		/// </summary>
		public DescriptorPathList descriptorPaths = new DescriptorPathList();
	}
}

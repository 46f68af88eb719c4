using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// Named plug-in parameters; a repeated parameter holds a SonicStringsCollection
	/// </summary>
	public class PluginParams : SonicNameValueCollectionBase
	{
		public PluginParams()
		{
		}
	}
}

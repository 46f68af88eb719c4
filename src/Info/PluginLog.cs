/*
 * Concrete subclass of PluginLogBase that adds no members or behaviour.
 */
using SelveVia.ScavAPI.Log;

namespace SelveVia.Info
{
	public class PluginLog : PluginLogBase
	{
		public PluginLog()
		{
		}
	}
}

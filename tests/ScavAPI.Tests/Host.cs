using System;
using System.IO;

using Xunit;

using SelveVia.ScavAPI.MMF;
using SelveVia.ScavAPI.MMF.InfoElements;

// PluginsCollection.This and InfoElementsCollection.This are singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelveVia.ScavAPI.Tests
{
	/// <summary>
	/// Puts the singletons back to their first state and loads the sample plug-in as a host does
	/// </summary>
	static class Host
	{
		public static readonly string PluginFile = Path.Combine(AppContext.BaseDirectory, "SamplePlugin.dll");

		public static void Reset()
		{
			while(PluginsCollection.This.Count > 0)
			{
				PluginAssembly pa = PluginsCollection.This[0];
				PluginsCollection.This.Remove(0);
				pa.Dispose();
			}

			PluginsCollection.This.AutoSelectPlugin = true;
			PluginsCollection.This.OnPluginSelect = null;
			PluginsCollection.This.Logger = null;
			InfoElementsCollection.This.Clear();
		}

		public static PluginAssembly LoadPlugin()
		{
			Reset();
			return PluginAssembly.Create(PluginFile);
		}

		/// <summary>
		/// Writes a new temporary file with the given lines
		/// </summary>
		public static string File(string sExtension, params string[] lines)
		{
			string sFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + sExtension);
			System.IO.File.WriteAllLines(sFileName, lines);
			return sFileName;
		}

		public static string SampleText()
		{
			return File(".txt", "Text/Doc/Title=Annual report", "Text/Doc/Author=Jane Roe", "Text/Doc/Created=2024-03-15");
		}
	}
}

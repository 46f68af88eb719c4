/*
 * Command-line host that loads the vocabulary and configuration files from its own directory,
 * loads the sample plug-in, and then prints every element parsed from the given file. Before
 * printing, it can set or scrub one metadata element. A set first parses the requested path so the
 * element it sends keeps what parsing gave it, and falls back to a new string element when nothing
 * was found. Set and scrub call Commit only after their own call returned true.
 */
using System;
using System.IO;

using SelveVia.ScavAPI.MMF;
using SelveVia.ScavAPI.Log;
using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Common;

namespace SampleHost
{
	/// <summary>
	/// The host's logger, handed to the plug-ins
	/// </summary>
	class ConsoleLogger : ILogMessageEvent
	{
		public void LogMessage(string sMessage)
		{
			Console.WriteLine("log: " + sMessage);
		}
	}

	/// <summary>
	/// SampleHost &lt;file&gt; | &lt;file&gt; set &lt;Path&gt; &lt;Value&gt; | &lt;file&gt; scrub &lt;Path&gt;
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			bool bSet = args.Length == 4 && args[1] == "set";
			bool bScrub = args.Length == 3 && args[1] == "scrub";
			// Four arguments with "set" second, or three with "scrub" second, select a change, and
			// one argument only prints. Anything else exits with 2.
			if(!(args.Length == 1 || bSet || bScrub))
			{
				Console.Error.WriteLine("usage: SampleHost <file> [set <Path> <Value> | scrub <Path>]");
				return 2;
			}

			string sDir = AppContext.BaseDirectory;
			PluginsCollection plugins = PluginsCollection.This;
			plugins.Logger = new ConsoleLogger();
			plugins.Vocabulary.Load(Path.Combine(sDir, "Vocabulary.xml"));
			plugins.RSEProperties.Load(Path.Combine(sDir, "VRSEConfig.xml"));
			plugins.InfoElements.Load(Path.Combine(sDir, "VRSEConfig.xml"));
			PluginsCollection.LoadFromDirectory(sDir, "SamplePlugin.dll");

			// The path is made absolute against the current directory, which can differ from the
			// base directory the plug-ins are loaded from.
			string sFileName = Path.GetFullPath(args[0]);
			if(bSet)
			{
				// The parsed element carries what the update needs, such as IsVirtual.
				RawSourceCollectionEx found = plugins.ParseMetadata(sFileName, new string[] { args[2] }, EReturnedItemsType.RETURN_TYPE_ALL);
				DescriptorPath path = new DescriptorPath(args[2]);
				// When nothing was found, a writable string element is built from the path's three
				// parts, and its value is set just below.
				RawSourceElementEx element = (found.Count > 0) ? (RawSourceElementEx)found[0]
					: new RawSourceElementEx(path.MetadataGroup, path.MetadataNamespace, path.Term, false, null, EType.String);
				element.Value = args[3];
				RawSourceCollectionEx update = new RawSourceCollectionEx();
				update.Add(element);
				// The && makes Commit run only when UpdateMetadata returned true.
				bool bDone = plugins.UpdateMetadata(sFileName, update) && plugins.Commit();
				Console.WriteLine(bDone ? "updated " + args[2] : "update failed");
			}
			else if(bScrub)
			{
				bool bDone = plugins.ScrubMetadata(sFileName, new DescriptorPath(args[2])) && plugins.Commit();
				Console.WriteLine(bDone ? "scrubbed " + args[2] : "nothing scrubbed");
			}

			// Printing comes after any change, so the listing shows the file as it is after the
			// set or scrub.
			RawSourceCollectionEx metadata = plugins.ParseMetadata(sFileName);
			for(int i = 0; i < metadata.Count; i++)
				Console.WriteLine(Describe(metadata[i]));
			return 0;
		}

		static string Describe(IRawValueEx element)
		{
			// For example, Title with value Report and one property Lang=en gives "Text/Doc/Title
			// = Report {Lang=en}", and an Alternate, when set, goes in parentheses before the
			// braces.
			string sText = element.MetadataGroup + "/" + element.MetadataNamespace + "/" + element.Term + " = " + element.Value;
			RawSourceElementEx elementEx = element as RawSourceElementEx;
			if(elementEx != null && elementEx.Alternate != null)
				sText += " (" + elementEx.Alternate + ")";
			for(int i = 0; i < element.Properties.Count; i++)
				sText += (i == 0 ? " {" : "; ") + element.Properties.NameByIndex(i) + "=" + element.Properties[i] + (i == element.Properties.Count - 1 ? "}" : "");
			return sText;
		}
	}
}

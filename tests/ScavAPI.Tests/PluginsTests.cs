/*
 * Exercises PluginsCollection and PluginAssembly with the sample plug-in, which reads
 * group/namespace/term lines from text files. The tests cover loading from a file, a folder or a
 * config, choosing plug-ins by content or extension, parsing, updates and scrubs that reach the
 * file only on commit, and logging to the host's logger. Most tests start from Host.LoadPlugin or
 * Host.Reset because both collections are process-wide singletons.
 */
using System;
using System.IO;
using System.Collections;

using Xunit;

using SelveVia.ScavAPI.MMF;
using SelveVia.ScavAPI.Log;
using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Tests
{
	public class PluginsTests
	{
		[Fact]
		public void PluginLoadsFromItsFileAndLeaves()
		{
			PluginAssembly pa = Host.LoadPlugin();

			PluginsCollection plugins = PluginsCollection.This;
			Assert.True(pa.IsInitialized);
			Assert.Equal(1, pa.Contributors.Count);
			Guid guid = plugins.KeyByIndex(0);
			Assert.Same(pa, plugins[0]);
			Assert.Same(pa, plugins[guid]);
			// The returns here follow the collection's count: re-adding the loaded file gives 1,
			// removing by key gives 0, and adding the instance back gives 1.
			Assert.Equal(1, plugins.Add(Host.PluginFile));

			Assert.Equal(0, plugins.Remove(guid));
			Assert.Null(plugins[guid]);
			Assert.Equal(1, plugins.Add(pa));
			// Disposing a plug-in also takes it out of the collection and clears its initialized
			// state.
			pa.Dispose();
			Assert.Equal(0, plugins.Count);
			Assert.False(pa.IsInitialized);

			// An assembly that holds no plug-in gives null, and a non-assembly file adds nothing.
			Assert.Null(PluginAssembly.Create(typeof(PluginsCollection).Assembly.Location));
			Assert.Equal(0, plugins.Add(Host.SampleText()));
		}

		[Fact]
		public void FolderLoadsItsPluginsOnly()
		{
			Host.Reset();
			string sDir = Directory.CreateTempSubdirectory().FullName;
			File.Copy(Host.PluginFile, Path.Combine(sDir, "SamplePlugin.dll"));
			File.WriteAllText(Path.Combine(sDir, "readme.txt"), "no plug-in");

			// Only the assembly is loaded and the text file beside it is skipped. The plug-in
			// keeps the full path of the copy.
			PluginsCollection.LoadFromDirectory(sDir);

			Assert.Equal(1, PluginsCollection.This.Count);
			Assert.Equal(Path.Combine(sDir, "SamplePlugin.dll"), PluginsCollection.This[0].PluginFileName);
		}

		[Fact]
		public void ConfigSetsModeExtensionsAndParams()
		{
			Host.Reset();
			// The extended config's Separator overrides the one before it; a name repeated within one Params is a list.
			string sExtended = Host.File(".xml", "<Config><Params><Separator>:</Separator><Ext>a</Ext><Ext>b</Ext><Ext>c</Ext></Params></Config>");
			string sConfig = Host.File(".xml",
				"<Config><Plugins SelectionMode=\"Extension\"><Item><Title>Text</Title>",
				"<Path>" + Host.PluginFile + "</Path><Extensions>*.txt;*.text</Extensions>",
				"<Params ExtendedConfig=\"" + sExtended + "\"><Separator>;</Separator></Params>",
				"</Item></Plugins></Config>");

			// The Extension selection mode turns automatic selection off, and the two masks in
			// Extensions become the plug-in's extensions.
			Assert.True(PluginsCollection.This.LoadFromConfig(sConfig));

			PluginAssembly pa = PluginsCollection.This[0];
			Assert.False(PluginsCollection.This.AutoSelectPlugin);
			Assert.Equal(2, pa.Extensions.Count);
			PluginParams pluginParams = pa.Params;
			Assert.Equal(":", pluginParams[pluginParams.IndexOf("Separator")]);
			// Ext appears three times in one Params, so its value is a string collection rather
			// than one string.
			SonicStringsCollection ext = (SonicStringsCollection)pluginParams[pluginParams.IndexOf("Ext")];
			Assert.Equal(new[] { "a", "b", "c" }, new[] { ext[0], ext[1], ext[2] });
			Assert.Equal(1, pa.SupportedParams.Count);

			// The plug-in splits on the colon from the extended config, so the title's value is
			// Report.
			RawSourceCollectionEx metadata = PluginsCollection.This.ParseMetadata(Host.File(".txt", "Text/Doc/Title: Report"));
			Assert.Equal("Report", metadata[0].Value);
			// A config with no Plugins section fails.
			Assert.False(PluginsCollection.This.LoadFromConfig(Host.File(".xml", "<Config/>")));
		}

		[Fact]
		public void PluginsAreChosenByContentOrExtension()
		{
			PluginAssembly pa = Host.LoadPlugin();
			PluginsCollection plugins = PluginsCollection.This;
			string sPlain = Host.File(".txt", "no metadata here");

			// With automatic selection, the sample text is accepted and a file without metadata
			// lines is not.
			Assert.Equal(new[] { pa }, plugins.GetListOfAcceptablePlugins(Host.SampleText()));
			Assert.Empty(plugins.GetListOfAcceptablePlugins(sPlain));

			// Choosing closes the file it opened, so the next call reads it anew.
			File.WriteAllLines(sPlain, new[] { "Text/Doc/Title=Report" });
			Assert.Equal("Report", pa.ParseMetadata(sPlain)[0].Value);
			File.WriteAllLines(sPlain, new[] { "no metadata here" });

			plugins.AutoSelectPlugin = false;
			// Without automatic selection, and with the extensions the plug-in starts with, a .doc
			// name is accepted.
			Assert.Equal(new[] { pa }, plugins.GetListOfAcceptablePlugins("any.doc"));
			pa.Extensions.FromString("*.TXT");
			// Masks match case-insensitively. *.TXT takes the .txt file but neither report.doc nor
			// a name without extension, while *.* does take that name.
			Assert.Equal(new[] { pa }, plugins.GetListOfAcceptablePlugins(sPlain));
			Assert.Empty(plugins.GetListOfAcceptablePlugins("report.doc"));
			Assert.Empty(plugins.GetListOfAcceptablePlugins("report"));
			pa.Extensions.FromString("*.doc;*.*");
			Assert.Equal(new[] { pa }, plugins.GetListOfAcceptablePlugins("report"));

			ArrayList asked = new ArrayList();
			// A selection callback that returns false rejects the plug-in; it is asked once, with
			// the file's name.
			plugins.OnPluginSelect = delegate(PluginAssembly _pa, string _sFileName) { asked.Add(_sFileName); return false; };
			Assert.Empty(plugins.GetListOfAcceptablePlugins(sPlain));
			Assert.Equal(new[] { sPlain }, asked.ToArray());
		}

		[Fact]
		public void ParseReturnsAllOrTheAskedElements()
		{
			PluginAssembly pa = Host.LoadPlugin();
			string sFileName = Host.SampleText();

			RawSourceCollectionEx all = PluginsCollection.This.ParseMetadata(sFileName);
			Assert.Equal(3, all.Count);
			Assert.Equal("Jane Roe", all[1].Value);
			// The created line comes back as a DateTimeEx, not as text.
			Assert.Equal(new DateTime(2024, 3, 15), ((DateTimeEx)all[2].Value).Value);

			RawSourceCollectionEx title = PluginsCollection.This.ParseMetadata(sFileName, new[] { "Text/Doc/Title" });
			Assert.Equal(1, title.Count);
			Assert.Equal("Annual report", title[0].Value);

			string sTitleOnly = Host.File(".txt", "Text/Doc/Title=Report");
			// RETURN_TYPE_ALL returns every asked descriptor, with a null value for the author the
			// file lacks.
			RawSourceCollectionEx known = pa.ParseMetadata(sTitleOnly, new[] { "Text/Doc/Title", "Text/Doc/Author" }, EReturnedItemsType.RETURN_TYPE_ALL);
			Assert.Equal(2, known.Count);
			Assert.Equal("Author", known[1].Term);
			Assert.Null(known[1].Value);

			string sMissing = Path.Combine(Path.GetTempPath(), "missing.txt");
			// A missing file yields an empty collection from both the host and the plug-in.
			Assert.Equal(0, PluginsCollection.This.ParseMetadata(sMissing).Count);
			Assert.Equal(0, pa.ParseMetadata(sMissing).Count);
		}

		[Fact]
		public void UpdateIsRoutedByGroupAndCommitted()
		{
			PluginAssembly pa = Host.LoadPlugin();
			string sFileName = Host.SampleText();
			RawSourceCollectionEx update = new RawSourceCollectionEx();
			update.Add(new RawSourceElementEx("Text", "Doc", "Title", false, "Summary", EType.String));
			// The Image element is in a group the plug-in does not serve. The update still
			// succeeds, and the file never gets a Model line.
			update.Add(new RawSourceElementEx("Image", "Exif", "Model", false, "X100", EType.String));

			Assert.True(PluginsCollection.This.UpdateMetadata(sFileName, update));
			Assert.True(PluginsCollection.This.ShouldCommit);
			// Until Commit the file keeps its old title.
			Assert.Equal("Text/Doc/Title=Annual report", File.ReadAllLines(sFileName)[0]);
			// A second update before the commit keeps the first one's changes.
			RawSourceCollectionEx second = new RawSourceCollectionEx();
			second.Add(new RawSourceElementEx("Text", "Doc", "Author", false, "John Doe", EType.String));
			Assert.True(PluginsCollection.This.UpdateMetadata(sFileName, second));
			Assert.True(PluginsCollection.This.Commit());

			Assert.Equal(new[] { "Text/Doc/Title=Summary", "Text/Doc/Author=John Doe", "Text/Doc/Created=2024-03-15" }, File.ReadAllLines(sFileName));
		}

		[Fact]
		public void ScrubRemovesTheAskedElements()
		{
			PluginAssembly pa = Host.LoadPlugin();
			string sFileName = Host.SampleText();
			DescriptorPath author = DescriptorPath.Create("Text", "Doc", "Author");

			Assert.True(PluginsCollection.This.IsScrubSupported(sFileName));
			Assert.True(PluginsCollection.This.CanScrub(sFileName, author));
			Assert.False(PluginsCollection.This.CanScrub(sFileName, DescriptorPath.Create("Text", "Doc", "Pages")));
			Assert.True(PluginsCollection.This.ScrubMetadata(sFileName, author));
			// Scrubbing the same author a second time before the commit fails.
			Assert.False(PluginsCollection.This.ScrubMetadata(sFileName, author));
			Assert.True(pa.ScrubMetadata(sFileName, DescriptorPath.Create("Text", "Doc", "Title")));
			// One commit applies both pending scrubs, leaving only the created line.
			Assert.True(pa.Commit());

			Assert.Equal(new[] { "Text/Doc/Created=2024-03-15" }, File.ReadAllLines(sFileName));
		}

		/// <summary>
		/// Logger that keeps each message in order for the test to inspect.
		/// </summary>
		class Recorder : ILogMessageEvent
		{
			public ArrayList Messages = new ArrayList();

			public void LogMessage(string sMessage)
			{
				Messages.Add(sMessage);
			}
		}

		[Fact]
		public void PluginWritesToTheHostsLogger()
		{
			Host.LoadPlugin();
			Recorder recorder = new Recorder();

			PluginsCollection.This.Logger = recorder;
			PluginsCollection.This.ParseMetadata(Host.SampleText());

			// The plug-in's message names itself and the number of elements it parsed.
			Assert.Contains(recorder.Messages.ToArray(), m => ((string)m).StartsWith("SamplePlugin parsed 3 elements"));
		}
	}
}

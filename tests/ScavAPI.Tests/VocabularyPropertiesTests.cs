/*
 * Checks that parsed elements take alternate names from a vocabulary file and properties from a
 * VRSEConfig file loaded into the host.
 */
using System;
using System.IO;

using Xunit;

using SelveVia.ScavAPI.MMF;
using SelveVia.ScavAPI.Data;

namespace SelveVia.ScavAPI.Tests
{
	public class VocabularyPropertiesTests
	{
		[Fact]
		public void ParsedElementsCarryTheirAlternates()
		{
			Host.LoadPlugin();
			PluginsCollection plugins = PluginsCollection.This;

			// The first entry whose path accepts the element wins, so the title gets Document
			// title and the second entry is never used.
			Assert.True(plugins.Vocabulary.Load(Host.File(".xml", "<Vocabulary><Term Path=\"Text/*/Title\">Document title</Term><Term Path=\"Text/Doc/Title\">Never</Term></Vocabulary>")));
			// Failed loads return false and leave the earlier entries in place.
			Assert.False(plugins.Vocabulary.Load(Host.File(".xml", "<Vocabulary><Term>")));
			Assert.False(plugins.Vocabulary.Load(Path.Combine(Path.GetTempPath(), "missing.xml")));

			RawSourceCollectionEx metadata = plugins.ParseMetadata(Host.SampleText());
			Assert.Equal("Document title", ((RawSourceElementEx)metadata[0]).Alternate);
			Assert.Null(((RawSourceElementEx)metadata[2]).Alternate);
		}

		[Fact]
		public void ParsedElementsCarryTheirPropertiesAndDateMasks()
		{
			Host.LoadPlugin();
			PluginsCollection plugins = PluginsCollection.This;

			Assert.True(plugins.RSEProperties.Load(Host.File(".xml",
				"<VRSEConfig><Items><RawSourceElement Path=\"Text/Doc/Created\"><Property Name=\"DateTimeFormat\">dd.MM.yyyy</Property></RawSourceElement></Items></VRSEConfig>")));

			RawSourceCollectionEx metadata = plugins.ParseMetadata(Host.SampleText());
			// The DateTimeFormat property sets how the created value turns into text. The title,
			// with no matching item, gets no properties.
			Assert.Equal("15.03.2024", metadata[2].Value.ToString());
			Assert.Equal(0, metadata[0].Properties.Count);
		}
	}
}

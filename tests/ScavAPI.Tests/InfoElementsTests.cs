/*
 * Checks virtual info elements from a VRSEConfig file: loading them into the
 * InfoElementsCollection singleton, computing them from parsed values, offering them as plug-in
 * tags, writing edits back through their aggregated descriptors, and saving and reloading them.
 * Each test resets the singletons first and loads the config before it creates the plug-in.
 */
using System;
using System.IO;

using Xunit;

using SelveVia.ScavAPI.MMF;
using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Tags;
using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Properties;
using SelveVia.ScavAPI.MMF.InfoElements;

namespace SelveVia.ScavAPI.Tests
{
	public class InfoElementsTests
	{
		static readonly DescriptorPath Byline = new DescriptorPath("Virtual/Doc/Byline");

		/// <summary>
		/// A VRSEConfig file: the byline, a read-only element, a later item for the byline's path,
		/// a RawSourceElement item and an item whose code does not compile
		/// </summary>
		static string Config()
		{
			return Host.File(".xml",
				"<VRSEConfig><Items Version=\"01.02.03\">",
				"<InfoElement Path=\"Virtual/Doc/Byline\"><Aggregated><Descriptor>Text/Doc/Title</Descriptor><Descriptor>Text/Doc/Author</Descriptor></Aggregated>",
				"<ParseCode ResultType=\"String\">return Values[0] + \" by \" + Values[1];</ParseCode>",
				"<UpdateCode>var p = ((string)Value).Split(\" by \"); Values[0] = p[0]; Values[1] = p[1];</UpdateCode>",
				"<Properties><Property Name=\"Caption\">Byline</Property></Properties></InfoElement>",
				"<InfoElement Path=\"Virtual/Doc/Shout\" ReadOnly=\"true\"><Aggregated><Descriptor>Text/Doc/Title</Descriptor></Aggregated>",
				"<ParseCode ResultType=\"String\">return ((string)Values[0]).ToUpper();</ParseCode>",
				"<UpdateCode>Values[0] = ((string)Value).ToLower();</UpdateCode></InfoElement>",
				"<InfoElement Path=\"virtual/doc/byline\"><ParseCode ResultType=\"String\">return \"later\";</ParseCode></InfoElement>",
				"<RawSourceElement Path=\"Text/Doc/Created\"><Property Name=\"DateTimeFormat\">dd.MM.yyyy</Property></RawSourceElement>",
				"<InfoElement Path=\"Virtual/Doc/Bad\"><ParseCode ResultType=\"String\">return Values[;</ParseCode></InfoElement>",
				"</Items></VRSEConfig>");
		}

		/// <summary>
		/// Returns the first parsed element whose group, namespace and term the given path accepts,
		/// or null.
		/// </summary>
		static RawSourceElementEx Find(RawSourceCollectionEx metadata, DescriptorPath path)
		{
			for(int i = 0; i < metadata.Count; i++)
			{
				if(path.IsValid(DescriptorPath.Create(metadata[i].MetadataGroup, metadata[i].MetadataNamespace, metadata[i].Term)))
					return (RawSourceElementEx)metadata[i];
			}
			return null;
		}

		[Fact]
		public void ConfigLoadsItsInfoElements()
		{
			Host.Reset();
			InfoElementsCollection elements = InfoElementsCollection.This;

			Assert.True(elements.Load(Config()));

			// Five items yield two elements. The RawSourceElement item is not one. Neither the
			// later item for the byline's path nor the item whose code does not compile is
			// counted.
			Assert.Equal(2, elements.Count);
			Assert.Equal("01.02.03", elements.Version);
			// Lookup by path ignores case and returns the very instance stored at index 0.
			Assert.Same(elements[0], elements[DescriptorPath.Create("VIRTUAL", "Doc", "Byline")]);
			Assert.Equal(2, elements[0].Aggregated.Count);
			Assert.True(elements[1].ReadOnly);
			Assert.Null(elements[new DescriptorPath("Virtual/Doc/Bad")]);

			Assert.Equal(2, elements.GetTags().Count);
			// With only the title available, the shout element needs just the title while the
			// byline also needs the author, so one tag is expected.
			Assert.Equal(1, elements.GetTags(new DescriptorPathList(new[] { "Text/Doc/Title" })).Count);
			TagInfoCollection tags = new TagInfoCollection();
			tags.Add(new TagInfo(new DescriptorPath("Text/Doc/Title"), EType.String, false));
			tags.Add(new TagInfo(new DescriptorPath("Text/Doc/Author"), EType.String, false));
			Assert.Equal(2, elements.GetTags(tags).Count);

			// A wrong root element and a missing file both return false and leave the two loaded
			// elements in place.
			Assert.False(elements.Load(Host.File(".xml", "<Config><Items/></Config>")));
			Assert.False(elements.Load(Path.Combine(Path.GetTempPath(), "missing.xml")));
			Assert.Equal(2, elements.Count);
		}

		[Fact]
		public void ParseAddsTheVirtualElements()
		{
			Host.Reset();
			InfoElementsCollection.This.Load(Config());
			PluginAssembly pa = PluginAssembly.Create(Host.PluginFile);
			string sFileName = Host.SampleText();

			RawSourceCollectionEx all = PluginsCollection.This.ParseMetadata(sFileName);
			// Three elements come from the file, plus the two virtual ones.
			Assert.Equal(5, all.Count);
			RawSourceElementEx byline = Find(all, Byline);
			Assert.Equal("Annual report by Jane Roe", byline.Value);
			PropertiesProvider properties = new PropertiesProvider(byline);
			// Virtual elements carry an IsVirtual property set to true, next to the properties
			// from their config item.
			Assert.Equal(true, properties["IsVirtual"]);
			Assert.Equal("Byline", properties["Caption"]);
			Assert.Equal("ANNUAL REPORT", Find(all, new DescriptorPath("Virtual/Doc/Shout")).Value);

			// Asking for the byline alone still yields its joined value, though its aggregated
			// descriptors were not asked for.
			RawSourceCollectionEx alone = pa.ParseMetadata(sFileName, new[] { "Virtual/Doc/Byline" });
			Assert.Equal(1, alone.Count);
			Assert.Equal("Annual report by Jane Roe", alone[0].Value);

			RawSourceCollectionEx undetermined = PluginsCollection.This.ParseMetadata(Host.File(".txt", "Text/Doc/Author=Jane Roe"));
			// Without a title the byline cannot be built, so it is left out.
			Assert.False(undetermined.IsExists(Byline));
		}

		[Fact]
		public void PluginCarriesTheDynamicTags()
		{
			Host.Reset();
			InfoElementsCollection.This.Load(Config());

			PluginAssembly pa = PluginAssembly.Create(Host.PluginFile);

			// With the config loaded, the plug-in reports five tags with the byline among them,
			// and its plug-in info lists the byline's path too.
			Assert.Equal(5, pa.Tags.Count);
			Assert.NotEqual(-1, pa.Tags.IndexOf(Byline));
			Assert.True(pa.PluginInfo.descriptorPaths.IsExists(Byline));
		}

		[Fact]
		public void VirtualElementUpdatesTheAggregatedOnes()
		{
			Host.Reset();
			InfoElementsCollection.This.Load(Config());
			PluginAssembly.Create(Host.PluginFile);
			string sFileName = Host.File(".txt", "Text/Doc/Title=Annual report");

			RawSourceCollectionEx metadata = PluginsCollection.This.ParseMetadata(sFileName, new[] { "Virtual/Doc/Shout" });
			// The shout element is read-only, so after the update and commit the file still holds
			// the original line.
			Find(metadata, new DescriptorPath("Virtual/Doc/Shout")).Value = "SHOUTED";
			Assert.True(PluginsCollection.This.UpdateMetadata(sFileName, metadata));
			Assert.True(PluginsCollection.This.Commit());
			Assert.Equal(new[] { "Text/Doc/Title=Annual report" }, File.ReadAllLines(sFileName));

			// The update code splits this hand-built virtual byline at " by " into title and
			// author, and the commit writes both into the file.
			RawSourceElementEx byline = new RawSourceElementEx("Virtual", "Doc", "Byline", false, "Summary by John Doe", EType.String);
			byline.Properties.Add("IsVirtual", true);
			metadata.Add(byline);
			Assert.True(PluginsCollection.This.UpdateMetadata(sFileName, metadata));
			Assert.True(PluginsCollection.This.Commit());

			Assert.Equal(new[] { "Text/Doc/Title=Summary", "Text/Doc/Author=John Doe" }, File.ReadAllLines(sFileName));
		}

		[Fact]
		public void SavedElementsLoadAgain()
		{
			Host.Reset();
			InfoElementsCollection elements = InfoElementsCollection.This;
			elements.Load(Config());
			string sSaved = Host.File(".xml");

			Assert.True(elements.Save(sSaved));
			elements.Clear();
			// Changing the version before reloading shows that Load restores the saved one.
			elements.Version = "00.00.01";
			Assert.True(elements.Load(sSaved));

			Assert.Equal(2, elements.Count);
			Assert.Equal("01.02.03", elements.Version);
			Assert.Equal("Virtual/Doc/Byline", elements[0].DescriptorPath.ToString());
			Assert.True(elements[1].ReadOnly);
			// The reloaded elements still compute the byline when a plug-in parses the sample
			// file.
			PluginAssembly.Create(Host.PluginFile);
			Assert.True(PluginsCollection.This.ParseMetadata(Host.SampleText()).IsExists(Byline));
		}
	}
}

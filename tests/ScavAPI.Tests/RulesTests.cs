/*
 * Checks the matching rules of DescriptorPath and DescriptorPathList, and the index and count
 * returns of two collections.
 */
using System;

using Xunit;

using SelveVia.ScavAPI.MMF;
using SelveVia.ScavAPI.Common;

namespace SelveVia.ScavAPI.Tests
{
	public class RulesTests
	{
		[Fact]
		public void PathAcceptsByWildcardsAndIgnoresCase()
		{
			DescriptorPath title = new DescriptorPath("Text/Doc/Title");

			// The receiver is the pattern: asterisks and empty parts match anything and case is
			// ignored, but a concrete path does not accept a wildcard one.
			Assert.True(new DescriptorPath("text/*/TITLE").IsValid(title));
			Assert.True(DescriptorPath.Create("Text", "", "").IsValid(title));
			Assert.False(new DescriptorPath("Text/Doc/Author").IsValid(title));
			Assert.False(title.IsValid(new DescriptorPath("Text/*/Title")));
			Assert.False(title.IsValid(null));
			// A path needs three parts.
			Assert.Throws<FormatException>(() => new DescriptorPath("Text/Title"));

			// Equality ignores case and handles null on either side.
			Assert.True(title == DescriptorPath.Create("TEXT", "doc", "title"));
			Assert.True(title != null);
			Assert.True((DescriptorPath)null == null);
			Assert.Equal("Text/Doc/Title", title.ToString());
		}

		[Fact]
		public void EmptyListHoldsEveryPath()
		{
			DescriptorPath title = new DescriptorPath("Text/Doc/Title");
			DescriptorPathList list = new DescriptorPathList(new[] { "Image/*/*", "Text/Doc/Author", "text/Doc/Created" });

			Assert.True(DescriptorPathList.CreateList().IsExists(title));
			Assert.False(list.IsExists(title));
			Assert.True(list.IsExists(new DescriptorPath("Image/Exif/Model")));
			// Groups come in list order and are told apart by case, so Text and text both appear.
			Assert.Equal(new[] { "Image", "Text", "text" }, list.MetadataGroups());
		}

		[Fact]
		public void NameValueCollectionsAddRemoveAndFind()
		{
			PluginParams pluginParams = new PluginParams();
			// PluginParams returns counts from Add and Remove and looks names up case-sensitively.
			// Removing a missing name changes nothing.
			Assert.Equal(1, pluginParams.Add("Separator", "="));
			Assert.Equal(2, pluginParams.Add("Ext", "a"));
			Assert.Equal(1, pluginParams.IndexOf("Ext"));
			Assert.Equal(-1, pluginParams.IndexOf("ext"));
			Assert.Equal(1, pluginParams.Remove("Separator"));
			Assert.Equal(1, pluginParams.Remove("Separator"));
			Assert.Equal(0, pluginParams.IndexOf("Ext"));
			Assert.Equal(0, pluginParams.Remove(0));

			TypesCollection types = new TypesCollection();
			// TypesCollection's Add returns the new index; removing index 5 is expected to return
			// 2.
			Assert.Equal(0, types.Add(typeof(string)));
			Assert.Equal(1, types.Add(typeof(int)));
			Assert.Equal(2, types.Add(typeof(long)));
			Assert.Equal(1, types.Remove(0));
			Assert.Equal(typeof(int), types[0]);
			Assert.Equal(2, types.Remove(5));
		}
	}
}

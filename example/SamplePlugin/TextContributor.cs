/*
 * Metadata contributor of the sample plug-in that works only on TextSource objects and refuses
 * other sources with null or false. Parsing turns each metadata line that a requested path accepts
 * into a string element, lets a known tag of TextPlugin add its data, and reads yyyy-MM-dd values
 * into DateTimeEx. When all items are asked for, it also adds elements for known tags the file
 * lacks. Updating and scrubbing change only the source's lines in memory; the source's Commit
 * writes the file.
 */
using System;
using System.Globalization;

using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Tags;
using SelveVia.ScavAPI.Common;

namespace SamplePlugin
{
	/// <summary>
	/// Parses, updates and scrubs the metadata lines of a text source
	/// </summary>
	public class TextContributor : IMetadataContributor
	{
		/// <summary>
		/// Dates are read and written only in this form with the invariant culture, so a date
		/// parsed here is written back as the same text.
		/// </summary>
		private const string DateFormat = "yyyy-MM-dd";

		public bool CanBeParsed(IAbstractSource source)
		{
			TextSource text = source as TextSource;
			// The all-"*" path accepts any line that parses, so a source qualifies once it holds
			// one metadata line. A file without any is refused.
			return text != null && text.IndexOf(DescriptorPath.Create("*", "*", "*")) != -1;
		}

		public RawSourceCollectionEx ParseMetadata(IAbstractSource source, DescriptorPathList descriptorPaths, EReturnedItemsType ReturnedItemsType)
		{
			TextSource text = source as TextSource;
			if(text == null)
				return null;

			TagInfoCollection tags = TextPlugin.CreateTags();
			RawSourceCollectionEx metadata = new RawSourceCollectionEx();
			foreach(string sLine in text.Lines)
			{
				DescriptorPath path;
				string sValue;
				// Lines that do not parse are skipped, and an empty requested list accepts every
				// path.
				if(!TextSource.TryParse(sLine, out path, out sValue) || !descriptorPaths.IsExists(path))
					continue;

				RawSourceElementEx element = new RawSourceElementEx(path.MetadataGroup, path.MetadataNamespace, path.Term, false, sValue, EType.String);
				int iTag = tags.IndexOf(path);
				if(iTag != -1)
					tags[iTag].ToRawSourceElement(element);

				DateTime date;
				// The element is created as String, so only the tag step above can make IsDateTime
				// true. A value not in yyyy-MM-dd form stays a string.
				if(element.IsDateTime && DateTime.TryParseExact(sValue, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
					element.Value = new DateTimeEx(date);

				metadata.Add(element);
			}

			// Known tags that the file lacks are returned without a value when all are asked for.
			if(ReturnedItemsType == EReturnedItemsType.RETURN_TYPE_ALL)
			{
				for(int i = 0; i < tags.Count; i++)
				{
					// A tag is added only if it is requested and no parsed element already matches
					// it, so this pass adds each tag at most once.
					if(descriptorPaths.IsExists(tags[i].DescriptorPath) && !metadata.IsExists(tags[i].DescriptorPath))
					{
						RawSourceElementEx element = new RawSourceElementEx();
						tags[i].ToRawSourceElement(element);
						metadata.Add(element);
					}
				}
			}

			PluginLog.Write("SamplePlugin parsed " + metadata.Count + " elements of " + text.FileName);
			return metadata;
		}

		public bool UpdateMetadata(IAbstractSource source, RawSourceCollectionEx metadata, EUpdateType updatetype)
		{
			TextSource text = source as TextSource;
			if(text == null)
				return false;

			for(int i = 0; i < metadata.Count; i++)
			{
				IRawValueEx element = metadata[i];
				RawSourceElementEx elementEx = element as RawSourceElementEx;
				// Elements marked ReadOnly, and those whose value is null, are skipped rather than
				// written as lines.
				if((elementEx != null && elementEx.ReadOnly) || element.Value == null)
					continue;

				// DateTimeEx values go back in DateFormat, and other values are converted with the
				// invariant culture, so a decimal is written with '.' on any machine.
				string sValue = (element.Value is DateTimeEx)
					? ((DateTimeEx)element.Value).Value.ToString(DateFormat, CultureInfo.InvariantCulture)
					: Convert.ToString(element.Value, CultureInfo.InvariantCulture);
				// Set replaces the first line the path accepts, or appends a new line when there
				// is none.
				text.Set(DescriptorPath.Create(element.MetadataGroup, element.MetadataNamespace, element.Term), sValue);
			}
			// The result is true for any TextSource, even when every element was skipped.
			return true;
		}

		public bool IsScrubSupported(IAbstractSource source)
		{
			return source is TextSource;
		}

		public bool CanScrub(IAbstractSource source, DescriptorPath descriptorPath)
		{
			TextSource text = source as TextSource;
			// The path acts as a pattern here, so an empty or "*" part matches any line's part.
			return text != null && text.IndexOf(descriptorPath) != -1;
		}

		public bool ScrubMetadata(IAbstractSource source, DescriptorPathList descriptorPaths)
		{
			TextSource text = source as TextSource;
			if(text == null)
				return false;

			// Every matching line is removed, and an empty list accepts every path, so it removes
			// all metadata lines. The result is false when no line was removed.
			int iRemoved = text.Lines.RemoveAll(delegate(string sLine)
			{
				DescriptorPath path;
				string sValue;
				return TextSource.TryParse(sLine, out path, out sValue) && descriptorPaths.IsExists(path);
			});
			return iRemoved > 0;
		}
	}
}

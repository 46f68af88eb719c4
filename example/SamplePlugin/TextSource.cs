using System;
using System.IO;
using System.Collections.Generic;

using SelveVia.ScavAPI.Common;

namespace SamplePlugin
{
	/// <summary>
	/// Creates the plug-in's sources
	/// </summary>
	public class TextSourceFactory : SourceFactoryBase
	{
		public override IAbstractSource CreateFrom(AbstractDataSourceBase dataSource)
		{
			return new TextSource(dataSource.FileName);
		}
	}

	/// <summary>
	/// The lines of a text file, kept in memory until Commit writes them
	/// </summary>
	internal class TextSource : AbstractDataSourceBase, ICommitableSource
	{
		public List<string> Lines;

		public TextSource(string sFileName) : base(sFileName)
		{
			Lines = new List<string>(File.ReadAllLines(sFileName));
		}

		/// <summary>
		/// Splits a line into its path and value; false if it is no metadata line
		/// </summary>
		public static bool TryParse(string sLine, out DescriptorPath path, out string sValue)
		{
			path = null;
			sValue = null;
			int iIndex = sLine.IndexOf(TextPlugin.Separator, StringComparison.Ordinal);
			if(iIndex <= 0 || sLine.Substring(0, iIndex).Split('/').Length != 3)
				return false;

			path = new DescriptorPath(sLine.Substring(0, iIndex));
			sValue = sLine.Substring(iIndex + TextPlugin.Separator.Length).Trim();
			return true;
		}

		/// <summary>
		/// Index of the first line whose path the given path accepts, -1 if there is none
		/// </summary>
		public int IndexOf(DescriptorPath descriptorPath)
		{
			return Lines.FindIndex(delegate(string sLine)
			{
				DescriptorPath path;
				string sValue;
				return TryParse(sLine, out path, out sValue) && descriptorPath.IsValid(path);
			});
		}

		/// <summary>
		/// Sets the value of a path, adding a line if there is none
		/// </summary>
		public void Set(DescriptorPath descriptorPath, string sValue)
		{
			string sLine = descriptorPath.ToString() + TextPlugin.Separator + sValue;
			int iIndex = IndexOf(descriptorPath);
			if(iIndex == -1)
				Lines.Add(sLine);
			else
				Lines[iIndex] = sLine;
		}

		public bool Commit()
		{
			File.WriteAllLines(FileName, Lines);
			PluginLog.Write("SamplePlugin wrote " + FileName);
			return true;
		}
	}
}

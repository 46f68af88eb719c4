using System;

using SelveVia.ScavAPI.Log;
using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Tags;
using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Collections;

namespace SamplePlugin
{
	/// <summary>
	/// Sample plug-in: metadata of text files that hold one Group/Namespace/Term=Value line each
	/// </summary>
	public class TextPlugin : IPluginInitializeEx
	{
		public const string PluginGuid = "{1A01A493-885C-446D-8C5C-2CA111446AA2}";

		// The host creates the initializer and the contributor as separate instances, so the
		// parameters are shared through this field.
		private static PluginParams s_Params = new PluginParams();

		public void Initialize(out PluginInfo pluginInfo)
		{
			InitializeEx(out pluginInfo, new PluginParams());
		}

		public void InitializeEx(out PluginInfo pluginInfo, PluginParams _params)
		{
			s_Params = _params;
			pluginInfo = new PluginInfo();
			pluginInfo.guid = PluginGuid;
			pluginInfo.descriptorPaths.Add(DescriptorPath.Create("Text", "*", "*"));
			PluginLog.Write("SamplePlugin initialized");
		}

		public void UnInitialize()
		{
			PluginLog.Write("SamplePlugin uninitialized");
		}

		public PluginParams Params
		{
			get { return s_Params; }
			set { s_Params = value; }
		}

		public TagInfoCollection Tags
		{
			get { return CreateTags(); }
		}

		public SonicCollectionBase SupportedParams
		{
			get
			{
				SonicStringsCollection names = new SonicStringsCollection();
				names.Add("Separator");
				return names;
			}
		}

		/// <summary>
		/// The separator between path and value: the Separator parameter, "=" by default
		/// </summary>
		internal static string Separator
		{
			get
			{
				int iIndex = s_Params.IndexOf("Separator");
				return (iIndex != -1 && s_Params[iIndex] is string) ? (string)s_Params[iIndex] : "=";
			}
		}

		internal static TagInfoCollection CreateTags()
		{
			TagInfoCollection tags = new TagInfoCollection();
			tags.Add(new TagInfo(DescriptorPath.Create("Text", "Doc", "Title"), EType.String, false));
			tags.Add(new TagInfo(DescriptorPath.Create("Text", "Doc", "Author"), EType.String, false));
			tags.Add(new TagInfo(DescriptorPath.Create("Text", "Doc", "Created"), EType.DateTime, false));
			return tags;
		}
	}

	/// <summary>
	/// The plug-in's own log, which the host hands its logger to
	/// </summary>
	public class PluginLog : PluginLogBase
	{
	}
}

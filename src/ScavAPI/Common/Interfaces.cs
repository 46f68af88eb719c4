/*
 * Contracts between host and plug-ins: initialization that reports a plug-in's info, a contributor
 * that parses, updates and scrubs a source, sources with an optional Commit, and factories that
 * create sources.
 */
using System;

using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Tags;
using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Common
{
	public interface IPluginInitialize
	{
		void Initialize(out PluginInfo pluginInfo);
		void UnInitialize();
	}

	public interface IPluginInitializeEx : IPluginInitialize
	{
		void InitializeEx(out PluginInfo pluginInfo, PluginParams _params);
		PluginParams Params { get; set; }
		TagInfoCollection Tags { get; }
		SonicCollectionBase SupportedParams { get; }
	}

	public interface IMetadataContributor
	{
		bool CanBeParsed(IAbstractSource source);
		/// <summary>
		/// An empty descriptor list accepts every path, as DescriptorPathList.IsExists returns true
		/// when Count is zero.
		/// </summary>
		RawSourceCollectionEx ParseMetadata(IAbstractSource source, DescriptorPathList descriptorPaths, EReturnedItemsType ReturnedItemsType);
		bool UpdateMetadata(IAbstractSource source, RawSourceCollectionEx metadata, EUpdateType updatetype);
		bool IsScrubSupported(IAbstractSource source);
		bool CanScrub(IAbstractSource source, DescriptorPath descriptorPath);
		bool ScrubMetadata(IAbstractSource source, DescriptorPathList descriptorPaths);
	}

	public interface IAbstractSource : IDisposable
	{
		string FileName { get; }
	}

	/// <summary>
	/// A source whose changes stay pending until Commit
	/// </summary>
	public interface ICommitableSource
	{
		/// <summary>
		/// In the sample plug-in, UpdateMetadata and ScrubMetadata change only the lines in memory,
		/// and Commit writes them to the file.
		/// </summary>
		bool Commit();
	}

	public interface IAbstractSourceFactory : IDisposable
	{
		IAbstractSource CreateFrom(AbstractDataSourceBase dataSource);
	}
}

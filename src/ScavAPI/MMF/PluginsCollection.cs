/*
 * Keeps one process-wide set of metadata plug-ins, keyed by their guid strings, and sends parse,
 * update, commit and scrub requests for a file to the plug-ins that accept it. Each file request
 * first calls GetListOfAcceptablePlugins, which filters plug-ins by metadata presence or by
 * extension, as AutoSelectPlugin chooses, and then by an optional selection callback. Parsing
 * merges every accepted plug-in's results, then adds computed "virtual" info elements and drops
 * the source tags fetched only to compute them. Updating runs the other way: virtual elements are
 * turned back into source tags before each plug-in gets the items in its own metadata groups. A
 * logger set here is passed to every held plug-in and to each one added later.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using SelveVia.ScavAPI.Log;
using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Tags;
using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Vocabulary;
using SelveVia.ScavAPI.Properties;
using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.MMF
{
	public sealed class PluginsCollection : SonicNameValueCollectionBase
	{
		/// <summary>
		/// Backing field for the singleton that This creates on first access; LoadFromDirectory
		/// also fills this same instance.
		/// </summary>
		private static PluginsCollection _this = null;

		private Vocabulary.Vocabulary m_Vocabulary = new Vocabulary.Vocabulary();
		private RSEProperties m_Properties = new RSEProperties();
		/// <summary>
		/// Chooses how GetListOfAcceptablePlugins matches plug-ins: true asks each plug-in whether
		/// the file holds its metadata, false matches by file extension. LoadFromConfig can
		/// overwrite it from the SelectionMode attribute.
		/// </summary>
		private bool m_bAutoMode = true;
		private ILogMessageEvent m_logMessageEvent = null;

		/// <summary>
		/// Cache of every plug-in's tag catalogue, built by the Tags getter on first use.
		/// </summary>
		private TagInfoCollection m_Tags = null;

		/// <summary>
		/// Selection callback signature: returning true keeps the plug-in for that file, and
		/// returning false leaves it out.
		/// </summary>
		public delegate bool PISelectionEvent(PluginAssembly _pa, string _sFileName);
		private PluginsCollection.PISelectionEvent m_OnPISelection = null;

		/// <summary>
		/// Private, so the only instance comes from the This property.
		/// </summary>
		private PluginsCollection()
            : base()
        {
        }

        public bool AutoSelectPlugin
		{
			get { return m_bAutoMode; }
			set { m_bAutoMode = value; }
		}

		/// <summary>
		/// Lazily creates the single shared instance on first read and returns that same object
		/// afterwards.
		/// </summary>
		public static PluginsCollection This
		{
			get
			{
				if(_this == null)
					_this = new PluginsCollection();

				return _this;
			}
		}

        public Vocabulary.Vocabulary Vocabulary
		{
			get { return m_Vocabulary; }
		}

		/// <summary>
		/// Returns the shared info-element set that ParseInfoElements,
		/// SettingInfoElementsDescriptorPathList and UpdateInfoElements read.
		/// </summary>
		public MMF.InfoElements.InfoElementsCollection InfoElements
		{
			get { return MMF.InfoElements.InfoElementsCollection.This; }
		}

		public RSEProperties RSEProperties
		{
			get { return m_Properties; }
		}

		/// <summary>
		/// The merged catalogue is built once, on first access, from the plug-ins held at that
		/// moment, and is then returned as is. This getter does not rebuild it when plug-ins are
		/// added or removed later. UpdateInfoElements reads it to describe source tags that a
		/// re-parse did not return.
		/// </summary>
		public TagInfoCollection Tags
        {
            get
            {
                if(this.m_Tags == null)
				{
					this.m_Tags = new TagInfoCollection();
			
					for (int i = 0; i < this.Count;i++)
					{
						TagInfoCollection tags = this[i].Tags;
						this.m_Tags.Add(tags);
					}
				}
            
				return this.m_Tags;
			}
        }

		/// <summary>
		/// An out-of-range index gives null instead of throwing. The guid indexer relies on this:
		/// an unknown guid yields -1, and so null.
		/// </summary>
		public new PluginAssembly this[int iIndex]
		{
			get 
			{
				if(iIndex >=0 && iIndex < base.Count)
					return (PluginAssembly)m_alObjects[iIndex];

				return null;
			}
		}

		/// <summary>
		/// The key is looked up in Guid.ToString()'s default lowercase, hyphenated form. It finds a
		/// plug-in only when the stored guid string has that same form.
		/// </summary>
		public PluginAssembly this[Guid guid]
		{
			get 
			{
				int iIndex = m_alNames.IndexOf(guid.ToString());
				return this[iIndex];
			}
		}

        public ILogMessageEvent Logger
		{
			get 
			{ 
				return m_logMessageEvent;  
			}
			
			// The new logger is pushed only when it differs by reference, and then to every
			// plug-in already held. Add does the same for plug-ins added later, so all of them
			// share one logger.
			set 
			{
				if(m_logMessageEvent != value)
				{
					m_logMessageEvent = value;
					for(int i=0;i<base.Count;i++)
					{
						PluginAssembly pa = this[i];
						pa.SetupLog(m_logMessageEvent);
					}
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether any of the plugin instances 
		/// in this collection should be committed.
		/// </summary>
		/// <value>true if call Commit() method is required, otherwise false.</value>
		public bool ShouldCommit
		{
			// Stops at the first plug-in that reports pending changes. An empty collection gives
			// false.
			get
			{
				for(int i=0;i<this.Count;i++)
					if(this[i].ShouldCommit)
						return true;
				return false;
			}
		}

        /// <summary>
        /// Optional callback consulted by GetListOfAcceptablePlugins after the mode check. When it
        /// is null, every plug-in that passes the mode check is accepted.
        /// </summary>
        public PISelectionEvent OnPluginSelect
        {
            get { return m_OnPISelection; }
            set { m_OnPISelection = value; }
        }

		// ******************************** Main ********************************

		public new int Remove(int iIndex)
        {
			// An out-of-range index leaves the collection untouched and just returns the current
			// Count.
			if(iIndex >= 0 && iIndex < m_alObjects.Count)
				return base.Remove(iIndex);
			
			return Count;
		}

        public int Remove(Guid guid)
        {
			// Unknown guids leave the collection unchanged. The key is compared in Guid.ToString()
			// form.
			if(m_alNames.IndexOf(guid.ToString()) != -1)
				return base.Remove(guid.ToString());

			return Count;
		}

		/// <summary>
		/// Removes a ScavAPI plug-in from this collection.  
		/// </summary>
		/// <param name="assembly">PluginAssembly instance to remove</param>
		/// <returns>The new size of this collection</returns>
		public int Remove(PluginAssembly assembly)
		{
			// A plug-in with no PluginInfo cannot be keyed, so nothing is removed. Otherwise the
			// key is its PluginInfo.guid string, used exactly as stored.
			if(assembly.PluginInfo != null)
			{
				int iIndex = m_alNames.IndexOf(assembly.PluginInfo.guid);
				if(iIndex != -1)
					return Remove(iIndex);
			}

			return Count;
		}

        /// <summary>
		/// Adds a ScavAPI plug-in to this collection.
		/// </summary>
		/// <param name="assembly">PluginAssembly instance to add to collection</param>
		/// <returns>The new size of this collection</returns>
		public int Add(Guid guid, PluginAssembly assembly)
		{
			// A guid that is already present wins over the new assembly, and that check comes
			// before the initialization check. The caller's guid, not the plug-in's own
			// PluginInfo.guid, becomes the key.
			if(m_alNames.IndexOf(guid.ToString()) == -1)
			{
                if (!assembly.IsInitialized)
                    return Count;
				
				assembly.SetupLog(m_logMessageEvent);
			
				return base.Add(guid.ToString(), assembly);
			}

			return Count;
		}

        /// <summary>
		/// Adds a ScavAPI plug-in to this collection.
		/// </summary>
		/// <param name="assembly">PluginAssembly instance to add to collection</param>
		/// <returns>The new size of this collection</returns>
		public int Add(PluginAssembly assembly)
		{
            // Uninitialized assemblies are rejected before PluginInfo is read. The key is
            // PluginInfo.guid exactly as stored, so a second plug-in with the same key is ignored.
            if (!assembly.IsInitialized)
                return Count;

			if(m_alNames.IndexOf(assembly.PluginInfo.guid) == -1)
			{
				assembly.SetupLog(m_logMessageEvent);

				return base.Add(assembly.PluginInfo.guid, assembly);
			}
			
			return Count;
		}

        /// <summary>
		/// Adds a ScavAPI plug-in to this collection.
		/// </summary>
		/// <param name="sFileName">Pathname to the ScavAPI plug-in</param>
		/// <returns>The new size of this collection</returns>
		public int Add(string sFileName)
		{
			// Create can return null for a file it cannot load, and then Count is returned
			// unchanged.
			PluginAssembly pa = PluginAssembly.Create(sFileName);
			if(pa != null)
			{								   
				return Add(pa);
			}

			return Count;
		}

        /// <summary>
		/// Gets the guid value for the element at the specified index.
		/// </summary>
		/// <param name="iIndex">Index of plugin assembly</param>
		/// <returns>The guid value for the specified index</returns>
        public Guid KeyByIndex(int iIndex)
        {
			// Turns the stored name string back into a Guid. An out-of-range index gives
			// Guid.Empty.
			if(iIndex >=0 && iIndex < m_alObjects.Count)
				return new Guid((string)m_alNames[iIndex]);
			
			return Guid.Empty;
        }

        /// <summary>
        /// Called by every file operation here. sFileName may be null when the caller used an
        /// overload without a file name, and it is passed through to the plug-in checks unchanged.
        /// </summary>
        public PluginAssembly[] GetListOfAcceptablePlugins(string sFileName)
        {
            ArrayList list = new ArrayList();

            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    PluginAssembly pa = this[i];

                    // Auto mode asks each plug-in whether the file carries its metadata; manual
                    // mode only checks the file extension. In both branches the selection
                    // callback, if set, can still reject the plug-in.
                    if (m_bAutoMode)
                    {
                        if (pa.IsMetadataExists(sFileName))
                        {
                            if (m_OnPISelection != null)
                            {
                                if (m_OnPISelection(pa, sFileName))
                                    list.Add(pa);
                            }
                            else
                            {
                                list.Add(pa);
                            }
                        }
                    }
                    else
                    {
                        if (pa.IsExtensionAccepted(sFileName))
                        {
                            if (m_OnPISelection != null)
                            {
                                if (m_OnPISelection(pa, sFileName))
                                    list.Add(pa);
                            }
                            else
                            {
                                list.Add(pa);
                            }
                        }
                    }
                }
            }
            catch { }

            return (PluginAssembly[])list.ToArray( typeof( PluginAssembly ) );
        }

		/// <summary>
		/// Loads a configuration file at the specified path
		/// </summary>
        /// <param name="sFileName">Path and name of the file to load</param>
		public bool LoadFromConfig(string sFileName)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(sFileName); 

				XmlNode plugins = doc.DocumentElement["Plugins"];
			
				if(plugins == null)
					return false;

				XmlAttribute attr = plugins.Attributes["SelectionMode"];

				if(attr != null)
				{
					// Any SelectionMode value other than "auto" (after trimming, in any letter
					// case) selects extension matching.
					m_bAutoMode = (attr.Value.Trim().ToLower() == "auto");
				}

				if(plugins.HasChildNodes)
				{
					for (int i=0; i < plugins.ChildNodes.Count; i++)
					{
						try
						{
							// Each child is handled on its own: non-element nodes and Items
							// without a Path are skipped, and an exception on one item is
							// swallowed so the loop goes on with the next.
							XmlNode item   = plugins.ChildNodes[i];
							
							if(item.NodeType != XmlNodeType.Element)
								continue;

							if (item.Name == "Item")
							{																						
								XmlNode node = item["Path"];

								if (node == null )
									continue;

								// Path is required and is read as the plug-in file. Extensions
								// (trimmed) and Params are optional and are applied only when
								// Create returns an assembly.
								PluginAssembly pluginAssembly = PluginAssembly.Create( node.InnerText );
							
								if(pluginAssembly != null)
								{
									node = item["Extensions"];
									if (node != null)
									{
                                        pluginAssembly.Extensions.FromString(node.InnerText.Trim());
									}

									node = item["Params"];
									if (node != null)
									{
										pluginAssembly.LoadParams( node );
									}
								}
							}
						}
						catch
						{
						}
					}
				}
				
				return true;
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// Returns the items whose MetadataGroup matches one of the plug-in's descriptor groups,
        /// ignoring letter case. The break stops one item from being added twice. For groups
        /// {"EXIF","XMP"} and items in "exif", "IPTC" and "Xmp", the result holds the exif and Xmp
        /// items. When nothing matches, it returns null, not an empty collection, and
        /// UpdateMetadata skips that plug-in.
        /// </summary>
        internal RawSourceCollectionEx CheckMetadataForUpdates(RawSourceCollectionEx _metadata, PluginAssembly _pa, EUpdateType _type)
		{
			RawSourceCollectionEx items = null;

			string[] descriptors = _pa.PluginInfo.descriptorPaths.MetadataGroups();
			for(int i=0;i<_metadata.Count;i++)
			{
				foreach (string descriptor in descriptors)
				{
					if(_metadata[i].MetadataGroup.ToLower() == descriptor.ToLower())
					{
						if(items == null)
							items = new RawSourceCollectionEx();

						items.Add( _metadata[i] );
						break;
					}
				}
			}

			return items;
		}

#region Parsing
		/// <summary>
		/// Every overload below funnels into the three-argument form. The defaults are a null file
		/// name, DescriptorPathList.CreateList() for the paths, and RETURN_TYPE_PARSED_ONLY for the
		/// returned items.
		/// </summary>
		public RawSourceCollectionEx ParseMetadata()
		{
			return ParseMetadata(null, DescriptorPathList.CreateList());
		}

		public RawSourceCollectionEx ParseMetadata(string[] descriptorPaths)
		{
			return ParseMetadata(null, descriptorPaths);
		}

		public RawSourceCollectionEx ParseMetadata(DescriptorPathList descriptorPaths)
		{
			return ParseMetadata(null, descriptorPaths);
		}

		public RawSourceCollectionEx ParseMetadata(string[] descriptorPaths, EReturnedItemsType ReturnedItemsType)
		{
			return ParseMetadata(null, descriptorPaths, ReturnedItemsType);
		}

		public RawSourceCollectionEx ParseMetadata(DescriptorPathList descriptorPaths, EReturnedItemsType ReturnedItemsType)
		{
			return ParseMetadata(null, descriptorPaths, ReturnedItemsType);
		}

		public RawSourceCollectionEx ParseMetadata(string sFileName)
		{
			return ParseMetadata(sFileName, DescriptorPathList.CreateList());
		}

		public RawSourceCollectionEx ParseMetadata(string sFileName, string[] descriptorPaths)
		{
			return ParseMetadata(sFileName, new DescriptorPathList(descriptorPaths));
		}

		public RawSourceCollectionEx ParseMetadata(string sFileName, DescriptorPathList descriptorPaths)
		{
			return ParseMetadata(sFileName, descriptorPaths, EReturnedItemsType.RETURN_TYPE_PARSED_ONLY);
		}

		public RawSourceCollectionEx ParseMetadata(string sFileName, string[] descriptorPaths, EReturnedItemsType ReturnedItemsType)
		{
			return ParseMetadata(sFileName, new DescriptorPathList(descriptorPaths), ReturnedItemsType);
		}

		public RawSourceCollectionEx ParseMetadata(string sFileName, DescriptorPathList descriptorPaths, EReturnedItemsType ReturnedItemsType)
		{
			// The plug-ins are chosen first. The requested paths are then widened with the sources
			// of any requested info element, so that the plug-ins also return the values those
			// elements are computed from.
			PluginAssembly[] pas = GetListOfAcceptablePlugins(sFileName);

            DescriptorPathList dpList = SettingInfoElementsDescriptorPathList(descriptorPaths);

			RawSourceCollectionEx metadata = new RawSourceCollectionEx();
	
			// Each plug-in's results are appended in plug-in order. Null or empty results are
			// skipped.
			for (int i=0; i < pas.Length; i++)
			{
				RawSourceCollectionEx temp = pas[i].ParseMetadata(true, sFileName, dpList, ReturnedItemsType);

				if(temp == null || temp.Count <= 0)
					continue;

				for (int j=0; j < temp.Count; j++)
				{
					metadata.Add( temp[j] );
				}
			}

            // The caller's original path list is passed as the source list so that sources fetched
            // only for computing are removed again.
            ParseInfoElements(ref metadata, dpList, descriptorPaths);

			return metadata;
		}

        public bool UpdateMetadata(string sFileName, RawSourceCollectionEx metadata)
        {
			return UpdateMetadata(sFileName, metadata, EUpdateType.UPDATE_ALL);
        }		

        public bool UpdateMetadata(string sFileName, RawSourceCollectionEx metadata, EUpdateType updatetype)
        {
            // This must run before the plug-ins are asked: it replaces virtual elements in
            // metadata with the real source tags they map to, so the plug-ins only receive tags
            // they can write.
            UpdateInfoElements(sFileName, ref metadata, updatetype);

            PluginAssembly[] pas = GetListOfAcceptablePlugins(sFileName);
		
			for (int i=0; i < pas.Length; i++)
			{
                // Each plug-in gets only the items in its own metadata groups. Plug-ins with no
                // matching items are not called.
                RawSourceCollectionEx items = CheckMetadataForUpdates(metadata, pas[i], updatetype);
				if(items != null)
				{
                    pas[i].UpdateMetadata(true, sFileName, items, updatetype);
				}
			}

			return true;
		}

        public bool Commit()
        {
            // Commits the plug-ins in index order. An exception from one ends the loop, so the
            // rest are not committed.
            for (int i = 0; i < this.Count; i++)
            {
                PluginAssembly pa = this[i];
                pa.Commit();
            }

            return true;
        }
#endregion Parsing

#region Info Elements

        /// <summary>
        /// _descriptors is the widened list from SettingInfoElementsDescriptorPathList;
        /// _sourceDescriptors is what the caller asked for. An element is computed only if it was
        /// requested, is not already in the metadata, and reports that it can be determined from
        /// it.
        /// </summary>
        internal void ParseInfoElements(ref RawSourceCollectionEx _metadata, DescriptorPathList _descriptors, DescriptorPathList _sourceDescriptors)
        {
            if (this.InfoElements != null)
            {
                for (int i = 0; i < this.InfoElements.Count; i++)
                {
                    MMF.InfoElements.InfoElement ie = this.InfoElements[i];

                    if (_descriptors.IsExists(ie.DescriptorPath))
                    {
                        if (!_metadata.IsExists(ie.DescriptorPath) && ie.CanDetermine(_metadata))
                        {
                            try
                            {
                                RawSourceElementEx rse = new RawSourceElementEx(
                                    ie.DescriptorPath.MetadataGroup
                                    , ie.DescriptorPath.MetadataNamespace
                                    , ie.DescriptorPath.Term
                                    , ie.ReadOnly
                                    , null
                                    , ie.ParseCodeDetails.ResultType);

                                // The value comes from the already-merged metadata, so this must
                                // run after every plug-in's results have been added.
                                rse.Value = ie.ExecuteParse(_metadata);

                                // Vocabulary and property setup use the static ones on
                                // PluginAssembly, not this collection's m_Vocabulary and
                                // m_Properties.
                                if (PluginAssembly.Vocabulary != null)
                                    PluginAssembly.Vocabulary.SetupAlternate(rse);

                                if (PluginAssembly.RSEProperties != null)
                                    PluginAssembly.RSEProperties.SetupProperties(rse);

                                ie.Properties.ToRawSourceElement(rse);

                                // UpdateInfoElements relies on this flag to recognise computed
                                // elements and turn them back into source tags.
                                rse.Properties.Add("IsVirtual", true);

                                _metadata.Add(rse);
                            }
                            catch
                            {
                                // A failing element is skipped, but the finally block still runs
                                // first, so its helper sources are removed either way.
                                continue;
                            }
                            finally
                            {
                                // Removes sources that were fetched only to compute this element.
                                // For example, a request for [A], where A aggregates B and C, is
                                // widened to [B, C, A]. After A is computed, B and C are removed
                                // because the caller did not ask for them; had the caller asked
                                // for [A, B], B would stay. This cleanup runs only for elements
                                // that were actually attempted.
                                if (_sourceDescriptors != null)
                                {
                                    DescriptorPathList aggregated = ie.Aggregated;
                                    for (int j = 0; j < aggregated.Count; j++)
                                    {
                                        if (_descriptors.IsExists(aggregated[j]) && !_sourceDescriptors.IsExists(aggregated[j]))
                                        {
                                            _metadata.Remove(aggregated[j]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the widened request list: for each requested info element, its aggregated sources
        /// that were not asked for come first, then the whole original list. With [A] and A
        /// aggregating B and C, the result is [B, C, A].
        /// </summary>
        internal DescriptorPathList SettingInfoElementsDescriptorPathList(DescriptorPathList _descriptors)
        {
            DescriptorPathList _return = new DescriptorPathList();

            if (this.InfoElements != null)
            {
                for (int i = 0; i < this.InfoElements.Count; i++)
                {
                    MMF.InfoElements.InfoElement ie = this.InfoElements[i];

                    if (_descriptors.IsExists(ie.DescriptorPath))
                    {
                        DescriptorPathList aggregated = ie.Aggregated;
                        for (int j = 0; j < aggregated.Count; j++)
                        {
                            if (!_descriptors.IsExists(aggregated[j]))
                            {
                                _return.Add(aggregated[j]);
                            }
                        }
                    }
                }
            }            

            _return.Add(_descriptors);

            return _return;
        }

        /// <summary>
        /// Replaces each virtual element with the source tags computed back from its value. The
        /// results are held in processed and appended only after the scan, so the loop never visits
        /// them.
        /// </summary>
        internal void UpdateInfoElements(string sFileName, ref RawSourceCollectionEx _metadata, EUpdateType _type)
        {
            int pos = 0;
            RawSourceCollectionEx processed = new RawSourceCollectionEx();

            while (pos < _metadata.Count)
            {
                if (_metadata[pos] is RawSourceElementEx)
                {
                    RawSourceElementEx rse = (RawSourceElementEx)_metadata[pos];

                    // Only elements flagged IsVirtual by ParseInfoElements are turned back. When
                    // the element has no descriptor path, one is built from its group, namespace
                    // and term.
                    int index = rse.Properties.IndexOf("IsVirtual");
                    if (index != -1)
                    {
                        DescriptorPath descriptorPath = rse.DescriptorPath;
                        if (descriptorPath == null)
                            descriptorPath = DescriptorPath.Create(rse.MetadataGroup, rse.MetadataNamespace, rse.Term);

                        MMF.InfoElements.InfoElement ie = this.InfoElements[descriptorPath];
                        if (ie != null)
                        {
                            DescriptorPathList aggregated = ie.Aggregated;
                            // The file is parsed again for the element's sources with
                            // RETURN_TYPE_ALL, so ExecuteUpdate has a full set of source elements
                            // to write into.
                            RawSourceCollectionEx dataset = this.ParseMetadata(sFileName, aggregated, EReturnedItemsType.RETURN_TYPE_ALL);

                            // When fewer sources came back than were aggregated, each missing one
                            // is supplied. It comes from the Tags catalogue if a tag matches;
                            // otherwise it is a bare element of Undefined type carrying that
                            // descriptor path.
                            if (dataset.Count < aggregated.Count)
                            {
                                for (int j = 0; j < aggregated.Count; j++)
                                {
                                    if (!dataset.IsExists(aggregated[j]))
                                    {
                                        TagInfoCollection tags = this.Tags;
                                        int iIndex = tags.IndexOf( aggregated[j] );
                                        if(iIndex != -1)
                                        {
                                            RawSourceElementEx temp = new RawSourceElementEx();
                                            tags[iIndex].ToRawSourceElement(temp);
                                            dataset.Add(temp);
                                        }
                                        else
                                        {
                                            RawSourceElementEx temp = new RawSourceElementEx( 
                                                aggregated[j].MetadataGroup
                                                , aggregated[j].MetadataNamespace
                                                , aggregated[j].Term
                                                , false
                                                , null
                                                , EType.Undefined );
                                            temp.DescriptorPath = aggregated[j];
                                                
                                            dataset.Add(temp);
                                        }
                                    }
                                }
                            }

                            // ExecuteUpdate fills the dataset by reference. Only elements whose
                            // type ended up defined are kept, so placeholders left unfilled are
                            // dropped.
                            if (ie.ExecuteUpdate(rse, ref dataset)) 
                            {
                                for (int j = 0; j < dataset.Count; j++)
                                {
                                    if (((RawSourceElementEx)dataset[j]).CurrentType != EType.Undefined)
                                    {
                                        processed.Add(dataset[j]);
                                    }
                                }
                            }

                            // The virtual element is removed whether or not the update succeeded.
                            // pos is not advanced because RemoveAt shifts the next item into
                            // place. For example, with [X (virtual), Y], X is removed, Y moves to
                            // index 0 and is checked next.
                            _metadata.RemoveAt(pos);
                            continue;
                        }

                    }
                }
                // Reached for plain elements, for non-RawSourceElementEx items, and for virtual
                // elements with no matching info element; all of these stay in the metadata.
                pos++;
            }

            for (int i = 0; i < processed.Count; i++)
            {
                _metadata.Add(processed[i]);
            }
        }

#endregion Info Elements

#region Scrubbing
        /// <summary>
        /// Checks file for scrubbing ability
        /// </summary>
        /// <returns>true if scrubbing supported, false - otherwise</returns>
        public bool IsScrubSupported()
        {
            // A null file name is passed through to plug-in selection and to each plug-in's check.
            return IsScrubSupported(null);
        }

        /// <summary>
        /// Checks file for scrubbing ability
        /// </summary>
        /// <param name="sFileName">Full path to scrubbing file</param>
        /// <returns>true if scrubbing supported, false - otherwise</returns>
        public bool IsScrubSupported(string sFileName)
        {
            // Returns true at the first accepted plug-in that supports scrubbing. With no accepted
            // plug-ins, the result is false.
            PluginAssembly[] pas = GetListOfAcceptablePlugins(sFileName);

            for (int i = 0; i < pas.Length; i++)
            {
                if (pas[i].IsScrubSupported(sFileName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks metadata for scrubbing ability
        /// </summary>
        /// <param name="_descriptorPath">Descriptor path to metadata (scrubbing element)</param>
        /// <returns>true if scrubbing supported, false - otherwise</returns>
        public bool CanScrub(DescriptorPath _descriptorPath)
        {
            return CanScrub(null, _descriptorPath);
        }


        /// <summary>
        /// Checks metadata for scrubbing ability
        /// </summary>
        /// <param name="_descriptors">Collection of descriptor paths to metadata(scrubbing elements)</param>
        /// <returns>true if scrubbing supported, false - otherwise</returns>
        public bool CanScrub(DescriptorPathList _descriptors)
        {
            return CanScrub(null, _descriptors);
        }

        /// <summary>
        /// Checks metadata for scrubbing ability
        /// </summary>
        /// <param name="sFileName">Full path to scrubbing file</param>
        /// <param name="_descriptorPath">Descriptor path to metadata</param>
        /// <returns>true if scrubbing supported, false - otherwise</returns>
        public bool CanScrub(string sFileName, DescriptorPath _descriptorPath)
        {
            // A null path gives false at once. Otherwise the single path is wrapped in a list for
            // the list overload.
            if (_descriptorPath == null)
                return false;

            DescriptorPathList list = new DescriptorPathList();
            list.Add(_descriptorPath);

            return CanScrub(sFileName, list);
        }

        /// <summary>
        /// Checks metadata for scrubbing ability
        /// </summary>
        /// <param name="sFileName">Full path to scrubbing file</param>
        /// <param name="_descriptors">Collection of descriptor paths to metadata</param>
        /// <returns>true if scrubbing supported, false - otherwise</returns> 
        public bool CanScrub(string sFileName, DescriptorPathList _descriptors)
        {
            // True as soon as any accepted plug-in can scrub the given paths.
            PluginAssembly[] pas = GetListOfAcceptablePlugins(sFileName);

            for (int i = 0; i < pas.Length; i++)
            {
                if (pas[i].CanScrub(sFileName, _descriptors))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Scrubs a metadata from file at any supported type
        /// </summary>
        /// <param name="_descriptorPath">Path to metadata</param>
        /// <returns> true if metadata removed, false - otherwise</returns>
        public bool ScrubMetadata(DescriptorPath _descriptorPath)
        {
            return ScrubMetadata(null, _descriptorPath);
        }

        /// <summary>
        /// Scrubs a metadata from file at any supported type
        /// </summary>
        /// <param name="_descriptors">Collection of descriptor paths to metadata</param>
        /// <returns>true if at least one tag removed, false - otherwise</returns>
        public bool ScrubMetadata(DescriptorPathList _descriptors)
        {
            return ScrubMetadata(null, _descriptors);
        }

        /// <summary>
        /// Scrubs a metadata from file at any supported type
        /// </summary>
        /// <param name="sFileName">Full path to scrubbing file</param>
        /// <param name="_descriptorPath">Path to metadata</param>
        /// <returns>true if scrubbing finished successfully, false - otherwise</returns>
        public bool ScrubMetadata(string sFileName, DescriptorPath _descriptorPath)
        {
            // A null path gives false without asking any plug-in.
            if (_descriptorPath == null)
                return false;

            DescriptorPathList list = new DescriptorPathList();
            list.Add(_descriptorPath);

            return ScrubMetadata(sFileName, list);
        }

        /// <summary>
        /// Scrubs a metadata from file at any supported type
        /// </summary>
        /// <param name="sFileName">Full path to scrubbing file</param>
        /// <param name="_descriptors">Collection of descriptor paths to metadata</param>
        /// <returns>true of at least one tag removed, false - otherwise</returns>
        public bool ScrubMetadata(string sFileName, DescriptorPathList _descriptors)
        {
            PluginAssembly[] pas = GetListOfAcceptablePlugins(sFileName);

            bool success = false;

            for (int i = 0; i < pas.Length; i++)
            {
                // The plug-in call comes before success so that every accepted plug-in scrubs.
                // Written the other way round, the short-circuit would skip every plug-in after
                // the first success.
                success = pas[i].ScrubMetadata(sFileName, _descriptors) || success;
            }

            return success;
        }
#endregion Scrubbing

		/// <summary>
		/// Loads ScavAPI plug-ins from DLL files in a directory with sFileMask (see Directory class in .NET Framework).  
		/// </summary>
		/// <param name="sDirectoryPath">Directory path</param>
        /// <param name="sFileMask">File mask or empty string.</param>
        public static PluginsCollection LoadFromDirectory(string sDirectoryPath, string sFileMask)
        {
			// Fills the shared singleton, not a new collection, and always returns it. A missing
			// or unreadable directory is swallowed and leaves the singleton as it was.
			try
			{
            string[] files = Directory.GetFiles(sDirectoryPath, sFileMask);

            foreach (string f in files)
            {
                try
                {
                    // Each file is tried on its own: files that Create rejects, or whose guid
                    // string is not a valid Guid, are skipped without stopping the loop.
                    PluginAssembly pa = PluginAssembly.Create(f);
                    if (pa != null)
                        This.Add(new Guid(pa.PluginInfo.guid), pa);
                }
                catch
                {
                }
            }
			
			}
			catch
			{
			}

			return This;
        }

		/// <summary>
		/// Loads all ScavAPI plug-ins from DLL files in a directory.
		/// </summary>
		/// <param name="sDirectoryPath">Plug-in DLL directory path</param>
		public static PluginsCollection LoadFromDirectory(string sDirectoryPath)
		{			
			// "*.*" takes every file in the directory; those that are not plug-ins are skipped one
			// by one in the mask overload.
			return LoadFromDirectory(sDirectoryPath, "*.*");
		}
    }
}

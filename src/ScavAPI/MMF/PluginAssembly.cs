/*
 * Loads a plugin assembly from a file and keeps its public classes that implement at least one
 * interface; an initializer and metadata contributors are then created from those types. Load
 * calls Close first, collects the types, calls Initialize, and only after that succeeds creates a
 * contributor for each IMetadataContributor type. Create registers a loaded instance in the shared
 * PluginsCollection, and Dispose removes it again. The parse, update, scrub and commit methods all
 * share one cached source in m_Source, which GetSource opens, reuses or replaces. Tags are built
 * from the initializer's tags plus the dynamic tags that the shared InfoElementsCollection derives
 * from them, both in Initialize and in the Params setter.
 */
namespace SelveVia.ScavAPI.MMF
{
	#region General Using Directives
	using System;
	using System.IO;
	using System.Xml;
	using System.Reflection;
	#endregion
	#region Assembly Using Directives
	using SelveVia.ScavAPI.Log;
	using SelveVia.ScavAPI.Data;
	using SelveVia.ScavAPI.Tags;
	using SelveVia.ScavAPI.Common;
	using SelveVia.ScavAPI.Vocabulary;
	using SelveVia.ScavAPI.Properties;
	using SelveVia.ScavAPI.Collections;
	#endregion
	/// <summary>
	/// Owns one loaded plugin and the objects created from it. Dispose disposes the type and
	/// contributor collections, so an instance cannot be loaded again afterwards.
	/// </summary>
	public class PluginAssembly: IDisposable
	{
		#region DLL Imports Section
		#endregion
		#region Declares Section
		/// <summary>
		/// Filled through the initializer's out parameter. It is null until Initialize succeeds and
		/// is reset by UnInitialize and Close.
		/// </summary>
		private PluginInfo		m_PluginInfo		= null;
		private Assembly		m_Assembly			= null;
		private TypesCollection	m_Types				= new TypesCollection();
		private String			m_sPluginFileName	= "";
		private ContributorCollection	m_Contributors	= new ContributorCollection();
		/// <summary>
		/// Holds an instance of the last type in m_Types that implements IPluginInitialize. The
		/// scan does not stop at the first match, so a later match replaces an earlier one.
		/// </summary>
		private IPluginInitialize m_pInitializer	= null;
		/// <summary>
		/// The one source shared by every metadata operation. Switching to another file disposes
		/// the previous source.
		/// </summary>
		private IAbstractSource m_Source			= null;
		/// <summary>
		/// While this collection is empty, IsExtensionAccepted accepts every file name.
		/// </summary>
		private FileFormat m_Extensions				= new FileFormat();
		/// <summary>
		/// Stays null unless the initializer implements IPluginInitializeEx or Params is set.
		/// </summary>
		private TagInfoCollection m_Tags			= null;
		/// <summary>
		/// Makes a second Dispose call do nothing.
		/// </summary>
		private Boolean m_bDisposed					= false;
		#endregion
		#region Construction
		public PluginAssembly()
		{
		}
		/// <summary>
		/// These constructors do not scan the assembly, so m_Types and m_Contributors start empty
		/// and Initialize finds no initializer.
		/// </summary>
		internal PluginAssembly(Assembly assembly)
		{
			m_Assembly = assembly;
		}
		internal PluginAssembly(Assembly assembly, PluginInfo pluginInfo): this(assembly)
		{
			m_PluginInfo = pluginInfo;
		}
		/// <summary>
		/// The Boolean result of Load is dropped here. A failed load leaves an unregistered
		/// instance with IsInitialized false, whereas Create returns null in that case.
		/// </summary>
		public PluginAssembly(String sFileName): this()
		{
			this.Load(sFileName);
		}
		#endregion
		//--------------------------------------------------------
		#region Public Properties Section
		public Boolean IsInitialized {get{return (m_PluginInfo != null && m_pInitializer != null);}}
		public String PluginFileName {get{return m_sPluginFileName;}}
		public ContributorCollection Contributors {get{return m_Contributors;}}
		public PluginInfo PluginInfo {get{return m_PluginInfo;}}
		public TypesCollection Types {get{return m_Types;}}
		public TagInfoCollection Tags {get{return m_Tags;}}
		public FileFormat Extensions {get{return m_Extensions;}}
		/// <summary>
		/// Returns an empty string while no source is open.
		/// </summary>
		public String MetadataFileName
		{
			get
			{
				if (m_Source != null)
				{
					return m_Source.FileName;
				}
				return "";
			}
		}
		/// <summary>
		/// Commit does real work only in this case. For any other source it returns true and does
		/// nothing.
		/// </summary>
		public Boolean ShouldCommit
		{
			get
			{
				if (m_Source is ICommitableSource)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Requires m_Assembly to be set. Each access reads the version resource of the assembly
		/// file again.
		/// </summary>
		public System.Diagnostics.FileVersionInfo AssemblyVersion{get{return System.Diagnostics.FileVersionInfo.GetVersionInfo(m_Assembly.Location);}}
		/// <summary>
		/// Returns null when there is no initializer or it lacks IPluginInitializeEx.
		/// </summary>
		public PluginParams Params
		{
			get
			{
				if (m_pInitializer == null) return null;
				if (m_pInitializer is IPluginInitializeEx)
				{
					return (m_pInitializer as IPluginInitializeEx).Params;	
				}
				return null;
			}
			set
			{
				// Setting Params on a plugin without IPluginInitializeEx is silently ignored.
				// Otherwise the tags are rebuilt, because they may depend on the new params.
				if (m_pInitializer != null && (m_pInitializer is IPluginInitializeEx))
				{
					(m_pInitializer as IPluginInitializeEx).Params = value;
					// The dynamic tags are appended after the plugin's own tags. They are derived
					// from those tags, so they can only be fetched after them.
					TagInfoCollection dynamicTags = null;
					m_Tags = new TagInfoCollection();
					m_Tags.Add((m_pInitializer as IPluginInitializeEx).Tags);
					if (m_Tags.Count > 0)
					{
						dynamicTags = SelveVia.ScavAPI.MMF.InfoElements.InfoElementsCollection.This.GetTags(m_Tags);
						if (dynamicTags != null && dynamicTags.Count > 0) m_Tags.Add(dynamicTags);
					}
				}
			}
		}
		public SonicCollectionBase SupportedParams
		{
			get
			{
				if (m_pInitializer == null) return null;
				if (m_pInitializer is IPluginInitializeEx)
				{
					return (m_pInitializer as IPluginInitializeEx).SupportedParams;
				}
				return null;
			}
		}
		/// <summary>
		/// These statics come from process-wide singletons, so every plugin instance sees the same
		/// objects.
		/// </summary>
		public static Vocabulary Vocabulary {get{return PluginsCollection.This.Vocabulary;}}
		public static InfoElements.InfoElementsCollection InfoElements {get{return SelveVia.ScavAPI.MMF.InfoElements.InfoElementsCollection.This;}}
		public static RSEProperties RSEProperties {get{return PluginsCollection.This.RSEProperties;}}
		#endregion
		//--------------------------------------------------------
		#region Public Static Section
		#endregion
		//--------------------------------------------------------
		#region Public Methods
		public Boolean Initialize(){return this.Initialize(null);}
		/// <summary>
		/// _params takes effect only with an IPluginInitializeEx initializer; a plain initializer
		/// always gets Initialize(out). Success needs both an initializer and a non-null
		/// PluginInfo. Any exception makes the result false.
		/// </summary>
		public Boolean Initialize(PluginParams _params)
		{
			try
			{
				// A second call is a no-op once an initializer exists, so the _params passed to
				// that call are ignored; it reports whether the first call succeeded.
				if (m_pInitializer != null) return this.IsInitialized;
				// Every public class type is checked. The last one that implements
				// IPluginInitialize wins.
				for(Int32 i = 0; i < m_Types.Count; i++)
				{
					Type type = m_Types[i];
					if (type.GetInterface(typeof(IPluginInitialize).FullName) != null)
					{
						m_pInitializer = (IPluginInitialize)System.Activator.CreateInstance(type);
					}
				}
				TagInfoCollection	tagsDynamic = null;
				if (m_pInitializer != null)
				{
					if (m_pInitializer is IPluginInitializeEx)
					{
						IPluginInitializeEx initializeEx = m_pInitializer as IPluginInitializeEx;
						if (_params != null)
						{
							initializeEx.InitializeEx(out m_PluginInfo, _params);
						}
						else
						{
							m_pInitializer.Initialize(out m_PluginInfo);
						}
						// An existing tag collection is cleared and reused rather than replaced.
						if (m_Tags != null)
						{
							m_Tags.Clear();
						}
						else
						{
							m_Tags = new TagInfoCollection();
						}
						m_Tags.Add(initializeEx.Tags);
						if (m_Tags != null && m_Tags.Count > 0)
						{
							tagsDynamic = SelveVia.ScavAPI.MMF.InfoElements.InfoElementsCollection.This.GetTags(m_Tags);
							if (tagsDynamic != null && tagsDynamic.Count > 0) m_Tags.Add(tagsDynamic);
						}
					}
					else
					{
						m_pInitializer.Initialize(out m_PluginInfo);
					}
				}
				// Descriptor paths of the dynamic tags are appended to the plugin info, but only
				// when the initializer produced some info.
				if (tagsDynamic != null && tagsDynamic.Count > 0 && m_PluginInfo != null)
				{
					m_PluginInfo.descriptorPaths.Add(tagsDynamic.Descriptors);
				}
				return m_pInitializer != null && m_PluginInfo != null;
			}
			catch{return false;}
		}
		/// <summary>
		/// Afterwards IsInitialized is false, so a new Initialize call creates a fresh initializer.
		/// If an exception occurs midway, false is returned and later steps are skipped.
		/// </summary>
		public Boolean UnInitialize()
		{
			try
			{
				if (m_Tags != null)
				{
					m_Tags.Dispose();
					m_Tags = null;
				}
				if (m_pInitializer != null)
				{
					m_pInitializer.UnInitialize();
					m_pInitializer = null;
				}
				m_PluginInfo = null;
				return true;
			}
			catch{return false;}
		}
		/// <summary>
		/// Requires an initialized plugin and an existing file. XmlResolver is set to null so
		/// external DTDs and entities are not fetched while loading. The Params child of the root
		/// element is handed to the node overload, and any failure gives false.
		/// </summary>
		public Boolean LoadParams(String _sFileName)
		{
			if (!this.IsInitialized) return false;
			if (!File.Exists(_sFileName)) return false;
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			try
			{
				xmlDocument.Load(_sFileName);
				XmlNode _params = xmlDocument.DocumentElement["Params"];
				return LoadParams(_params);
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// The node must be named exactly "Params". Each element child becomes one parameter, keyed
		/// by its element name.
		/// </summary>
		internal Boolean LoadParams(XmlNode _params)
		{
			if (!this.IsInitialized) return false;
			if (_params == null) return false;
			if (_params.Name != "Params") return false;
			try
			{
				// Starts from the current params, so names that do not appear in this node keep
				// their values.
				PluginParams _pluginParams = this.Params;
				if (_pluginParams == null) _pluginParams = new PluginParams();
				// Names already read from this node. A repeat of one of them is what triggers list
				// building.
				System.Collections.ArrayList alNodeNames = new System.Collections.ArrayList();
				for(Int32 i = 0; i < _params.ChildNodes.Count; i++)
				{
					// A child that throws is skipped silently, and the remaining children are
					// still read.
					try
					{
						XmlNode paramNode	= _params.ChildNodes[i];
						if (paramNode.NodeType != XmlNodeType.Element) continue;
						// A name repeated within this node turns the value into a list. For example, two
						// <Ext> children with "a" and "b" become a string collection of "a","b". A
						// third one appends to that list. A value the params held before is replaced.
						Int32 index			= _pluginParams.IndexOf(paramNode.Name);
						if (index == -1)
						{
							_pluginParams.Add(paramNode.Name, paramNode.InnerText);
						}
						else if (!alNodeNames.Contains(paramNode.Name))
						{
							_pluginParams[index] = paramNode.InnerText;
						}
						else
						{
							Object objValue = _pluginParams[index];
							if (objValue is String)
							{
								SonicStringsCollection valuesList = new SonicStringsCollection();
								valuesList.Add(objValue as String);
								valuesList.Add(paramNode.InnerText);
								_pluginParams[index] = valuesList;
							}
							else
							{
								SonicStringsCollection valuesList = objValue as SonicStringsCollection;
								valuesList.Add(paramNode.InnerText);
							}
						}
						alNodeNames.Add(paramNode.Name);
					}
					catch{}
				}
				// Params are applied only when at least one exists. An empty set created here is
				// disposed instead of replacing the plugin's params.
				if (_pluginParams.Count > 0)
				{
					// Goes through the Params setter, so the tags are rebuilt for the new values.
					this.Params = _pluginParams;
				}
				else if (_pluginParams != this.Params)
				{
					_pluginParams.Dispose();
				}
				// The file named by ExtendedConfig is loaded through the file overload, and its
				// values merge on top of these. Its result does not affect the return value.
				XmlAttribute extendedAttr = _params.Attributes["ExtendedConfig"];
				if (extendedAttr != null) LoadParams(extendedAttr.Value);
			}
			catch
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns false on any failure, including a missing file, a GetTypes exception, no usable
		/// types, or a failed Initialize. Close runs first so the types and contributors from a
		/// previous load are cleared.
		/// </summary>
		internal Boolean Load(String sFileName)
		{
			try
			{
				this.Close();
				if (!File.Exists(sFileName)) throw (new FileNotFoundException("Specified plugin file not found", sFileName));
				m_Assembly = Assembly.LoadFrom(sFileName);
				Type[] types = m_Assembly.GetTypes();
				for(Int32 i = 0; i < types.Length; i++)
				{
					Type type = types[i];
					try
					{
						// Keeps only public classes that implement at least one interface. A type
						// whose checks throw is skipped.
						if (!type.IsClass) continue;
						if (type.GetInterfaces().Length == 0) continue;
						if (!type.IsPublic) continue;
					}
					catch(Exception)
					{
						continue;
					}
					m_Types.Add(type);
				}
				if (m_Types.Count == 0) throw(new FileLoadException("In Loaded Assembly there is no types which can be specified as FM plugin", sFileName));
				// The file name is recorded before Initialize, so it stays set even when
				// Initialize fails.
				m_sPluginFileName = sFileName;
				// Contributors are created only once initialization succeeds. A type that
				// implements both interfaces gets an instance separate from the initializer.
				if (this.Initialize())
				{
					for(Int32 i = 0; i < m_Types.Count; i++)
					{
						Type type = m_Types[i];
						if (type.GetInterface(typeof(IMetadataContributor).FullName) != null)
						{
							Object contributor = System.Activator.CreateInstance(type);
							m_Contributors.Add((IMetadataContributor)contributor);
						}
					}
					return true;
				}
				return false;
			}
			catch(Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// The source is disposed even when no assembly is loaded. The result is true only when an
		/// assembly was loaded. Contributors are removed from the collection but not disposed here.
		/// </summary>
		internal Boolean Close()
		{
			try
			{
				if (m_Source != null)
				{
					m_Source.Dispose();
					m_Source = null;
				}
				if (m_Assembly != null)
				{
					if (this.IsInitialized) this.UnInitialize();
					m_Assembly = null;
					m_pInitializer = null;
					m_sPluginFileName = "";
					m_PluginInfo = null;
					m_Types.Clear();
					m_Contributors.Clear();
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Each call creates a new instance of the first type, in load order, that implements the
		/// interface. It returns null when no type matches or creation throws.
		/// </summary>
		internal Object GetInterface(Type type)
		{
			try
			{
				for(Int32 i = 0; i < m_Types.Count; i++)
				{
					Type candidate = m_Types[i];
					if (candidate.GetInterface(type.FullName) != null)
					{
						return System.Activator.CreateInstance(candidate);
					}
				}
				return null;
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Passes the logger to a fresh ILogCallback instance from the plugin. The result is false
		/// when the plugin has none or the call throws.
		/// </summary>
		internal Boolean SetupLog(ILogMessageEvent logMessageEvent)
		{
			try
			{
				ILogCallback logCallback = GetInterface(typeof(ILogCallback)) as ILogCallback;
				if (logCallback != null)
				{
					logCallback.SetLogger(logMessageEvent);
					return true;
				}
			}
			catch{}
			return false;
		}
		/// <summary>
		/// Traced: "a.jpg" creates a source; "A.JPG" then returns the same one, because names are
		/// compared case-insensitively; null or "" returns the cached one; "b.jpg" disposes it and
		/// creates a new one. A null name with nothing cached, or a missing file, returns null and
		/// leaves m_Source unchanged.
		/// </summary>
		internal IAbstractSource GetSource(String sFileName)
		{
			try
			{
				if (sFileName == null || sFileName == "")
				{
					if (m_Source != null) return m_Source;
					throw new ArgumentNullException("sFileName", "File Name can't be null");
				}
				if (!File.Exists(sFileName)) throw (new FileNotFoundException("Specified file not found", sFileName));
				if (m_Source != null)
				{
					if (m_Source.FileName.ToLower() == sFileName.ToLower())
					{
						return m_Source;
					}
					m_Source.Dispose();
					m_Source = null;
				}
				// Uses the plugin's own factory when it has one, otherwise the base factory. The
				// factory is disposed once the source is created.
				IAbstractSourceFactory sourceFactory = GetInterface(typeof(IAbstractSourceFactory)) as IAbstractSourceFactory;
				if (sourceFactory == null) sourceFactory = new SourceFactoryBase();
				try
				{
					m_Source = sourceFactory.CreateFrom(new AbstractDataSourceBase(sFileName));
				}
				finally
				{
					sourceFactory.Dispose();
				}
				return m_Source;
			}
			catch{}
			return null;
		}
		/// <summary>
		/// True when any contributor can parse the file.
		/// </summary>
		internal Boolean IsMetadataExists(String sFileName)
		{
			IAbstractSource source = null;
			IAbstractSource sourceBefore = m_Source;
			try
			{
				source = this.GetSource(sFileName);
				if (source != null)
				{
					for(Int32 i = 0; i < m_Contributors.Count; i++)
					{
						if (m_Contributors[i].CanBeParsed(source)) return true;
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
			finally
			{
				// A source this call opened is disposed and dropped, so the next GetSource call
				// reopens the file. One that was open before stays, with its pending changes.
				if (source != null && source != sourceBefore)
				{
					source.Dispose();
					m_Source = null;
				}
			}
		}
		/// <summary>
		/// Traced: "photo.jpg" gives ".jpg", which becomes "*.jpg". A name without an extension
		/// becomes "*.*", then "*.*.*", so it passes only through a "*.*" entry.
		/// </summary>
		internal Boolean IsExtensionAccepted(String sFileName)
		{
			if (m_Extensions.Count > 0)
			{
				String ext = Path.GetExtension(sFileName);
				if (ext == null || ext == "") ext = "*.*";
				if (ext.StartsWith(".")) ext = "*" + ext; else ext = "*." +ext;
				return (m_Extensions.IsExists(ext) || m_Extensions.IsExists("*.*"));
			} 
			return true;
		}
		/// <summary>
		/// These overloads default to a null file name, which reuses the cached source, to a
		/// default descriptor list, and to RETURN_TYPE_PARSED_ONLY. Public calls always pass
		/// bMMFInternalCall as false.
		/// </summary>
		public RawSourceCollectionEx ParseMetadata(){return this.ParseMetadata(null, DescriptorPathList.CreateList());}
		public RawSourceCollectionEx ParseMetadata(String[] descriptorPaths){return this.ParseMetadata(null, descriptorPaths);}
		public RawSourceCollectionEx ParseMetadata(DescriptorPathList descriptorPaths){return this.ParseMetadata(null, descriptorPaths);}
		public RawSourceCollectionEx ParseMetadata(String[] descriptorPaths, EReturnedItemsType ReturnedItemsType){return this.ParseMetadata(null, descriptorPaths, ReturnedItemsType);}
		public RawSourceCollectionEx ParseMetadata(DescriptorPathList descriptorPaths, EReturnedItemsType ReturnedItemsType){return this.ParseMetadata(null, descriptorPaths, ReturnedItemsType);}
		public RawSourceCollectionEx ParseMetadata(String sFileName){return this.ParseMetadata(sFileName, DescriptorPathList.CreateList());}
		public RawSourceCollectionEx ParseMetadata(String sFileName, String[] descriptorPaths){return this.ParseMetadata(sFileName, new DescriptorPathList(descriptorPaths));}
		public RawSourceCollectionEx ParseMetadata(String sFileName, DescriptorPathList descriptorPaths){return this.ParseMetadata(sFileName, descriptorPaths, EReturnedItemsType.RETURN_TYPE_PARSED_ONLY);}
		public RawSourceCollectionEx ParseMetadata(String sFileName, String[] descriptorPaths, EReturnedItemsType ReturnedItemsType){return this.ParseMetadata(sFileName, new DescriptorPathList(descriptorPaths), ReturnedItemsType);}
		public RawSourceCollectionEx ParseMetadata(String sFileName, DescriptorPathList descriptorPaths, EReturnedItemsType ReturnedItemsType){return this.ParseMetadata(false, sFileName, descriptorPaths, ReturnedItemsType);} 
		/// <summary>
		/// For an external call, descriptors are first mapped by PluginsCollection and info
		/// elements are added at the end. An internal call skips both. Results from all
		/// contributors are joined in contributor order.
		/// </summary>
		internal RawSourceCollectionEx ParseMetadata(Boolean bMMFInternalCall, String sFileName, DescriptorPathList descriptorPaths, EReturnedItemsType ReturnedItemsType)
		{
			DescriptorPathList lstDescriptors = null;
			if (!bMMFInternalCall)
			{
				lstDescriptors = PluginsCollection.This.SettingInfoElementsDescriptorPathList(descriptorPaths);
			}
			else
			{
				lstDescriptors = descriptorPaths;
			}
			this.m_Source = this.GetSource(sFileName);
			RawSourceCollectionEx metaData = new RawSourceCollectionEx();
			for(Int32 i = 0; i < this.m_Contributors.Count; i++)
			{
				RawSourceCollectionEx parsed = this.m_Contributors[i].ParseMetadata(this.m_Source, lstDescriptors, ReturnedItemsType);
				if (parsed != null)
				{
					for(Int32 j = 0; j < parsed.Count; j++)
					{
						if (parsed[j] is RawSourceElementEx)
						{
							RawSourceElementEx elementEx = (RawSourceElementEx)parsed[j];
							// RawSourceElementEx items get vocabulary alternates and RSE
							// properties before the date mask is applied. Other IRawValueEx items
							// get only the mask, and any other item is added unchanged.
							if (Vocabulary != null) Vocabulary.SetupAlternate(elementEx);
							if (RSEProperties != null) RSEProperties.SetupProperties(elementEx);
							if (elementEx.IsDateTime && elementEx.Value != null && elementEx.Value is DateTimeEx)
							{
								PropertiesProvider p = new PropertiesProvider(elementEx);
								// A DateTimeFormat property, when present, becomes the display
								// mask of the DateTimeEx value.
								if (p.IsExists("DateTimeFormat"))
								{
									String mask = (String)p["DateTimeFormat"];
									(elementEx.Value as DateTimeEx).Mask = mask;
								}
							}
							metaData.Add(elementEx);
						}
						else
						{
							if (parsed[j] is IRawValueEx)
							{
								IRawValueEx elementEx = (IRawValueEx)parsed[j];
								if (elementEx.IsDateTime && elementEx.Value != null && (elementEx.Value is DateTimeEx))
								{
									PropertiesProvider p = new PropertiesProvider(elementEx);
									if (p.IsExists("DateTimeFormat"))
									{
										String mask = (String)p["DateTimeFormat"];
										(elementEx.Value as DateTimeEx).Mask = mask;
									}
								}
							}
							metaData.Add(parsed[j]);
						}
					}
				}
			}
			if (!bMMFInternalCall) 
			{
				PluginsCollection.This.ParseInfoElements(ref metaData, lstDescriptors, descriptorPaths);
			}
			return metaData;
		}
		public Boolean UpdateMetadata(RawSourceCollectionEx metadata){return this.UpdateMetadata(null, metadata);}
		public Boolean UpdateMetadata(RawSourceCollectionEx metadata, EUpdateType updatetype){return this.UpdateMetadata(null, metadata, updatetype);}
		public Boolean UpdateMetadata(String sFileName, RawSourceCollectionEx metadata){return this.UpdateMetadata(sFileName, metadata, EUpdateType.UPDATE_ALL);}
		public Boolean UpdateMetadata(String sFileName, RawSourceCollectionEx metadata, EUpdateType updatetype)
		{
			return UpdateMetadata(false, sFileName, metadata, updatetype);
		}
		/// <summary>
		/// An external call lets PluginsCollection update the info elements through the ref
		/// argument, then asks it which metadata to write. A null answer means there is nothing to
		/// write and counts as success.
		/// </summary>
		internal Boolean UpdateMetadata(Boolean bMMFInternalCall, String sFileName, RawSourceCollectionEx metadata, EUpdateType updatetype)
		{
			this.m_Source = this.GetSource(sFileName);
			RawSourceCollectionEx doUpdate = metadata;
			if (!bMMFInternalCall)
			{
				PluginsCollection.This.UpdateInfoElements(sFileName, ref metadata, updatetype);
				doUpdate = PluginsCollection.This.CheckMetadataForUpdates(metadata, this, updatetype);
			}
			if (doUpdate == null) return true;
			Boolean success = true;
			for(Int32 i = 0; i < this.m_Contributors.Count; i++)
			{
				// && short-circuits here. Traced: A returns true, then B returns false, so C is
				// never called and the result is false.
				success = success && this.m_Contributors[i].UpdateMetadata(this.m_Source, doUpdate, updatetype);
			}
			return success;
		}
		/// <summary>
		/// Writes pending changes only for a commitable source. Any other source, or none, gives
		/// true.
		/// </summary>
		public Boolean Commit()
		{
			if (m_Source is ICommitableSource)
			{
				return (m_Source as ICommitableSource).Commit();
			}
			return true;
		}
		public Boolean IsScrubSupported(){return this.IsScrubSupported(null);}
		/// <summary>
		/// True when any contributor supports scrubbing for the source.
		/// </summary>
		public Boolean IsScrubSupported(String sFileName)
		{
			this.m_Source = this.GetSource(sFileName);
			if (this.m_Source == null) return false;
			for(Int32 i = 0; i < this.m_Contributors.Count; i++)
			{
				if (this.m_Contributors[i].IsScrubSupported(this.m_Source)) return true;
			}
			return false;
		}
		public Boolean CanScrub(DescriptorPath _descriptorPath){return this.CanScrub(null, _descriptorPath);}
		public Boolean CanScrub(DescriptorPathList _descriptors){return this.CanScrub(null, _descriptors);}
		/// <summary>
		/// A null path gives false without opening a source.
		/// </summary>
		public Boolean CanScrub(String sFileName, DescriptorPath _descriptorPath)
		{
			if (_descriptorPath == null) return false;
			DescriptorPathList list = new DescriptorPathList();
			list.Add(_descriptorPath);
			return this.CanScrub(sFileName, list);
		}
		/// <summary>
		/// True as soon as any contributor can scrub any of the descriptors.
		/// </summary>
		public Boolean CanScrub(String sFileName, DescriptorPathList _descriptors)
		{
			this.m_Source = this.GetSource(sFileName);
			if (this.m_Source == null) return false;
			for(Int32 j = 0; j < this.m_Contributors.Count; j++)
			{
				for(Int32 i = 0; i < _descriptors.Count; i++)
				{
					if (this.m_Contributors[j].CanScrub(this.m_Source, _descriptors[i])) return true;
				}
			}
			return false;
		}
		public Boolean ScrubMetadata(DescriptorPath _descriptorPath){return this.ScrubMetadata(null, _descriptorPath);}
		public Boolean ScrubMetadata(DescriptorPathList _descriptors){return this.ScrubMetadata(null, _descriptors);}
		public Boolean ScrubMetadata(String sFileName, DescriptorPath _descriptorPath)
		{
			if (_descriptorPath == null) return false;
			DescriptorPathList list = new DescriptorPathList();
			list.Add(_descriptorPath);
			return this.ScrubMetadata(sFileName, list);
		}
		public Boolean ScrubMetadata(String sFileName, DescriptorPathList _descriptors)
		{
			this.m_Source = this.GetSource(sFileName);
			if (this.m_Source == null) return false;
			Boolean success = false;
			for(Int32 i = 0; i < this.m_Contributors.Count; i++)
			{
				// || short-circuits here. Once one contributor reports success, the later
				// contributors are not asked to scrub.
				success = success || this.m_Contributors[i].ScrubMetadata(this.m_Source, _descriptors);
			}
			return success;
		}
		#endregion
		//--------------------------------------------------------
		#region Public Static Methods
		public static PluginAssembly Create(String sFileName)
		{
			try
			{
				// Only a successful load is registered. A failed instance is disposed, which also
				// asks PluginsCollection to remove it.
				PluginAssembly pluginAssembly = new PluginAssembly();
				if (pluginAssembly.Load(sFileName))
				{
					PluginsCollection.This.Add(pluginAssembly);
					return pluginAssembly;
				}
				pluginAssembly.Dispose();
				return null;
			}
			catch
			{
				return null;
			}	
		}
		#endregion
		//--------------------------------------------------------
		#region <<IDisposable interface implementation>
		public void Dispose()
		{
			// The instance leaves PluginsCollection before Close releases the source and assembly.
			// Only after that are the collections disposed.
			if (!m_bDisposed)
			{
				m_bDisposed = true;
				PluginsCollection.This.Remove(this);
				Close();
				m_Contributors.Dispose();
				m_Types.Dispose();
			}
		}
		#endregion
	}
}

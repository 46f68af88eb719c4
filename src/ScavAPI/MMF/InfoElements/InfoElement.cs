using System;
using System.Xml;

using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;

using SelveVia.ScavAPI.Data;
using SelveVia.ScavAPI.Tags;
using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Properties;

namespace SelveVia.ScavAPI.MMF.InfoElements
{
	/// <summary>
	/// Globals of an info element's code
	/// </summary>
	public class InfoElementGlobals
	{
		/// <summary>
		/// Values of the aggregated elements, in Aggregated order; update code assigns them
		/// </summary>
		public Object[] Values;

		/// <summary>
		/// Value of the virtual element
		/// </summary>
		public Object Value;
	}

	/// <summary>
	/// Virtual metadata element, computed by C# code from the elements it aggregates
	/// </summary>
	public class InfoElement
	{
		/// <summary>
		/// Details of an info element's parse code
		/// </summary>
		public class CodeDetails
		{
			private EType m_ResultType;

			internal CodeDetails(EType resultType)
			{
				m_ResultType = resultType;
			}

			/// <summary>
			/// Type of the code's result
			/// </summary>
			public EType ResultType
			{
				get { return m_ResultType; }
			}
		}

		private XmlNode m_Node;
		private DescriptorPath m_DescriptorPath;
		private bool m_bReadOnly = false;
		private DescriptorPathList m_Aggregated = new DescriptorPathList();
		private PropertiesCollection m_Properties = new PropertiesCollection();
		private CodeDetails m_ParseCodeDetails;
		private TagInfo m_Tag;
		private ScriptRunner<Object> m_ParseCode;
		private ScriptRunner<Object> m_UpdateCode = null;

		/// <summary>
		/// Builds the element from its configuration item; a bad item throws
		/// </summary>
		/// <param name="_node">InfoElement XmlNode</param>
		public InfoElement(XmlNode _node)
		{
			if(_node.Name != "InfoElement")
				throw new ArgumentException("Not an InfoElement item: " + _node.Name);

			m_Node = _node;
			m_DescriptorPath = new DescriptorPath(_node.Attributes["Path"].Value);

			XmlAttribute attrReadOnly = _node.Attributes["ReadOnly"];
			if(attrReadOnly != null)
				m_bReadOnly = bool.Parse(attrReadOnly.Value.Trim());

			XmlNode aggregated = _node["Aggregated"];
			if(aggregated != null)
			{
				foreach(XmlNode descriptor in aggregated.ChildNodes)
				{
					if(descriptor.NodeType == XmlNodeType.Element && descriptor.Name == "Descriptor")
						m_Aggregated.Add(new DescriptorPath(descriptor.InnerText));
				}
			}

			XmlNode parseCode = _node["ParseCode"];
			EType resultType = (EType)Enum.Parse(typeof(EType), parseCode.Attributes["ResultType"].Value.Trim(), true);
			m_ParseCodeDetails = new CodeDetails(resultType);
			m_ParseCode = Compile(parseCode.InnerText);

			XmlNode updateCode = _node["UpdateCode"];
			if(updateCode != null)
				m_UpdateCode = Compile(updateCode.InnerText);

			XmlNode properties = _node["Properties"];
			if(properties != null)
				m_Properties.Load(properties);

			m_Tag = new TagInfo(m_DescriptorPath, resultType, m_bReadOnly);
		}

		public DescriptorPath DescriptorPath
		{
			get { return m_DescriptorPath; }
		}

		public bool ReadOnly
		{
			get { return m_bReadOnly; }
		}

		/// <summary>
		/// Descriptors of the elements this one is computed from
		/// </summary>
		public DescriptorPathList Aggregated
		{
			get { return m_Aggregated; }
		}

		public TagInfo Tag
		{
			get { return m_Tag; }
		}

		public PropertiesCollection Properties
		{
			get { return m_Properties; }
		}

		public CodeDetails ParseCodeDetails
		{
			get { return m_ParseCodeDetails; }
		}

		/// <summary>
		/// Configuration item the element was built from
		/// </summary>
		internal XmlNode Node
		{
			get { return m_Node; }
		}

		/// <summary>
		/// Checks whether every aggregated descriptor is within the list; an empty list holds all
		/// </summary>
		public bool CanDetermine(DescriptorPathList descriptorPaths)
		{
			for(int i = 0; i < m_Aggregated.Count; i++)
			{
				if(!descriptorPaths.IsExists(m_Aggregated[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks whether every aggregated element is within the metadata
		/// </summary>
		public bool CanDetermine(RawSourceCollectionEx metadata)
		{
			for(int i = 0; i < m_Aggregated.Count; i++)
			{
				if(!metadata.IsExists(m_Aggregated[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Computes the virtual value from the aggregated elements by the parse code
		/// </summary>
		public Object ExecuteParse(RawSourceCollectionEx metadata)
		{
			InfoElementGlobals globals = CreateGlobals(metadata);
			return m_ParseCode(globals).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Splits the virtual element's value back into the aggregated elements by the update code
		/// </summary>
		/// <returns>true if the aggregated elements were updated, false if the element is
		/// read-only, has no update code or the code failed</returns>
		public bool ExecuteUpdate(RawSourceElementEx rse, ref RawSourceCollectionEx dataset)
		{
			if(m_bReadOnly || m_UpdateCode == null)
				return false;

			try
			{
				InfoElementGlobals globals = CreateGlobals(dataset);
				globals.Value = rse.Value;
				m_UpdateCode(globals).GetAwaiter().GetResult();

				for(int i = 0; i < m_Aggregated.Count; i++)
				{
					int iIndex = dataset.IndexOf(m_Aggregated[i]);
					if(iIndex != -1)
						((RawSourceElementEx)dataset[iIndex]).Value = globals.Values[i];
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		private InfoElementGlobals CreateGlobals(RawSourceCollectionEx metadata)
		{
			InfoElementGlobals globals = new InfoElementGlobals();
			globals.Values = new Object[m_Aggregated.Count];
			for(int i = 0; i < m_Aggregated.Count; i++)
			{
				int iIndex = metadata.IndexOf(m_Aggregated[i]);
				if(iIndex != -1)
					globals.Values[i] = metadata[iIndex].Value;
			}
			return globals;
		}

		/// <summary>
		/// Compiles the code once; code that does not compile throws
		/// </summary>
		private static ScriptRunner<Object> Compile(string sCode)
		{
			ScriptOptions options = ScriptOptions.Default.AddImports("System");
			return CSharpScript.Create<Object>(sCode, options, typeof(InfoElementGlobals)).CreateDelegate();
		}
	}
}

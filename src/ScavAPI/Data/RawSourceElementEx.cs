/*
 * Mutable metadata element that implements IRawValueEx and adds a read-only flag, a value type, a
 * descriptor path and an alternate name. Every member has a setter except Properties, whose
 * collection is created with the element and kept for its lifetime.
 */
using System;

using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Properties;

namespace SelveVia.ScavAPI.Data
{
	/// <summary>
	/// Metadata element with its type, properties and alternate name
	/// </summary>
	public class RawSourceElementEx : IRawValueEx
	{
		private string m_sGroup = "";
		private string m_sNamespace = "";
		private string m_sTerm = "";
		private bool m_bReadOnly = false;
		private Object m_Value = null;
		private EType m_Type = EType.Undefined;
		/// <summary>
		/// This path is kept apart from the group, namespace and term, so setting those does not
		/// set it, and setting it does not change them.
		/// </summary>
		private DescriptorPath m_DescriptorPath = null;
		private PropertiesCollection m_Properties = new PropertiesCollection();
		private string m_sAlternate = null;

		/// <summary>
		/// Leaves empty group, namespace and term, a null value and the Undefined type, so
		/// IsDateTime stays false until CurrentType is set.
		/// </summary>
		public RawSourceElementEx()
		{
		}

		public RawSourceElementEx(string sGroup, string sNamespace, string sTerm, bool bReadOnly, Object value, EType type)
		{
			m_sGroup = sGroup;
			m_sNamespace = sNamespace;
			m_sTerm = sTerm;
			m_bReadOnly = bReadOnly;
			m_Value = value;
			m_Type = type;
		}

		public string MetadataGroup
		{
			get { return m_sGroup; }
			set { m_sGroup = value; }
		}

		public string MetadataNamespace
		{
			get { return m_sNamespace; }
			set { m_sNamespace = value; }
		}

		public string Term
		{
			get { return m_sTerm; }
			set { m_sTerm = value; }
		}

		/// <summary>
		/// The flag only marks the element, and the sample contributor's update skips elements that
		/// carry it.
		/// </summary>
		public bool ReadOnly
		{
			get { return m_bReadOnly; }
			set { m_bReadOnly = value; }
		}

		public EType CurrentType
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public Object Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		/// <summary>
		/// Descriptor path of the element; null until set
		/// </summary>
		public DescriptorPath DescriptorPath
		{
			get { return m_DescriptorPath; }
			set { m_DescriptorPath = value; }
		}

		public bool IsDateTime
		{
			// The result follows only CurrentType, not the runtime type of Value, so a DateTimeEx
			// value in an element of type String reports false.
			get { return m_Type == EType.DateTime; }
		}

		public PropertiesCollection Properties
		{
			get { return m_Properties; }
		}

		/// <summary>
		/// Alternate name given by the Vocabulary
		/// </summary>
		public string Alternate
		{
			get { return m_sAlternate; }
			set { m_sAlternate = value; }
		}
	}
}

using System;

namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// Names one metadata element as Group/Namespace/Term; an empty or "*" part matches any
	/// </summary>
	public class DescriptorPath
	{
		private string m_sGroup = "";
		private string m_sNamespace = "";
		private string m_sTerm = "";

		private DescriptorPath()
		{
		}

		/// <summary>
		/// Reads the string form Group/Namespace/Term
		/// </summary>
		public DescriptorPath(string sPath)
		{
			string[] parts = sPath.Trim().Split('/');
			if(parts.Length != 3)
				throw new FormatException("Descriptor path must be Group/Namespace/Term: " + sPath);

			m_sGroup = parts[0].Trim();
			m_sNamespace = parts[1].Trim();
			m_sTerm = parts[2].Trim();
		}

		public static DescriptorPath Create(string sGroup, string sNamespace, string sTerm)
		{
			DescriptorPath path = new DescriptorPath();
			path.m_sGroup = (sGroup == null) ? "" : sGroup;
			path.m_sNamespace = (sNamespace == null) ? "" : sNamespace;
			path.m_sTerm = (sTerm == null) ? "" : sTerm;
			return path;
		}

		public string MetadataGroup
		{
			get { return m_sGroup; }
		}

		public string MetadataNamespace
		{
			get { return m_sNamespace; }
		}

		public string Term
		{
			get { return m_sTerm; }
		}

		/// <summary>
		/// Checks whether this path accepts the other one
		/// </summary>
		/// <returns>true if each part of this path is empty, "*" or equal to the other's ignoring case</returns>
		public bool IsValid(DescriptorPath other)
		{
			if(other == null)
				return false;

			return IsPartValid(m_sGroup, other.MetadataGroup)
				&& IsPartValid(m_sNamespace, other.MetadataNamespace)
				&& IsPartValid(m_sTerm, other.Term);
		}

		private static bool IsPartValid(string sPart, string sOther)
		{
			return sPart == "" || sPart == "*" || string.Equals(sPart, sOther, StringComparison.OrdinalIgnoreCase);
		}

		public override string ToString()
		{
			return m_sGroup + "/" + m_sNamespace + "/" + m_sTerm;
		}

		public override bool Equals(object obj)
		{
			DescriptorPath other = obj as DescriptorPath;
			return other != null && string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return ToString().ToLowerInvariant().GetHashCode();
		}

		public static bool operator ==(DescriptorPath left, DescriptorPath right)
		{
			if(ReferenceEquals(left, null))
				return ReferenceEquals(right, null);

			return left.Equals(right);
		}

		public static bool operator !=(DescriptorPath left, DescriptorPath right)
		{
			return !(left == right);
		}
	}
}

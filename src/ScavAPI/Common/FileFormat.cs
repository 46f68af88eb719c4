using System;

using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// Extension masks of a plug-in, such as "*.txt"
	/// </summary>
	public class FileFormat : SonicStringsCollection
	{
		public FileFormat()
		{
		}

		/// <summary>
		/// Replaces the masks with those of a ';'-separated list, such as "*.txt;*.text"
		/// </summary>
		public void FromString(string sMasks)
		{
			Clear();
			foreach(string sMask in sMasks.Split(';'))
			{
				if(sMask.Trim() != "")
					Add(sMask.Trim());
			}
		}

		public bool IsExists(string sMask)
		{
			for(int i = 0; i < Count; i++)
			{
				if(string.Equals(this[i], sMask, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}

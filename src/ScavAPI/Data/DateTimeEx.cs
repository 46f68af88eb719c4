using System;

namespace SelveVia.ScavAPI.Data
{
	/// <summary>
	/// A date value with the mask it is shown with
	/// </summary>
	public class DateTimeEx
	{
		private DateTime m_Value;
		private string m_sMask = null;

		public DateTimeEx(DateTime value)
		{
			m_Value = value;
		}

		public DateTime Value
		{
			get { return m_Value; }
		}

		/// <summary>
		/// Format of ToString, such as "dd.MM.yyyy"; none when null or empty
		/// </summary>
		public string Mask
		{
			get { return m_sMask; }
			set { m_sMask = value; }
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(m_sMask) ? m_Value.ToString() : m_Value.ToString(m_sMask);
		}
	}
}

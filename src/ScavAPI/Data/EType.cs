namespace SelveVia.ScavAPI.Data
{
	/// <summary>
	/// Type of a metadata value
	/// </summary>
	public enum EType
	{
		Undefined,
		String,
		Integer,
		DateTime
	}
}

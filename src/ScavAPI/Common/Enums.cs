namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// Which elements a contributor returns from ParseMetadata
	/// </summary>
	public enum EReturnedItemsType
	{
		/// <summary>Only the elements found in the source</summary>
		RETURN_TYPE_PARSED_ONLY,
		/// <summary>Every requested element the contributor knows, also those the source lacks</summary>
		RETURN_TYPE_ALL
	}

	public enum EUpdateType
	{
		UPDATE_ALL
	}
}

using System;

using SelveVia.ScavAPI.Properties;

namespace SelveVia.ScavAPI.Data
{
	/// <summary>
	/// One metadata element as a contributor returns it
	/// </summary>
	public interface IRawValueEx
	{
		string MetadataGroup { get; }
		string MetadataNamespace { get; }
		string Term { get; }
		Object Value { get; }
		bool IsDateTime { get; }
		PropertiesCollection Properties { get; }
	}
}

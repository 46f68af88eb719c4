namespace SelveVia.ScavAPI.Common
{
	/// <summary>
	/// A source that holds only the file name, so its Dispose releases nothing
	/// </summary>
	public class AbstractDataSourceBase : IAbstractSource
	{
		private string m_sFileName;

		public AbstractDataSourceBase(string sFileName)
		{
			m_sFileName = sFileName;
		}

		public string FileName
		{
			get { return m_sFileName; }
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Fallback factory for plug-ins that supply none: hands back the data source itself
	/// </summary>
	public class SourceFactoryBase : IAbstractSourceFactory
	{
		public SourceFactoryBase()
		{
		}

		public virtual IAbstractSource CreateFrom(AbstractDataSourceBase dataSource)
		{
			return dataSource;
		}

		public void Dispose()
		{
		}
	}
}

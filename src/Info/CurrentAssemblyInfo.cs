namespace SelveVia.Info
{
	#region General Using Directives
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	#endregion
	#region Assembly Using Directives
	#endregion
	class	CurrentAssemblyInfo: AssemblySettings
	{
		public	 const String	Title		= "MMF Scavenger Helper API";
		public	 const String	Description = "MMF Scavenger Helper API";
		public	 const String	Guid		= "{86522b41-ff08-4961-ba79-e1d9a3ef2938}";
		public	 const String	Version		= "00.60.00";
		public CurrentAssemblyInfo(): base()
		{
		}
	}
}

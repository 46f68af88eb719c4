using System.Reflection;

using SelveVia.Info;

[assembly: AssemblyTitle(CurrentAssemblyInfo.Title)]
[assembly: AssemblyDescription(CurrentAssemblyInfo.Description)]
[assembly: AssemblyVersion(CurrentAssemblyInfo.Version)]

namespace SelveVia.Info
{
	/// <summary>
	/// Base of CurrentAssemblyInfo, whose constants give the assembly's attributes above
	/// </summary>
	class AssemblySettings
	{
		public AssemblySettings()
		{
		}
	}
}

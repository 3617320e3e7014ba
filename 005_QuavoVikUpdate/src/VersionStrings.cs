using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyTitle("CPA Update Tool")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Instruments Ltd")]
[assembly: AssemblyProduct("CPA4 Update Tool")]
[assembly: AssemblyCopyright(VersionStrings.Copyright)]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("QuavoVik.Tests")]

[assembly: ThemeInfo(
    ResourceDictionaryLocation.None,            //where theme specific resource dictionaries are located
                                                //(used if a resource is not found in the page, 
                                                // or application resource dictionaries)
    ResourceDictionaryLocation.SourceAssembly   //where the generic resource dictionary is located
                                                //(used if a resource is not found in the page, 
                                                // app, or any theme specific resource dictionaries)
)]

[assembly: AssemblyVersion(VersionStrings.ReleaseVersion + ".0")]
[assembly: AssemblyFileVersion(VersionStrings.ReleaseVersion + ".0")]

/// <summary>
/// Values are const so the assembly attributes above can use them; changing one needs a rebuild of
/// every assembly that reads it.
/// </summary>
internal class VersionStrings
{
    public const string ReleaseVersion = "4.2.1";
    public const bool IsBetaRelease = false;

    public const string FirmwareLoaderVersion = "1.0.6";
    public const string UpdateToolVersion = "1.0.4";
    public const string GateAdjustmentVersion = "1.0";

    /// <summary>
    /// Used directly as the AssemblyCopyright attribute text.
    /// </summary>
    public const string Copyright = "© 2022 Example Instruments Ltd. All rights reserved";
}

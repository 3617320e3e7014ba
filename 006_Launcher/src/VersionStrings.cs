/// <summary>
/// Version constants shared by the tools; the launcher's own folder name comes from its assembly
/// version instead.
/// </summary>
internal class VersionStrings
{
    public const string ReleaseVersion = "4.2.1";
    public const bool IsBetaRelease = false;
    public const string FirmwareLoaderVersion = "1.0.6";
    public const string UpdateToolVersion = "1.0.4";
    public const string GateAdjustmentVersion = "1.0";
    public const string Copyright = "© 2022 Northwind Systems | Switzerland. All rights reserved";
}

/// <summary>
/// Version constants for this release, kept as compile-time constants so other assemblies copy the
/// values at build time.
/// </summary>
class VersionStrings
{
  public const string ReleaseVersion = "4.2.1";
  public const bool   IsBetaRelease = false;
  public const string FirmwareLoaderVersion = "1.0.6";
  public const string UpdateToolVersion = "1.0.4";
  public const string GateAdjustmentVersion = "1.0";
  public const string Copyright = "© 2022 Example Controls Ltd. All rights reserved";
}

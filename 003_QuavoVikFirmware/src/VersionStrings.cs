#pragma warning disable 1591

internal class VersionStrings {
    
    public const string ReleaseVersion = "4.2.1";
    public const bool IsBetaRelease = false;
    public const string FirmwareLoaderVersion = "1.0.6";
    public const string UpdateToolVersion = "1.0.4";
    public const string GateAdjustmentVersion = "1.0";
    public const string Copyright = "© 2022 Example Corp | Switzerland. All rights reserved";
}

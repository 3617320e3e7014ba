/// <summary>
/// Version constants for this release.
/// </summary>
internal class VersionStrings
{
    public const string ReleaseVersion = "4.2.1";
    public const bool IsBetaRelease = false;
    public const string Copyright = "© 2022 Example Instruments Ltd. All rights reserved";
}

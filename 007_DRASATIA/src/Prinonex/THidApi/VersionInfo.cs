namespace Prinonex.THidApi
{
  /// <summary>
  /// the application signature of API version of this sample
  /// </summary>
  public class VersionInfo
  {
    /// <summary>
    /// These are plain strings, not numbers, so they compare as text and are separate from the
    /// numeric API version the wrapper checks.
    /// </summary>
    public const string VersionMajor  = "4";
    public const string VersionMinor  = "0";
    public const string VersionSub    = "0";
    public const string VersionSubSub = "0";
    public const string CompanyName   = "Example Devices Inc.";
    public const string ProductName   = "THID API for Renesas Rx62x";
    public const string CopyrightInfo = "Copyright © 2011-2013";
  }
}

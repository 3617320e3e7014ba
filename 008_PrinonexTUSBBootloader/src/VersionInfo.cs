/*
 * Version numbers and product text are string constants, so they work where compile-time constants
 * are required, such as attribute arguments.
 */
namespace Prinonex.TUSBBootloader
{
    public class VersionInfo
    {
        public const string VersionMajor = "5";
        public const string VersionMinor = "0";
        public const string VersionSub = "0";
        public const string VersionSubSub = "0";

        public const string CompanyName = "Northwind Instruments";
        public const string ProductName = "THID API for Elmerex Rx6xN";
        public const string CopyrightInfo = "Copyright © 2011-2020";
    }
}

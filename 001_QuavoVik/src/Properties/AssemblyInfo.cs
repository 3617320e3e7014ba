namespace QuavoVik.Properties
{
    /// <summary>
    /// Version and logo that the program shows.
    /// </summary>
    internal static class AssemblyInfo
    {
        public static string CompanyLogo
        {
            get { return "/CPA4;component/Presentation/Icons/Logo.png"; }
        }

        public static string Version
        {
            get { return VersionStrings.ReleaseVersion; }
        }

        /// <summary>
        /// " Beta" for a beta release, else empty.
        /// </summary>
        public static string VersionType
        {
            get { return VersionStrings.IsBetaRelease ? " Beta" : string.Empty; }
        }
    }
}

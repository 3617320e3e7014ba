// Stand-in for the zip entry of the ComponentOne zip library (C1.C1Zip), which no registry here
// serves; handed on to System.IO.Compression.
using System.IO.Compression;

namespace C1.C1Zip
{
    /// <summary>
    /// One file entry of a zip file.
    /// </summary>
    public class C1ZipEntry
    {
        private readonly C1ZipFile _zipFile;

        internal C1ZipEntry(C1ZipFile zipFile, string fileName, int sizeUncompressed)
        {
            _zipFile = zipFile;
            FileName = fileName;
            SizeUncompressed = sizeUncompressed;
        }

        /// <summary>
        /// Name with its folder part inside the archive, separated by '/'.
        /// </summary>
        public string FileName { get; private set; }

        public int SizeUncompressed { get; private set; }

        /// <summary>
        /// Writes the entry to the given file, replacing an existing one.
        /// </summary>
        public void Extract(string destFileName)
        {
            _zipFile.PrepareTarget(destFileName);
            using (ZipArchive archive = _zipFile.Open())
            {
                archive.GetEntry(FileName).ExtractToFile(destFileName, true);
            }
        }
    }
}

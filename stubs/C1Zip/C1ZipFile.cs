// Stand-in for the ComponentOne zip library (C1.C1Zip), which no registry here serves: only the
// members that 001, 005 and 006 call, handing the work on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    /// <summary>
    /// A zip file on disk; the archive is opened for each read, so no handle stays open.
    /// </summary>
    public class C1ZipFile
    {
        public C1ZipFile(string fileName)
        {
            FileName = fileName;
            Entries = new C1ZipEntryCollection(this);
        }

        public string FileName { get; private set; }

        public C1ZipEntryCollection Entries { get; private set; }

        /// <summary>
        /// When set, extraction replaces read-only files; otherwise it fails on them.
        /// </summary>
        public bool OverwriteReadOnly { get; set; }

        internal ZipArchive Open()
        {
            return ZipFile.OpenRead(FileName);
        }

        internal void PrepareTarget(string destFileName)
        {
            var fileInfo = new FileInfo(destFileName);
            if (OverwriteReadOnly && fileInfo.Exists && fileInfo.IsReadOnly)
            {
                fileInfo.IsReadOnly = false;
            }
        }
    }
}

// Stand-in for the entry collection of the ComponentOne zip library (C1.C1Zip), which no registry
// here serves; handed on to System.IO.Compression.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace C1.C1Zip
{
    /// <summary>
    /// The file entries of a zip file (folder entries are left out).
    /// </summary>
    public class C1ZipEntryCollection : IEnumerable<C1ZipEntry>
    {
        private readonly C1ZipFile _zipFile;

        internal C1ZipEntryCollection(C1ZipFile zipFile)
        {
            _zipFile = zipFile;
        }

        /// <summary>
        /// Extracts every entry below the given folder, keeping the folders of the archive.
        /// </summary>
        public void ExtractFolder(string path)
        {
            foreach (C1ZipEntry entry in this)
            {
                _zipFile.PrepareTarget(Path.Combine(path, entry.FileName));
            }
            ZipFile.ExtractToDirectory(_zipFile.FileName, path, true);
        }

        public IEnumerator<C1ZipEntry> GetEnumerator()
        {
            using (ZipArchive archive = _zipFile.Open())
            {
                return archive.Entries
                    .Where(item => !item.FullName.EndsWith("/"))
                    .Select(item => new C1ZipEntry(_zipFile, item.FullName, (int)item.Length))
                    .ToList()
                    .GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Extracts every archive entry into a directory, then checks each extracted file against the
 * archive's recorded size.
 */
namespace Launcher.Zip
{
    using System;
    using System.IO;
    using C1.C1Zip;

    internal class ZipFileService : IZipFileService
    {
        public void Extract(string zipFilePath, string directory)
        {
            // Read-only files left over from an earlier extraction are overwritten instead of
            // failing.
            var zipFile = new C1ZipFile(zipFilePath)
            {
                OverwriteReadOnly = true
            };
            zipFile.Entries.ExtractFolder(directory);
            VerifyFiles(zipFile.Entries, directory);
        }

        private void VerifyFiles(C1ZipEntryCollection zipEntries, string directory)
        {
            foreach (C1ZipEntry zipEntry in zipEntries)
            {
                var extractedFile = new FileInfo(Path.Combine(directory, zipEntry.FileName));
                // A file that is missing or whose length differs from its uncompressed size aborts
                // the run with its name.
                if (!extractedFile.Exists || extractedFile.Length != zipEntry.SizeUncompressed)
                {
                    throw new Exception($"Error extracting file: {zipEntry.FileName}");
                }

            }
        }
    }
}

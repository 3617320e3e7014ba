using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using C1.C1Zip;

namespace QuavoVik.Update.Business.Zip
{
    /// <summary>
    /// Service class that provides routines for handling zip files and their content.
    /// </summary>
    internal class ZipFileService : IZipFileService
    {
        private const string ZipFileExtension = ".zip";

    
        /// <summary>
        /// Checks whether the specified file is a zip file.
        /// </summary>
        /// <returns>True in case the specified file is a zip file, otherwise false.</returns>
        public bool IsZipFile(string filePath)
        {
            bool isZipFile = false;
            string extension = Path.GetExtension(filePath);
            
            // Path.GetExtension returns null only for a null path. The comparison ignores case, so
            // ".ZIP" also counts.
            if (extension != null)
            {
                extension = extension.ToLowerInvariant();
                isZipFile = extension == ZipFileExtension;
            }

            return isZipFile;
        }


        /// <summary>
        /// Returns a list with file names in the specified zip file.
        /// </summary>
        /// <param name="filePath">File path of zip file</param>
        public IEnumerable<string> GetEntries(string filePath)
        {
            // Names are returned with their folder part, for example "fw/a.xc4", which is the form
            // Extract expects.
            return new C1ZipFile(filePath).Entries.Select(item => item.FileName);
        }


        /// <summary>
        /// Extracts the zip file with the specified file name to the local temp folder.
        /// </summary>
        /// <param name="zipFilePath">File path of zip file</param>
        /// <param name="fileName">Relative file path in zip file</param>
        /// <returns>File path of extracted file</returns>
        public string Extract(string zipFilePath, string fileName)
        {
            C1ZipFile zipFile = new C1ZipFile(zipFilePath);
            // First throws if no entry has exactly this name. The comparison is case-sensitive.
            C1ZipEntry zipEntry = zipFile.Entries.First(item => item.FileName == fileName);

            string tempDirectoryName = FileHelper.GetTempDirectory();
            if (!Directory.Exists(tempDirectoryName))
            {
                Directory.CreateDirectory(tempDirectoryName);
            }

            // Remove directory from file name,
            // because flat unzip is not supported by the current version.
            fileName = GetZipFileName(fileName);
            // Entries in different folders with the same file name extract to the same temp file.
            // For example, "a/x.xc4" and "b/x.xc4" both become "x.xc4".
            string filePath = Path.Combine(tempDirectoryName, fileName);

            string fullDirectory = Path.GetFullPath(tempDirectoryName)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // A trailing separator is added to the temp path before the prefix check, so a sibling
            // folder such as "Temp2" does not pass as a match for "Temp".
            if (!Path.GetFullPath(filePath).StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Invalid zip entry name: " + fileName);
            }
            
            // A read-only file left from an earlier extraction would otherwise block overwriting.
            RemoveReadOnlyAttribute(filePath);
            zipEntry.Extract(filePath);

            return filePath;
        }


        /// <summary>
        /// Deletes the specified temp file.
        /// </summary>
        /// <param name="fileName">File name</param>
        public void DeleteTempFile(string fileName)
        {
            fileName = GetZipFileName(fileName);
            string filePath = Path.Combine(FileHelper.GetTempDirectory(), fileName);
            RemoveReadOnlyAttribute(filePath);
            // File.Delete does not throw when the file is missing, but the temp directory must
            // exist.
            File.Delete(filePath);
        }


        private string GetZipFileName(string fileName)
        {
            // Both separators are handled because zip entries usually use '/' while Windows paths
            // use '\\'.
            int position = fileName.LastIndexOfAny(new[] { '/', '\\' });
            if (position >= 0)
            {
                fileName = fileName.Substring(position + 1);
            }

            return fileName;
        }


        private void RemoveReadOnlyAttribute(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                var attributes = fileInfo.Attributes;
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Subtracting the flag is safe here only because the check above guarantees it
                    // is set.
                    attributes -= FileAttributes.ReadOnly;
                    fileInfo.Attributes = attributes;
                }
            }
        }
    }
}

using System.Collections.Generic;

namespace QuavoVik.Update.Business.Zip
{
    /// <summary>
    /// Interface class that provides routines for handling zip files and their content.
    /// </summary>
    internal interface IZipFileService
    {
        /// <summary>
        /// Checks whether the specified file is a zip file.
        /// </summary>
        /// <returns>True in case the specified file is a zip file, otherwise false.</returns>
        bool IsZipFile(string filePath);


        /// <summary>
        /// Returns a list with file names in the specified zip file.
        /// </summary>
        /// <param name="filePath">File path of zip file</param>
        IEnumerable<string> GetEntries(string filePath);

        /// <summary>
        /// Extracts the zip file with the specified file name to temp folder.
        /// </summary>
        /// <param name="zipFilePath">File path of zip file</param>
        /// <param name="fileName">Relative file path in zip file</param>
        string Extract(string zipFilePath, string fileName);

        /// <summary>
        /// Deletes the specified temp file.
        /// </summary>
        /// <param name="fileName">File name</param>
        void DeleteTempFile(string fileName);
    }
}

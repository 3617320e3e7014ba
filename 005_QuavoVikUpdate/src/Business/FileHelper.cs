/*
 * Builds the update tool's working folder path, a fixed two-level subfolder under the user's
 * roaming application data folder.
 */
using System;
using System.IO;

namespace QuavoVik.Update.Business
{
    static class FileHelper
    {
        public static string GetTempDirectory()
        {
            var tempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DRASATIA");
            var updateFolder = Path.Combine(tempFolder, "UpdateTool");
            return updateFolder;
        }
    }
}

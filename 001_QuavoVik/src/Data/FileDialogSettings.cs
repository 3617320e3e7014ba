/*
 * Remembers the last folder used for each kind of file dialog, keyed by the dialog type's enum
 * name. RecordSave shares its entry with ChartAnalyzer, so both dialogs open in the same folder. A
 * type with no stored folder falls back to the root of drive C.
 */
using System.Collections.Generic;
using System.IO;

namespace QuavoVik.Data
{
    internal class FileDialogSettings
    {
        private readonly Dictionary<string, string> _paths;

        private const string DefaultPath = "C:\\";

        public IDictionary<string, string> Paths => _paths;

        public FileDialogSettings()
        {
            _paths = new Dictionary<string, string>();
        }

        public string GetPath(FileDialogType dialogType)
        {
            if (dialogType == FileDialogType.RecordSave)
            {
                dialogType = FileDialogType.ChartAnalyzer;
            }
            string dialog = dialogType.ToString();
            return !_paths.ContainsKey(dialog)
                ? DefaultPath
                : _paths[dialog];
        }

        /// <summary>
        /// Only the folder is kept. For example, "D:\\data\\run.txt" stores "D:\\data".
        /// </summary>
        public void SetFileName(FileDialogType dialogType, string fileName)
        {
            if (dialogType == FileDialogType.RecordSave)
            {
                dialogType = FileDialogType.ChartAnalyzer;
            }
            string path = Path.GetDirectoryName(fileName);
            SetPath(dialogType.ToString(), path);
        }

        /// <summary>
        /// Takes a raw string key so that persisted entries can be restored without going through
        /// the enum.
        /// </summary>
        public void SetPath(string dialogType, string path)
        {
            _paths[dialogType] = path;
        }
    }
}

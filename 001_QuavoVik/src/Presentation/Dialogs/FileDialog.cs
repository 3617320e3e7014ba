using System.IO;
using Microsoft.Win32;
using QuavoVik.Data;

namespace QuavoVik.Presentation.Dialogs
{
    /// <summary>
    /// Open and save file dialogs that start in the folder last used for the same kind of file
    /// and remember the folder chosen.
    /// </summary>
    internal static class FileDialog
    {
        /// <summary>
        /// Prefixes the file name with the serial number, e.g. "12345678_DiagnosticFile.csv"; an
        /// empty serial number leaves the name as it is.
        /// </summary>
        public static string GetDefaultFileName(string fileName, string serialNumber)
        {
            return string.IsNullOrEmpty(serialNumber) ? fileName : GetFilenameSerialNumber(serialNumber) + "_" + fileName;
        }

        /// <summary>
        /// Replaces the characters a file name cannot hold with '_'.
        /// </summary>
        public static string GetFilenameSerialNumber(string serialNumber)
        {
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                serialNumber = serialNumber.Replace(invalidChar, '_');
            }
            return serialNumber;
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog was cancelled.
        /// </summary>
        public static string LoadFile(FileDialogType dialogType)
        {
            return ShowDialog(new OpenFileDialog(), dialogType, null);
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog was cancelled.
        /// </summary>
        public static string SaveFile(FileDialogType dialogType, string defaultFileName)
        {
            return ShowDialog(new SaveFileDialog(), dialogType, defaultFileName);
        }

        private static string ShowDialog(Microsoft.Win32.FileDialog dialog, FileDialogType dialogType, string fileName)
        {
            FileDialogSettings settings = ApplicationConfig.Instance.FileDialog;
            dialog.InitialDirectory = settings.GetPath(dialogType);
            dialog.FileName = fileName;
            dialog.Filter = GetFilter(dialogType) + "|All files (*.*)|*.*";
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            settings.SetFileName(dialogType, dialog.FileName);
            return dialog.FileName;
        }

        private static string GetFilter(FileDialogType dialogType)
        {
            switch (dialogType)
            {
                case FileDialogType.DiagnosticFile:
                case FileDialogType.LearnData:
                    return "CSV files (*.csv)|*.csv";
                case FileDialogType.Manual:
                    return "Zip files (*.zip)|*.zip";
                case FileDialogType.ChartAnalyzer:
                    return "Text files (*.txt)|*.txt|PNG files (*.png)|*.png|JPEG files (*.jpg)|*.jpg|Bitmap files (*.bmp)|*.bmp";
                case FileDialogType.Sequencer:
                    return "Sequencer files (*.seq)|*.seq|Text files (*.txt)|*.txt";
                default:
                    return "Text files (*.txt)|*.txt";
            }
        }
    }
}

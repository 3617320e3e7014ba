/*
 * Writes parameter information read from a device to CSV files. Export names the file after the
 * device's serial number, stores it under a folder in the local (not roaming) application-data
 * folder, and opens it with the shell's default program. CreateDiagnosticFile writes a diagnostic
 * dump to a path the caller gives, with a wait cursor shown while it runs. Both methods report any
 * failure in a message box instead of throwing.
 */
using System;
using System.IO;
using System.Windows;
using QuavoVik.Communication.Diagnostic;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.Dialogs;
using Cursors = System.Windows.Input.Cursors;
using Mouse = System.Windows.Input.Mouse;

namespace QuavoVik.Data
{
    internal static class ParameterInformationService
    {
        public static void Export(IDevice device, ParameterInformationType type)
        {
            try
            {
                string serialNumber = device.GetSerialNumber();
                serialNumber = FileDialog.GetFilenameSerialNumber(serialNumber);

                // The result looks like "<serial>_Public_Parameters.csv" for the manual type and
                // "<serial>_Parameters.csv" for every other type, and an existing file of that
                // name is reused.
                string fileName = type == ParameterInformationType.Manual
                    ? "Public_Parameters.csv"
                    : "Parameters.csv";
                fileName = $"{serialNumber}_{fileName}";
                string filePath = GetUserFilePath(fileName);
                var service = new ParameterInformation(type);
                service.Write(device, filePath);
                // Opening through the shell launches whatever program is registered for .csv
                // files.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing to parameter file: " + ex.Message, "CPA", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public static void CreateDiagnosticFile(IDevice device, string filePath)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                var service = new ParameterInformation(ParameterInformationType.Diagnostic);
                service.Write(device, filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing to diagnostic file: " + ex.Message, "CPA");
            }

            // This runs after both success and a caught failure, so the wait cursor is cleared in
            // both cases.
            Mouse.OverrideCursor = null;
        }

        private static string GetUserFilePath(string fileName)
        {
            string userDirectory = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData);

            // Build our parameter file path in: Users/AppData/Local/DRASATIA
            userDirectory = Path.Combine(userDirectory, "DRASATIA");

            if (!Directory.Exists(userDirectory))
            {
                Directory.CreateDirectory(userDirectory);
            }

            return Path.Combine(userDirectory, fileName);
        }
    }
}

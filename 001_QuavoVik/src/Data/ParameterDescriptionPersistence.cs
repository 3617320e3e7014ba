/*
 * Reads parameter descriptions from a CSV file in the application's base directory into the shared
 * description service. It can also replace that file with a newly supplied one and then reload it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using QuavoVik.Communication.Diagnostic;

namespace QuavoVik.Data
{
    /// <summary>
    /// Loads parameter descriptions from a semicolon-separated file next to the executable. Each
    /// line is hex number; "M" for manual; name; info.
    /// </summary>
    internal static class ParameterDescriptionPersistence
    {
        private const char CharSeparator = ';';
        private const string FileName = "ParameterDescriptions.csv";

        /// <summary>
        /// The service is cleared only when the file exists, so with no file any previous
        /// descriptions stay. Reading stops at the first bad line, and the lines before it stay
        /// loaded.
        /// </summary>
        public static void ReadSettings()
        {
            ParameterDescriptionService service = ParameterDescriptionService.Instance;
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            string filePath = Path.Combine(directory, FileName);
            if (File.Exists(filePath))
            {
                service.Clear();

                string[] lines = File.ReadAllLines(filePath);
                int lineNumber = 1;

                foreach (string line in lines)
                {
                    try
                    {
                        string[] tokens = line.Split(CharSeparator);
                        // For example, a line "1A;M;Name;Info" gives id 26 marked as manual. Any
                        // value other than exactly "M" counts as not manual, and fields after the
                        // fourth are ignored.
                        uint id = uint.Parse(tokens[0], NumberStyles.HexNumber);
                        bool isManual = tokens[1] == "M";
                        // A literal backslash-n in the file becomes a real line break in the name
                        // and info text.
                        string name = tokens[2].Replace("\\n", "\n");
                        string info = tokens[3].Replace("\\n", "\n");
                        service.SetDescription(id, isManual, name, info);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error reading parameter description file. Line: " + lineNumber, "CPA", MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    }
                    lineNumber++;
                }
            }
        }

        /// <summary>
        /// ReadSettings always reads from the base directory, so the reload picks up the copied
        /// file only when destDirectory is that directory. The source file is deleted only after
        /// the copy succeeds.
        /// </summary>
        public static void UpdateSettings(string sourceDirectory, string destDirectory)
        {
            string sourceFilePath = Path.Combine(sourceDirectory, FileName);
            string destFilePath = Path.Combine(destDirectory, FileName);
            File.Copy(sourceFilePath, destFilePath, true);
            File.Delete(sourceFilePath);
            ReadSettings();
        }
    }
}

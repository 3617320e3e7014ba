/*
 * Loads and saves the table of working points, each a pressure paired with a gas flow, as a
 * tab-separated text file in a fixed folder under the roaming application-data folder. The first
 * line written holds the flow unit behind a tag, and each later line holds one pressure and flow
 * pair. Numbers are written and parsed with the invariant culture, so the file reads the same on
 * any machine locale. Load gives an empty table when the file is missing, and it gives one as well
 * when any line fails to parse.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using QuavoVik.Business.AdaptiveLearn;

namespace QuavoVik.Data
{
    internal static class AdaptiveLearnPersistence
    {
        private const string TagUnit = "#FlowUnit";
        private const char Tab = '\t';

        /// <summary>
        /// Any exception while reading, such as a line without a tab or a number that does not
        /// parse, shows a message box. The rows read so far are then dropped in favour of a new
        /// empty table.
        /// </summary>
        public static WorkingPointTable Load()
        {
            var table = new WorkingPointTable();
            string filePath = FilePath;
            if (File.Exists(filePath))
            {
                using (StreamReader reader = File.OpenText(filePath))
                {
                    try
                    {
                        ReadWorkingPointTable(reader, table);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error reading working point table: " + ex.Message);
                        table = new WorkingPointTable();
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Creates the folder if it is missing, then overwrites any existing file with the whole
        /// table.
        /// </summary>
        public static void Save(WorkingPointTable workingPointTable)
        {
            string filePath = FilePath;
            string directory = Path.GetDirectoryName(filePath);
            if (directory != null && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (StreamWriter writer = File.CreateText(filePath))
            {
                WriteWorkingPointTable(writer, workingPointTable);
            }
        }

        private static void WriteWorkingPointTable(StreamWriter writer, WorkingPointTable workingPointTable)
        {
            // Write flow unit
            string text = $"{TagUnit}{Tab}{workingPointTable.FlowUnit}";
            writer.WriteLine(text);

            foreach (WorkingPoint workingPoint in workingPointTable.WorkingPoints)
            {
                text = $"{workingPoint.Pressure.ToString(CultureInfo.InvariantCulture)}\t{workingPoint.Gasflow.ToString(CultureInfo.InvariantCulture)}";
                writer.WriteLine(text);
            }
        }

        /// <summary>
        /// A line counts as the unit line when its first field starts with the tag, wherever it
        /// appears in the file. Every other line must have a pressure and a flow, for example
        /// "1.5\t20" adds pressure 1.5 with flow 20.
        /// </summary>
        private static void ReadWorkingPointTable(StreamReader reader, WorkingPointTable workingPointTable)
        {
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                string[] tokens = line.Split(Tab);
                if (tokens[0].StartsWith(TagUnit))
                {
                    workingPointTable.FlowUnit = tokens[1];
                    continue;
                }
                double pressure = double.Parse(tokens[0], CultureInfo.InvariantCulture);
                double flow = double.Parse(tokens[1], CultureInfo.InvariantCulture);
                workingPointTable.Add(pressure, flow);
            }
        }

        /// <summary>
        /// This is the same folder under roaming application data that holds the application's XML
        /// config files.
        /// </summary>
        private static string FilePath
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "DRASATIA",
                    "CPA",
                    "WorkingPointTable.txt");
                
            }
        }
    }
}

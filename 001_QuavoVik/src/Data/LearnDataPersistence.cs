/*
 * Writes and reads adaptive learn bank data as a line-based text file of "key;value" pairs, and
 * copies learn banks to the clipboard as tab-separated position and pressure rows. Save writes one
 * line per learn bank, keyed by the ParameterData template with a 1-based bank number, and can add
 * a full-scale pressure line. Load first gathers every line into a dictionary, then looks up banks
 * 1 to 4 and the full-scale value by those same keys, so the key strings must match in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace QuavoVik.Data
{
    using QuavoVik.Business.LearnDataAnalyzer;

    class LearnDataPersistence
    {
        /// <summary>
        /// Separates key from value on each file line; ReadParameterValues splits on it and uses
        /// only the first two pieces.
        /// </summary>
        private const char SeparatorChar = ';';
        /// <summary>
        /// Key template where {0} is the 1-based bank number, so list index 0 is written and looked
        /// up as bank 1.
        /// </summary>
        private const string ParameterData = @"Pressure Control.Adaptive Learn.Learn Bank {0}.Data";
        private const string ParameterPressureFullScale = @"_Pressure Sensor.Internal Values.Pressure Full Scale mBar";

        /// <summary>
        /// Saves the specified learn data model to a file.
        /// </summary>
        public void Save(string filePath, LearnDataModel learnDataModel)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                var learnBanks = learnDataModel.LearnBanks;
                for (int i = 0; i < learnBanks.Count; i++)
                {
                    // Numbering from i + 1 makes the keys match the 1 to 4 lookup in Load.
                    string line = GetLine(learnBanks[i], i + 1);
                    sw.WriteLine(line);
                }

                // The full-scale line is written only when a value exists; without it,
                // ReadPressureFullScale later returns null.
                if (learnDataModel.PressureFullScale != null)
                {
                    string line = string.Format("{0};{1}", ParameterPressureFullScale, learnDataModel.PressureFullScale.Value.ToString(CultureInfo.InvariantCulture));
                    sw.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Gets the learn data as file format line.
        /// </summary>
        private string GetLine(LearnBankDataModel learnBank, int number)
        {
            StringBuilder parameters = new StringBuilder();
            parameters.Append(string.Format(ParameterData, number));
            parameters.Append(SeparatorChar);
            parameters.Append(GetValues(learnBank.Data));
            return parameters.ToString();
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        private string GetValues(uint[] values)
        {
            StringBuilder result = new StringBuilder();

            for (int i = 0; i < values.Length; i++)
            {
                // Each value becomes "[index]=value " with a trailing space, so {5, 7} gives
                // "[0]=5 [1]=7 "; ParseLine drops the empty piece that the trailing space leaves.
                string value = string.Format("[{0}]={1} ", i, values[i]);
                result.Append(value);
            }

            return result.ToString();
        }

        /// <summary>
        /// Loads the learn data model from the specified file.
        /// </summary>
        public LearnDataModel Load(string filePath)
        {
            // read parameter values...
            Dictionary<string, string> parameters = ReadParameterValues(filePath);

            var pressureFullScale = ReadPressureFullScale(parameters);
            LearnDataModel learnDataModel = new LearnDataModel(LearnDataSource.File, pressureFullScale);

            // create learn banks
            for (int i = 1; i <= 4; i++)
            {
                string parameter = string.Format(ParameterData, i);
                // If any of banks 1 to 4 is missing, the whole load returns null instead of a
                // partial model; bank keys above 4 are never read.
                if (!parameters.ContainsKey(parameter))
                {
                    // no learn data found
                    return null;
                }

                string data = parameters[parameter];
                LearnBankDataModel learnBank = ParseLine(i, data);

                learnDataModel.AddLearnBank(learnBank);
            }

            return learnDataModel;
        }

        /// <summary>
        /// Parses the learn data file format.
        /// </summary>
        private LearnBankDataModel ParseLine(int number, string parameterValues)
        {
            // Create list of values in right order (delimiter...)
            List<uint> values = new List<uint>();

            string name = string.Format("File Learn Bank {0}", number);
            // Values are taken in file order and the bracketed index before '=' is ignored, so
            // "[0]=5 [1]=7" yields 5 then 7; an item with no '=' gets IndexOf -1 and is parsed
            // whole.
            foreach (string parameterValue in parameterValues.Split(' ').Where(item => item != string.Empty))
            {
                int index = parameterValue.IndexOf('=');
                string value = parameterValue.Substring(index + 1);
                // A non-numeric or out-of-range value makes uint.Parse throw, and that exception
                // leaves Load.
                values.Add(uint.Parse(value));
            }

            return new LearnBankDataModel(name, values.ToArray());
        }

        /// <summary>
        /// Reads the pressure full scale.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        private float? ReadPressureFullScale(Dictionary<string, string> parameters)
        {
            float? result = null;
            if (parameters.ContainsKey(ParameterPressureFullScale))
            {
                string value = parameters[ParameterPressureFullScale];
                // Parsed with the invariant culture, as Save writes it, so the decimal point reads
                // back the same whatever the machine's culture.
                result = float.Parse(value, CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// Reads the parameter values from the specified file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private Dictionary<string, string> ReadParameterValues(string filePath)
        {
            Dictionary<string, string> parameterValues = new Dictionary<string, string>();
            using (StreamReader sr = new StreamReader(filePath))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    var items = line.Split(SeparatorChar);
                    // Every line, even an empty one, needs at least one ';', or reading stops with
                    // a FileFormatException.
                    if (items.Length < 2)
                    {
                        throw new FileFormatException("Invalid File Format");
                    }

                    // Indexer assignment lets a repeated key overwrite the earlier value instead
                    // of throwing.
                    parameterValues[items[0]] = items[1];
                }
            }
            return parameterValues;
        }

        /// <summary>
        /// Saves the learn data to the windows clipboard.
        /// </summary>
        /// <param name="pressureUnit">The pressure unit.</param>
        public void SaveToClipboard(LearnDataModel learnDataModel, LearnDataPressureUnit pressureUnit)
        {
            using (StringWriter sw = new StringWriter())
            {
                // Only AvailableLearnBanks are copied, each as its own block starting with its
                // name line.
                foreach (var learnBank in learnDataModel.AvailableLearnBanks)
                {
                    SaveToClipboard(sw, learnBank, pressureUnit);
                }

                Clipboard.SetText(sw.ToString());
            }
        }

        /// <summary>
        /// Saves the learn data to the specified string writer.
        /// </summary>
        private void SaveToClipboard(StringWriter sw, LearnBankDataModel learnBank, LearnDataPressureUnit pressureUnit)
        {
            sw.WriteLine("#" + learnBank.Name);  // file comment -> not used for reading

            var positionValues = learnBank.GetPositionValues();
            // Pressures are scaled by the chosen unit's factor, while positions are written
            // unscaled.
            var pressureValues = learnBank.GetPressureValues(pressureUnit.ScalingFactor);

            for (int i = 0; i < positionValues.Length; i++)
            {
                // Position and pressure at the same index form one tab-separated row; with no
                // format provider given, G7 follows the current culture.
                string line = string.Format("{0:G7}\t{1:G7}", positionValues[i], pressureValues[i]);
                sw.WriteLine(line);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace QuavoVik.Data
{
    using System.Windows.Media;
    using QuavoVik.Business.ValveData;

    /// <summary>
    /// Reads and writes chart data from and to file
    /// </summary>
    class ChartDataPersistence
    {
        /// <summary>
        /// All chart lines are split on this tab; a tab inside a series name, title or parameter
        /// would shift every field after it on reload.
        /// </summary>
        private const char CharTab = '\t';
        private const char CharEquals = '=';
        private const string TagData = "#Data";
        private const string TagName = "Name";
        private const string TagDisplayAxis = "DisplayAxis";
        private const string TagColor = "Color";
        private const string TagAxisTime = "#AxisTime";
        private const string TagAxis1 = "#Axis1";
        private const string TagAxis2 = "#Axis2";
        private const string TagMin = "Min";
        private const string TagMax = "Max";
        private const string TagLog = "Log";
        private const string TagTitle = "#Title";
        private const string TagComment = "#Comment";
        private const string TagParameter = "#Parameter";
        private const string TagDateTime = "#DateTime";
        private const string TagOverlayData = "#OverlayData";
        private const string TagOverlayValue = "#OverlayValue";
        private const string TagTime = "#Time";
        /// <summary>
        /// The comment is stored on one line, so line breaks are swapped for this marker on save
        /// and restored on load.
        /// </summary>
        private const string TagNewLine = "<br>";

        private readonly RecordData _recordData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartDataPersistence" /> class.
        /// </summary>
        /// <param name="recordData">The record data.</param>
        public ChartDataPersistence(RecordData recordData)
        {
            _recordData = recordData;
        }

        /// <summary>
        /// Saves data series into a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void SaveToFile(string filePath)
        {
            // The file copy writes only the visible series and their columns, so a reload gets the
            // same series count that each value row carries.
            using (StreamWriter sw = File.CreateText(filePath))
            {
                // write header
                SaveHeader(sw, false);
                // write values
                SaveValues(sw);
            }
        }

        /// <summary>
        /// Saves to clipboard.
        /// </summary>
        public void SaveToClipboard()
        {
            using (StringWriter sw = new StringWriter())
            {
                // write header
                SaveHeader(sw);
                // write values
                SaveValues(sw);
                // copy data to clipboard
                Clipboard.SetText(sw.ToString());
            }
        }

        /// <summary>
        /// Saves the header.
        /// </summary>
        /// <param name="sw">The stream writer for file.</param>
        public void SaveHeader(TextWriter sw, bool saveAll=false)
        {
            // measurement date time
            sw.WriteLine(GetValueText(TagDateTime, _recordData.DateTime));

            // data series visible
            foreach (var data in saveAll ? _recordData.DataSeries : _recordData.VisibleDataSeries)
            {
                // The series header lines must come before any value row, because loading creates
                // a series per line and checks each row's column count against the series created
                // so far.
                sw.WriteLine(GetDataSeriesText(data, TagData));
            }

            // axis time
            if (_recordData.AxisX != null)
            {
                sw.WriteLine(GetAxisText(TagAxisTime, _recordData.AxisX));
            }

            if (_recordData.Axis1 != null)
            {
                sw.WriteLine(GetAxisText(TagAxis1, _recordData.Axis1));
            }

            if (_recordData.Axis2 != null)
            {
                sw.WriteLine(GetAxisText(TagAxis2, _recordData.Axis2));
            }

            // title and comment
            sw.WriteLine(GetValueText(TagTitle, _recordData.ChartTitle));
            // replace new lines
            string comment = _recordData.ChartComment.Replace(Environment.NewLine, TagNewLine);
            // Without the marker swap a multi-line comment would spill onto new lines, and any
            // line not starting with "#" is read as a value row.
            sw.WriteLine(GetValueText(TagComment, comment));

            // save all parameter data
            foreach (var parameter in _recordData.ParameterData)
            {
                sw.WriteLine(GetParameterText(parameter));
            }
        }

        /// <summary>
        /// Gets the data series text.
        /// </summary>
        /// <param name="dataSeries">The data series.</param>
        /// <param name="tagData">The tag data.</param>
        private string GetDataSeriesText(ValveDataSeries dataSeries, string tagData)
        {
            StringBuilder text = new StringBuilder();
            text.Append(tagData);
            text.Append(CharTab);
            text.Append(TagName);
            text.Append(CharEquals);
            text.Append(dataSeries.Name);
            text.Append(CharTab);
            text.Append(TagDisplayAxis);
            text.Append(CharEquals);
            text.Append((int)dataSeries.DisplayAxis);
            text.Append(CharTab);
            text.Append(TagColor);
            text.Append(CharEquals);
            text.Append(LineColorSettings.WriteColor(dataSeries.Color));
            return text.ToString();
        }

        /// <summary>
        /// Gets the axis text.
        /// </summary>
        /// <param name="axisName">Name of the axis.</param>
        /// <param name="axisSettings">The axis settings.</param>
        private string GetAxisText(string axisName, AxisSettings axisSettings)
        {
                StringBuilder text = new StringBuilder();
                text.Append(axisName);
                text.Append(CharTab);
                text.Append(TagMin);
                text.Append(CharEquals);
                // G7 with the invariant culture keeps a dot decimal separator whatever the user's
                // locale, so the parser can read it back.
                text.Append(axisSettings.Min.ToString("G7", CultureInfo.InvariantCulture));
                text.Append(CharTab);
                text.Append(TagMax);
                text.Append(CharEquals);
                text.Append(axisSettings.Max.ToString("G7", CultureInfo.InvariantCulture));
                text.Append(CharTab);
                text.Append(TagLog);
                text.Append(CharEquals);
                text.Append(axisSettings.IsLog.ToString(CultureInfo.InvariantCulture));
                return text.ToString();
        }

        private string GetValueText(string tagName, string tagValue)
        {
            StringBuilder text = new StringBuilder();
            text.Append(tagName);
            text.Append(CharTab);
            text.Append(tagValue);
            return text.ToString();
        }

        private string GetParameterText(ParameterData parameterData)
        {
            StringBuilder text = new StringBuilder();
            text.Append(TagParameter);
            text.Append(CharTab);
            text.Append(parameterData.Name);
            text.Append(CharEquals);
            text.Append(parameterData.Value);
            return text.ToString();
        }

        /// <summary>
        /// Saves the values.
        /// </summary>
        /// <param name="sw">The stream writer.</param>
        private void SaveValues(TextWriter sw)
        {
            // save column names
            int startIndex;
            int endIndex;
            // Only rows that fall inside the visible time axis are written, plus one sample either
            // side.
            CalculateStartEndIndex(out startIndex, out endIndex);

            var names = _recordData.VisibleDataSeries.Select(ds => ds.Name).ToArray();
            sw.WriteLine(TagTime + CharTab + string.Join(CharTab.ToString(), names));

            // save values
            for (int i = startIndex; i < endIndex; i++)
            {
                // Assumes every visible series holds at least as many values as TimeSeconds; a
                // shorter series throws here.
                var values = _recordData.VisibleDataSeries.Select(ds => ds.Values[i]);
                string newLine = FormatChartValues(_recordData.TimeSeconds[i], values);
                sw.WriteLine(newLine);
            }
        }

        public static string FormatChartValues(double timestamp, IEnumerable<double> values)
        {
            StringBuilder text = new StringBuilder();
            // Timestamps keep three decimals, so times are written to whole milliseconds; 1.23456
            // s becomes "1.235".
            text.Append(timestamp.ToString("F3", CultureInfo.InvariantCulture));
            foreach (double value in values)
            {
                text.Append(CharTab);
                text.Append(value.ToString("G7", CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }

        /// <summary>
        /// Counts samples before AxisX.Min and before AxisX.Max, which assumes TimeSeconds is
        /// sorted ascending. Example: times 0,1,2,3,4 with Min 1.5 and Max 2.5 give start 2, end 3,
        /// widened to 1 and 4, so rows 1..3 are written.
        /// </summary>
        private void CalculateStartEndIndex(out int startIndex, out int endIndex)
        {
            startIndex = 0;
            endIndex = 0;
            if (_recordData.AxisX != null)
            {
                foreach (var timestamp in _recordData.TimeSeconds)
                {
                    if (timestamp < _recordData.AxisX.Min) { startIndex++; }
                    if (timestamp < _recordData.AxisX.Max) { endIndex++; }
                }
            }
            else
            {
                // With no time axis every sample is written.
                startIndex = 0;
                endIndex = _recordData.TimeSeconds.Count;
            }

            // Widening by one sample on each side keeps the curve drawn up to the axis edges. The
            // end index is exclusive, so it can grow up to Count.
            if (startIndex > 0) { startIndex--; }
            if (endIndex < _recordData.TimeSeconds.Count) { endIndex++; }
        }

        /// <summary>
        /// Loads data series from an csv file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void LoadFromFile(string filePath)
        {
            // Counts the rows first so each series can be created with room for every value.
            SetCapacity(filePath);
            // read the file
            using (StreamReader sr = File.OpenText(filePath))
            {
                Load(sr);
            }
        }

        /// <summary>
        /// Loads from clipboard.
        /// </summary>
        public void LoadFromClipboard()
        {
            // read data from clipboard
            using (StringReader sr = new StringReader(Clipboard.GetText()))
            {
                Load(sr);
            }
        }

        /// <summary>
        /// Loads chart data from reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private void Load(TextReader reader)
        {
            // read a line
            int lineIndex = 1;
            string line = reader.ReadLine();
            while (line != null)
            {
                try
                {
                    // read line items
                    var items = line.Split(CharTab);
                    // Lines starting with "#" are headers; every other line is a value row. An
                    // empty line splits into one empty item and goes to LoadValues.
                    if (items[0].StartsWith("#"))
                    {
                        LoadHeader(items);
                    }
                    else
                    {
                        LoadValues(items);
                    }
                }
                catch (FormatException)
                {
                    // Only FormatException is turned into a line-numbered error; other parse
                    // failures pass up unchanged.
                    throw new FileFormatException("Error reading line " + lineIndex);
                }

                // read next line
                line = reader.ReadLine();
                lineIndex++;
            }
        }

        /// <summary>
        /// Loads the header.
        /// </summary>
        /// <param name="data">The data.</param>
        private void LoadHeader(string[] data)
        {
            if (data.Length < 2)
            {
                throw new FormatException();
            }

            // Unknown tags, such as the "#Time" column header, fall through and are ignored.
            switch (data[0])
            {
                case TagAxisTime:
                    _recordData.AxisX = LoadAxis(data);
                    break;

                case TagAxis1:
                    _recordData.Axis1 = LoadAxis(data);
                    break;

                case TagAxis2:
                    _recordData.Axis2 = LoadAxis(data);
                    break;

                case TagTitle:
                    _recordData.ChartTitle = data[1];
                    break;

                case TagComment:
                    _recordData.ChartComment = data[1].Replace(TagNewLine, Environment.NewLine);
                    break;

                case TagParameter:
                    LoadParameterData(data[1]);
                    break;

                case TagDateTime:
                    _recordData.DateTime = data[1];
                    break;

                case TagData:
                    LoadDataSeries(data);
                    break;
            }
        }

        /// <summary>
        /// Loads the axis.
        /// </summary>
        /// <param name="data">The data.</param>
        private AxisSettings LoadAxis(string[] data)
        {
            double min = Convert.ToDouble(GetValue(data, TagMin), CultureInfo.InvariantCulture);
            double max = Convert.ToDouble(GetValue(data, TagMax), CultureInfo.InvariantCulture);
            bool isLog = Convert.ToBoolean(GetValue(data, TagLog), CultureInfo.InvariantCulture);

            AxisSettings axis = new AxisSettings();
            // The first argument passed to Update is always false for loaded axes.
            axis.Update(false, min, max, isLog);
            return axis;
        }

        /// <summary>
        /// Loads the data series.
        /// </summary>
        /// <param name="data">The data.</param>
        private void LoadDataSeries(string[] data)
        {
            string name = GetValue(data, TagName);
            DisplayAxis displayAxis = (DisplayAxis)int.Parse(GetValue(data, TagDisplayAxis), CultureInfo.InvariantCulture);
            Color color = GetColor(data);

            // Series start empty with Capacity reserved; values are appended by LoadValues.
            ValveDataSeries dataSeries = new ValveDataSeries(name, displayAxis, color, 0, _recordData.Capacity);
            _recordData.DataSeries.Add(dataSeries);
        }

        private Color GetColor(string [] data)
        {
            // Color is optional, so older files without it still load; a missing color takes the
            // palette entry for the series' position.
            string colorValue = GetValue(data, TagColor, true);
            if (!string.IsNullOrEmpty(colorValue))
            {
                return LineColorSettings.ReadColor(colorValue);
            }

            return ApplicationConfig.Instance.LineColors.GetColor(_recordData.DataSeries.Count);
        }

        /// <summary>
        /// Loads the parameter data.
        /// </summary>
        /// <param name="data">The data.</param>
        private void LoadParameterData(string data)
        {
            var index = data.IndexOf(CharEquals);
            // A parameter needs a non-empty name before "="; a line without "=" or with a leading
            // "=" is skipped. The value may itself contain "=", since only the first one splits.
            if (index > 0)
            {
                ParameterData parameter = new ParameterData(data.Substring(0, index), data.Substring(index+1));
                _recordData.ParameterData.Add(parameter);
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="items">The data line items.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="optional">if set to <c>true</c> [optional].</param>
        private string GetValue(IEnumerable<string> items, string tag, bool optional = false)
        {
            string result = null;
            foreach (var item in items)
            {
                // Matching is by prefix and the last match wins, so a longer key that starts with
                // the same tag would override it.
                if (item.StartsWith(tag))
                {
                    var index = item.IndexOf(CharEquals);
                    result = item.Substring(index + 1);
                }
            }

            // A missing required key is a format error, which the load loop turns into a
            // line-numbered file error.
            if (!optional && result == null) { throw new FormatException(); }
            return result;
        }

        /// <summary>
        /// Loads the values.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="System.FormatException">Wrong number of valve data series</exception>
        private void LoadValues(string[] data)
        {
            // Each row needs exactly one time column plus one column per loaded series.
            if (data.Length != _recordData.DataSeries.Count+1)
            {
                throw new FormatException();
            }

            _recordData.TimeSeconds.Add(double.Parse(data[0], CultureInfo.InvariantCulture));
            for (int i=0; i<data.Length-1; i++)
            {
                _recordData.DataSeries[i].Values.Add(double.Parse(data[i+1], CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Sets the capacity.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private void SetCapacity(string filePath)
        {
            // get capacity
            int capacity = 0;
            using (StreamReader sr = File.OpenText(filePath))
            {
                // read a line
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Counts every non-"#" line, including the column header and blank lines, so
                    // Capacity can be slightly larger than the row count.
                    if (!line.StartsWith("#")) { capacity++; }
                    line = sr.ReadLine();
                }
            }
            _recordData.Capacity = capacity;
        }

        public void SaveOverlayDataToFile(string filePath, double timeOffset)
        {
            // Appends, so several recordings can be collected in one overlay file, each shifted by
            // timeOffset.
            using (StreamWriter sw = File.AppendText(filePath))
            {
                foreach (var data in _recordData.VisibleDataSeries)
                {
                    sw.WriteLine(GetDataSeriesText(data, TagOverlayData));
                }

                // save values
                for (int i = 0; i < _recordData.TimeSeconds.Count; i++)
                {
                    var values = _recordData.VisibleDataSeries.Select(ds => ds.Values[i]);
                    string rowText = FormatChartValues(_recordData.TimeSeconds[i] + timeOffset, values);
                    sw.WriteLine(TagOverlayValue + CharTab + rowText);
                }
            }
        }

        public void LoadOverlayDataFromFile(string filePath)
        {
            using (StreamReader sr = File.OpenText(filePath))
            {
                // read a line
                int lineIndex = 1;
                string line = sr.ReadLine();
                // Each appended recording brings its own series and rows with values for those
                // alone, so a series gets NaN at the times of the other recordings.
                int earlierSeriesCount = 0;
                bool hasValues = false;
                while (line != null)
                {
                    try
                    {
                        // read line items
                        var items = line.Split(CharTab);
                        switch (items[0])
                        {
                            case TagOverlayData:
                                if (hasValues)
                                {
                                    earlierSeriesCount = _recordData.DataSeries.Count;
                                    hasValues = false;
                                }
                                LoadDataSeries(items);
                                foreach (var time in _recordData.TimeSeconds)
                                {
                                    _recordData.DataSeries.Last().Values.Add(double.NaN);
                                }
                                break;

                            case TagOverlayValue:
                                // The tag column is dropped so the row has the same shape as a
                                // chart value row; the earlier recordings' series follow the time.
                                hasValues = true;
                                var values = Enumerable.Repeat("NaN", earlierSeriesCount).Concat(items.Skip(2));
                                LoadValues(items.Skip(1).Take(1).Concat(values).ToArray());
                                break;
                        }
                    }
                    catch (FormatException)
                    {
                        throw new FileFormatException("Error reading line " + lineIndex);
                    }

                    // read next line
                    line = sr.ReadLine();
                    lineIndex++;
                }
            }
        }
    }
}

/*
 * Persists the single ApplicationConfig instance to three XML files in one folder under the
 * roaming application-data folder. Config.xml holds the chart and parameter settings,
 * FilePaths.xml holds the last folder used per file dialog, and LineColors.xml holds the chart
 * line colours. WriteSettings rebuilds and overwrites all three files. ReadSettings copies the
 * values found in each file onto the existing settings objects, so any element that is missing
 * keeps its current value. A missing file is skipped, and a file that is not well-formed XML is
 * deleted so the defaults stay in use.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Media;

namespace QuavoVik.Data
{
    public class ApplicationConfigPersistence
    {
        private const string TagSettings = "Settings";
        private const string TagChart = "Chart";
        private const string TagChartTimeRange = "ChartTimeRange";
        private const string TagRecordTimeRange = "RecordTimeRange";
        private const string TagShowComment = "ShowComment";
        private const string TagShowCursorValues = "ShowCursorValues";
        private const string TagShowDeltaValues = "ShowDeltaValues";
        private const string TagShowDataPoints = "ShowDataPoints";
        private const string TagShowGrid = "ShowGrid";
        private const string TagAxis1 = "Axis1";
        private const string TagAxis2 = "Axis2";
        private const string TagAutoScale = "AutoScale";
        private const string TagMin = "Min";
        private const string TagMax = "Max";
        private const string TagLog = "Log";
        private const string TagLineColors = "LineColors";
        private const string TagColor = "Color";
        private const string TagFileDialog = "FileDialog";

        private const string TagParameters = "Parameters";
        private const string TagHighlightNonVolatile = "HighlightNonVolatile";
        private const string TagAutosave = "Autosave";

        /// <summary>
        /// Each of the three file paths resolves to the same folder, so creating it once when
        /// writing the config file covers all three.
        /// </summary>
        private static string ConfigFilePath
        {
            get
            {
                string userDirectory = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData);

                // Build our application config in: Users/AppData/Roaming/DRASATIA/CPA/Config.xml
                userDirectory = Path.Combine(userDirectory, "DRASATIA", "CPA");

                // Build file path
                const string fileName = "Config.xml";
                return Path.Combine(userDirectory, fileName);
            }
        }

        private static string FileDialogFilePath
        {
            get
            {
                string userDirectory = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData);

                // Build our application config in: Users/AppData/Roaming/DRASATIA/CPA/FilePaths.xml
                userDirectory = Path.Combine(userDirectory, "DRASATIA", "CPA");

                // Build file path
                const string fileName = "FilePaths.xml";
                return Path.Combine(userDirectory, fileName);
            }
        }

        private static string LineColorsFilePath
        {
            get
            {
                string userDirectory = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData);

                // Build our application config in: Users/AppData/Roaming/DRASATIA/CPA/LineColors.xml
                userDirectory = Path.Combine(userDirectory, "DRASATIA", "CPA");

                // Build file path
                const string fileName = "LineColors.xml";
                return Path.Combine(userDirectory, fileName);
            }
        }

        /// <summary>
        /// The order matters: the config file is written first because its write creates the shared
        /// folder.
        /// </summary>
        public static void WriteSettings()
        {
            var persistence = new ApplicationConfigPersistence();
            persistence.WriteConfigSettings(ConfigFilePath);
            persistence.WriteFilePathSettings(FileDialogFilePath);
            persistence.WriteLineColorSettings(LineColorsFilePath);
        }

        /// <summary>
        /// The three files are read on their own, so a damaged file leaves the other two
        /// unaffected.
        /// </summary>
        public static void ReadSettings()
        {
            var persistence = new ApplicationConfigPersistence();
            persistence.ReadConfigSettings(ConfigFilePath);
            persistence.ReadFilePathSettings(FileDialogFilePath);
            persistence.ReadLineColorsSettings(LineColorsFilePath);
        }

        /// <summary>
        /// Creates the DRASATIA/CPA folder when it is missing, which the later file-path and
        /// line-colour writes also rely on.
        /// </summary>
        private void WriteConfigSettings(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (directory != null && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var root = new XElement(TagSettings);

            WriteChartSettings(root, ApplicationConfig.Instance.Chart);
            WriteParameterSettings(root, ApplicationConfig.Instance.Parameters);

            root.Save(filePath);
        }


        private void WriteFilePathSettings(string filePath)
        {
            var root = new XElement(TagSettings);

            WriteFileDialogSettings(root, ApplicationConfig.Instance.FileDialog);

            root.Save(filePath);
        }

        private void WriteLineColorSettings(string filePath)
        {
            var root = new XElement(TagLineColors);

            WriteLineColors(root, ApplicationConfig.Instance.LineColors);

            root.Save(filePath);
        }

        /// <summary>
        /// Only an XmlException from malformed XML deletes the file. Values that are well-formed
        /// XML but cannot be converted by the element casts below are not handled here.
        /// </summary>
        private void ReadConfigSettings(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    XElement root = XElement.Load(filePath);

                    ReadChartSettings(root, ApplicationConfig.Instance.Chart);

                    ReadParameterSettings(root, ApplicationConfig.Instance.Parameters);
                }
            }
            catch (XmlException)
            {
                File.Delete(filePath);
            }
        }

        private void ReadFilePathSettings(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    XElement root = XElement.Load(filePath);

                    ReadFileDialogSettings(root, ApplicationConfig.Instance.FileDialog);
                }
            }
            catch (XmlException)
            {
                File.Delete(filePath);
            }
        }

        private void ReadLineColorsSettings(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    XElement root = XElement.Load(filePath);

                    ReadLineColors(root, ApplicationConfig.Instance.LineColors);
                }
            }
            catch (XmlException)
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// XElement formats its content with XmlConvert, so a TimeSpan is written as an xs:duration
        /// such as "PT5M" and a bool as "true" or "false". The explicit casts in ReadChartSettings
        /// parse those same forms back.
        /// </summary>
        private void WriteChartSettings(XElement root, ChartSettings settings)
        {
            var chart = new XElement(TagChart);
            var element = new XElement(TagChartTimeRange, settings.ChartTimeRange);
            chart.Add(element);
            element = new XElement(TagRecordTimeRange, settings.RecordTimeRange);
            chart.Add(element);

            element = new XElement(TagAxis1);
            WriteAxisSettings(element, settings.Axis1);
            chart.Add(element);

            element = new XElement(TagAxis2);
            WriteAxisSettings(element, settings.Axis2);
            chart.Add(element);

            element = new XElement(TagShowComment, settings.ShowComment);
            chart.Add(element);
            element = new XElement(TagShowCursorValues, settings.ShowCursorValues);
            chart.Add(element);
            element = new XElement(TagShowDeltaValues, settings.ShowDeltaValues);
            chart.Add(element);
            element = new XElement(TagShowDataPoints, settings.ShowDataPoints);
            chart.Add(element);
            element = new XElement(TagShowGrid, settings.ShowGrid);
            chart.Add(element);

            root.Add(chart);
        }

        /// <summary>
        /// Only these four values are persisted, so the axis Name and AllowLog are not stored.
        /// </summary>
        private void WriteAxisSettings(XElement parent, AxisSettings settings)
        {
            XElement element = new XElement(TagAutoScale, settings.AutoScale);
            parent.Add(element);
            element = new XElement(TagMin, settings.Min);
            parent.Add(element);
            element = new XElement(TagMax, settings.Max);
            parent.Add(element);
            element = new XElement(TagLog, settings.IsLog);
            parent.Add(element);
        }

        private void WriteParameterSettings(XElement root, ParameterSettings settings)
        {
            var parameters = new XElement(TagParameters);
            var element = new XElement(TagHighlightNonVolatile, settings.HighlightNonVolatile);
            parameters.Add(element);
            element = new XElement(TagAutosave, settings.Autosave);
            parameters.Add(element);

            root.Add(parameters);
        }

        private void WriteLineColors(XElement parent, LineColorSettings settings)
        {
            foreach (Color lineColor in settings.LineColors)
            {
                string text = LineColorSettings.WriteColor(lineColor);
                XElement element = new XElement(TagColor, text);
                parent.Add(element);
            }
        }

        /// <summary>
        /// Colours are matched by position, so the i-th Color element replaces line colour i. A
        /// file with fewer elements leaves the remaining default colours in place.
        /// </summary>
        private void ReadLineColors(XElement parent, LineColorSettings colors)
        {
            int i = 0;
            foreach (XElement element in parent.Elements(TagColor))
            {
                // The text is expected as six hex digits in RRGGBB order, the form that
                // WriteLineColors produces.
                Color color = LineColorSettings.ReadColor((string)element);
                colors.SetColor(i++, color);
            }
        }

        /// <summary>
        /// Each setting is applied only when its element is present, so files with fewer elements
        /// still load and keep the current values for the rest.
        /// </summary>
        private void ReadChartSettings(XElement root, ChartSettings settings)
        {
            XElement chart = root.Element(TagChart);
            if (chart != null)
            {
                XElement element = chart.Element(TagChartTimeRange);
                if (element != null)
                {
                    settings.ChartTimeRange = (TimeSpan)element;
                }

                element = chart.Element(TagRecordTimeRange);
                if (element != null)
                {
                    settings.RecordTimeRange = (TimeSpan)element;
                }

                element = chart.Element(TagAxis1);
                if (element != null)
                {
                    ReadAxisSettings(element, settings.Axis1);
                }

                element = chart.Element(TagAxis2);
                if (element != null)
                {
                    ReadAxisSettings(element, settings.Axis2);
                }

                element = chart.Element(TagShowComment);
                if (element != null)
                {
                    settings.ShowComment = (bool) element;
                }

                element = chart.Element(TagShowCursorValues);
                if (element != null)
                {
                    settings.ShowCursorValues = (bool) element;
                }

                element = chart.Element(TagShowDeltaValues);
                if (element != null)
                {
                    settings.ShowDeltaValues = (bool) element;
                }

                element = chart.Element(TagShowDataPoints);
                if (element != null)
                {
                    settings.ShowDataPoints = (bool) element;
                }

                element = chart.Element(TagShowGrid);
                if (element != null)
                {
                    settings.ShowGrid = (bool) element;
                }
            }
        }

        /// <summary>
        /// The Min and Max casts read XmlConvert doubles, so they parse the same way whatever the
        /// machine culture.
        /// </summary>
        private void ReadAxisSettings(XElement parent, AxisSettings settings)
        {
            XElement element = parent.Element(TagAutoScale);
            if (element != null)
            {
                settings.AutoScale = (bool)element;
            }
            element = parent.Element(TagMin);
            if (element != null)
            {
                settings.Min = (double) element;
            }
            element = parent.Element(TagMax);
            if (element != null)
            {
                settings.Max = (double)element;
            }
            element = parent.Element(TagLog);
            if (element != null)
            {
                settings.IsLog = (bool)element;
            }
        }

        private void ReadParameterSettings(XElement root, ParameterSettings settings)
        {
            var parameters = root.Element(TagParameters);
            if (parameters != null)
            {
                XElement element = parameters.Element(TagHighlightNonVolatile);
                if (element != null)
                {
                    settings.HighlightNonVolatile = (bool) element;
                }
                element = parameters.Element(TagAutosave);
                if (element != null)
                {
                    settings.Autosave = (bool)element;
                }
            }
        }

        /// <summary>
        /// Each dictionary key becomes the element name, so keys must be valid XML names. The enum
        /// names used by FileDialogSettings.SetFileName qualify.
        /// </summary>
        private void WriteFileDialogSettings(XElement root, FileDialogSettings settings)
        {
            var element = new XElement(TagFileDialog);

            foreach (var path in settings.Paths)
            {
                var pathElement = new XElement(path.Key, path.Value);
                element.Add(pathElement);
            }

            root.Add(element);
        }

        /// <summary>
        /// This reverses WriteFileDialogSettings: each child's local name is used as the key and
        /// its text as the folder.
        /// </summary>
        private void ReadFileDialogSettings(XElement root, FileDialogSettings settings)
        {
            XElement element = root.Element(TagFileDialog);
            if (element != null)
            {
                foreach (XElement pathElement in element.Elements())
                {
                    string key = pathElement.Name.LocalName;
                    string value = pathElement.Value;
                    settings.SetPath(key, value);
                }
            }
        }
    }
}

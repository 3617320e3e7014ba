using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace QuavoVik.Data
{
    /// <summary>
    /// Loads and stores the parameter names in XML format
    /// </summary>
    internal static class ParameterNamesPersistence
    {
        private const string TagParameters = "Parameters";
        private const string TagParameter = "Parameter";
        private const string TagId = "Id";
        private const string TagName = "Name";

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>The file path.</value>
        private static string FilePath
        {
            get
            {
                string basePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Stored per user under the roaming application data folder.
                return Path.Combine(Path.Combine(Path.Combine(basePath, "DRASATIA"), "CPA"), "ParameterNames.xml");
            }
        }

        /// <summary>
        /// Changes the settings.
        /// </summary>
        public static void WriteSettings()
        {
            string filePath = FilePath;

            // if directory not exist -> create directory
            string directory = Path.GetDirectoryName(filePath);
            // Creates the folder on first save so the XML file can be written.
            if ((directory != null) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Convert to XDocument and save
            XDocument doc = WriteSettings(ParameterNames.Instance);
            doc.Save(filePath);
        }

        /// <summary>
        /// Reads the settings.
        /// </summary>
        public static void ReadSettings()
        {
            string filePath = FilePath;
            if (File.Exists(filePath))
            {
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(filePath, settings))
                {
                    XDocument doc = XDocument.Load(reader);
                    ReadSettings(doc.Root, ParameterNames.Instance);
                }
            }
        }

        /// <summary>
        /// Writes the settings.
        /// </summary>
        /// <param name="parameterNames">The parameter names.</param>
        private static XDocument WriteSettings(ParameterNames parameterNames)
        {
            XDocument doc = new XDocument();
            XElement root = new XElement(TagParameters);
            doc.Add(root);

            // write parameter name for each parameter
            foreach (var item in parameterNames.GetParameterNames())
            {
                XElement parameter = new XElement(TagParameter);
                // IDs are written as eight hex digits; the reader parses them back as hex, so the
                // two must change together.
                parameter.Add(new XAttribute(TagId, item.Id.ToString("X8")));
                parameter.Add(new XAttribute(TagName, item.Name));
                root.Add(parameter);
            }

            return doc;
        }

        /// <summary>
        /// Reads the settings.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="parameterNames">The parameter names.</param>
        private static void ReadSettings(XElement root, ParameterNames parameterNames)
        {
            foreach (var parameterElement in root.Elements(TagParameter))
            {
                // read value and name
                XAttribute idAttribute = parameterElement.Attribute(TagId);
                XAttribute nameAttribute = parameterElement.Attribute(TagName);

                // Entries missing an Id or Name are skipped; a malformed hex Id throws.
                if ((idAttribute != null) && (nameAttribute != null))
                {
                    // HexNumber accepts no "0x" prefix, which matches the X8 output.
                    uint id = UInt32.Parse(idAttribute.Value, System.Globalization.NumberStyles.HexNumber);
                    string name = nameAttribute.Value;

                    // add to parameter names...
                    parameterNames.SetName(id, name);
                }
            }
        }
    }
}

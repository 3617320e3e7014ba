/*
 * Exports a device's parameter tree as a semicolon-separated text file in one of three layouts
 * chosen by ParameterInformationType. Write first picks the column list. GenerateTreeItems then
 * walks the tree depth-first from the root, calling device.GetTreeParameters for each group and
 * each multi-element numeric parameter, and GetValueText turns each included parameter into one
 * line. ParameterDescriptionService is a process-wide lookup of per-id texts and a manual flag,
 * filled through SetDescription. The Manual layout reads it both to choose which parameters to
 * include and to fill the Description column, so descriptions must be set before Write for them to
 * appear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Diagnostic
{
    /// <summary>
    /// Immutable record of one id's texts; ManualFlag puts a parameter into the Manual export even
    /// when it is hidden in the tree (see IncludeInResults).
    /// </summary>
    class ParameterDescriptionItem
    {
        public bool ManualFlag {get;}
        public string ShortDescription { get; }
        public string LongDescription { get; }

        public ParameterDescriptionItem(bool manualFlag, string shortDescription, string longDescription)
        {
            ManualFlag = manualFlag;
            ShortDescription = shortDescription;
            LongDescription = longDescription;
        }
    }

    /// <summary>
    /// Entries are keyed by parameter id; a later SetDescription for the same id replaces the whole
    /// entry, manual flag included.
    /// </summary>
    public class ParameterDescriptionService
    {
        // Descriptions of the parameters.
        readonly IDictionary<uint, ParameterDescriptionItem> _descriptions;

        // Singleton class
        static ParameterDescriptionService _instance;

        const string NoDescriptionAvailable = "No description available";

        /// <summary>
        /// Created on first access and then shared. ParameterInformation always reads this
        /// instance, so descriptions stored on another instance made with the public constructor
        /// are not seen by the export.
        /// </summary>
        public static ParameterDescriptionService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ParameterDescriptionService();
                }
                return _instance;
            }
        }

        public ParameterDescriptionService()
        {
            _descriptions = new Dictionary<uint, ParameterDescriptionItem>();
        }

        /// <summary>
        /// Returns the stored short text, or an empty string for an unknown id. With defaultText
        /// true, an unknown id or an empty or null stored text gives "No description available"
        /// instead; with defaultText false, a stored null comes back as null.
        /// </summary>
        public string GetShortDescription(uint id, bool defaultText)
        {
            string result = string.Empty;
            if (_descriptions.ContainsKey(id))
            {
                result = _descriptions[id].ShortDescription;
            }
            if (defaultText && string.IsNullOrEmpty(result))
            {
                result = NoDescriptionAvailable;
            }
            return result;
        }

        /// <summary>
        /// Prefers the long text and falls back to the short one when the long one is null or
        /// empty. It gives an empty string for an unknown id or when both texts are empty, so it
        /// never returns null.
        /// </summary>
        public string GetLongDescription(uint id)
        {
            string result = string.Empty;
            if (_descriptions.ContainsKey(id))
            {
                var item = _descriptions[id];
                if (!string.IsNullOrEmpty(item.LongDescription))
                {
                    result = item.LongDescription;
                }
                else if (!string.IsNullOrEmpty(item.ShortDescription))
                {
                    result = item.ShortDescription;
                }
            }
            return result;            
        }

        /// <summary>
        /// Unknown ids report false, so the Manual layout exports such a parameter only when it is
        /// visible in the tree.
        /// </summary>
        public bool GetManualFlag(uint id)
        {
            var result = false;
            if (_descriptions.ContainsKey(id))
            {
                result = _descriptions[id].ManualFlag;
            }
            return result;
        }

        public void SetDescription(uint id, bool manualFlag, string shortDescription, string longDescription)
        {
            _descriptions[id] = new ParameterDescriptionItem(manualFlag, shortDescription, longDescription);
        }

        public void Clear()
        {
            _descriptions.Clear();
        }
    }

    /// <summary>
    /// Holds only the layout type; each Write call rebuilds its columns and lines, so one instance
    /// can write several files.
    /// </summary>
    public class ParameterInformation
    {
        const char DoubleQuote = '"';
        const string Separator = ";";
        readonly ParameterInformationType _type;

        public ParameterInformation(ParameterInformationType type)
        {
            _type = type;
        }

        /// <summary>
        /// Overwrites filePath. The output is a "Created" line with the local time, then a header
        /// line, then one line per included parameter; the header and every data line end with an
        /// extra separator.
        /// </summary>
        public void Write(IDevice device, string filePath)
        {
            var columns = GetColumns(device);
            var lines = GenerateTreeItems(device, null, string.Empty, columns);

            if (_type == ParameterInformationType.Diagnostic)
            {
                // All not visible parameters are written to the file, however they must be presented at the end of the list.
                var notVisibleParameters = lines.FindAll(item => item.StartsWith("_"));
                // In this layout the first field is the DiagnosticName, which gets a "_" prefix
                // for parameters not visible in the tree. FindAll keeps tree order, so hidden
                // parameters move after the visible ones in the same relative order.
                lines.RemoveAll(item => item.StartsWith("_"));
                lines.AddRange(notVisibleParameters);
            }

            using (var sw = File.CreateText(filePath))
            {
                // Timestamp
                sw.Write("Created" + Separator);
                // The invariant culture keeps the month name independent of the machine's locale.
                sw.Write(DateTime.Now.ToString("MMMM d yyyy, HH:mm:ss", CultureInfo.InvariantCulture));
                sw.WriteLine();
                
                // Header
                string header = string.Join(Separator, columns.Select(GetHeaderText).ToArray());
                sw.Write(header);
                sw.WriteLine(Separator);
                
                // Write information to file
                foreach (string line in lines)
                {
                    sw.Write(line);
                    sw.WriteLine(Separator);
                }
            }
        }

        /// <summary>
        /// The column order here is the field order of every line. Full gets 10 columns, or 14 when
        /// the device reports the internal service active (adding Id, Default, Options and
        /// Volatile); Diagnostic gets 2 and Manual 10. Any other type yields no columns.
        /// </summary>
        private IEnumerable<ColumnType> GetColumns(IDevice device)
        {
            var result = new List<ColumnType>();
            bool internalService = device.IsInternalServiceActive();

            switch (_type)
            {
                case ParameterInformationType.Full:
                    result.Add(ColumnType.Name);
                    if (internalService)
                    {
                        result.Add(ColumnType.Id);
                    }
                    result.Add(ColumnType.FullName);
                    result.Add(ColumnType.DataType);
                    result.Add(ColumnType.Value);
                    result.Add(ColumnType.Min);
                    result.Add(ColumnType.Max);
                    if (internalService)
                    {
                        result.Add(ColumnType.Default);
                    }
                    result.Add(ColumnType.NumberOfElements);
                    result.Add(ColumnType.State);
                    if (internalService)
                    {
                        result.Add(ColumnType.Options);
                        result.Add(ColumnType.Volatile);
                    }
                    result.Add(ColumnType.Access);
                    result.Add(ColumnType.EnumStrings);
                    break;

                case ParameterInformationType.Diagnostic:
                    result.Add(ColumnType.DiagnosticName);     // Name of parameter preceded with underscore if the parameter i not visible in the tree.
                    result.Add(ColumnType.Value);
                    break;

                case ParameterInformationType.Manual:
                    result.Add(ColumnType.FullName);
                    result.Add(ColumnType.Name);
                    result.Add(ColumnType.Id); 
                    result.Add(ColumnType.DataType);
                    result.Add(ColumnType.Access);
                    result.Add(ColumnType.Volatile);
                    result.Add(ColumnType.Min);
                    result.Add(ColumnType.Max);
                    result.Add(ColumnType.EnumStrings);
                    result.Add(ColumnType.Description);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Name and DiagnosticName share the header "Name". A column without a case throws
        /// InvalidEnumArgumentException.
        /// </summary>
        private string GetHeaderText(ColumnType column)
        {
            string result;
            switch (column)
            {
                case ColumnType.Name:
                case ColumnType.DiagnosticName:
                    result = "Name";
                    break;

                case ColumnType.Id:
                    result = "Id";
                    break;

                case ColumnType.FullName:
                    result = "Full Name";
                    break;

                case ColumnType.DataType:
                    result = "DataType";
                    break;

                case ColumnType.Value:
                    result = "Value";
                    break;

                case ColumnType.Min:
                    result = "Min";
                    break;

                case ColumnType.Max:
                    result = "Max";
                    break;

                case ColumnType.Default:
                    result = "Default";
                    break;

                case ColumnType.NumberOfElements:
                    result = "NumberOfElements";
                    break;

                case ColumnType.State:
                    result = "State";
                    break;

                case ColumnType.Options:
                    result = "Options";
                    break;

                case ColumnType.Volatile:
                    result = "Volatile";
                    break;

                case ColumnType.Access:
                    result = "Access";
                    break;

                case ColumnType.EnumStrings:
                    result = "EnumStrings";
                    break;

                case ColumnType.Description:
                    result = "Description";
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }
            return result;
        }

        /// <summary>
        /// fullName is the dotted path of the enclosing groups and does not include the parameter's
        /// own name.
        /// </summary>
        private string GetValueText(ColumnType column, IParameter parameter, string fullName)
        {
            string result;
            switch (column)
            {
                case ColumnType.Name:
                    result = parameter.Name;
                    break;

                case ColumnType.Id:
                    // The id is written as eight upper-case hex digits wrapped by EscapeString,
                    // e.g. 0x1A2B becomes ="00001A2B", so the leading zeros stay as text.
                    result = EscapeString(parameter.Id.ToString("X8"));
                    break;

                case ColumnType.FullName:
                    // A parameter directly under the root has an empty path, so its full name
                    // starts with a dot, e.g. ".Speed"; under the group "Motor" it is
                    // "Motor.Speed".
                    result = fullName + "." + parameter.Name;
                    break;

                case ColumnType.DiagnosticName:
                    result = fullName + "." + parameter.Name;
                    // Write relies on this "_" prefix to move hidden parameters to the end of the
                    // Diagnostic file.
                    if (!parameter.State.IsVisibleInTree())
                    {
                        result = "_" + result;
                    }
                    break;

                case ColumnType.DataType:
                    result = parameter.DataType.ToString().ToUpper();
                    break;

                case ColumnType.Value:
                    result = GetParameterValueText(parameter);
                    break;

                case ColumnType.Min:
                    // Min and Max are left empty for strings and for parameters that cannot be
                    // written.
                    result = parameter.DataType == DataType.String || !AccessRightsHelper.CanWrite(parameter.AccessRights) ? string.Empty : GetParameterValue(parameter.MinValue, parameter.DataType);
                    break;

                case ColumnType.Max: 
                    result = parameter.DataType == DataType.String || !AccessRightsHelper.CanWrite(parameter.AccessRights) ? string.Empty : GetParameterValue(parameter.MaxValue, parameter.DataType);
                    break;

                case ColumnType.Default:
                    result = GetParameterValue(parameter.DefaultValue, parameter.DataType);
                    break;

                case ColumnType.NumberOfElements:
                    result = parameter.NumberOfElements.ToString();
                    break;

                case ColumnType.State:
                    // The state is written as the enum's numeric value.
                    result = ((int)parameter.State).ToString();
                    break;

                case ColumnType.Options:
                    // Options is cast to ushort and written as four hex digits, e.g. 5 gives
                    // "0005".
                    result = ((ushort)parameter.Options).ToString("X4");
                    break;

                case ColumnType.Volatile:
                    // Only the Full and Manual layouts have this column: Full writes 1 or 0, and
                    // Manual writes NV or V.
                    if (_type == ParameterInformationType.Full)
                    {
                        result = parameter.IsNonVolatile ? "1" : "0";
                    }
                    else
                    {
                        result = parameter.IsNonVolatile ? "NV" : "V";
                    }
                    break;

                case ColumnType.Access:
                    // Full writes the name of the access-rights value; Manual writes RW when the
                    // parameter is writable and RO otherwise.
                    if (_type == ParameterInformationType.Full)
                    {
                        result = parameter.AccessRights.ToString();
                    }
                    else
                    {
                        result = AccessRightsHelper.CanWrite(parameter.AccessRights) ? "RW" : "RO";
                    }
                    break;

                case ColumnType.EnumStrings:
                    // The field is empty when the parameter has no enum values.
                    result = parameter.EnumValues?.ToString() ?? string.Empty;
                    break;

                case ColumnType.Description:
                    // Quoted so that separators and line breaks inside the description do not split
                    // the field; quotes inside it are doubled.
                    result = DoubleQuote + ParameterDescriptionService.Instance.GetLongDescription(parameter.Id).Replace("\"", "\"\"") + DoubleQuote;
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }
            return result;
        }

        /// <summary>
        /// Depth-first walk in which a null parent means the root. Groups (items without a
        /// parameter) are recursed into in place, so a group's lines appear where the group sits
        /// among its siblings. Parameters yield one line each when IncludeInResults accepts them.
        /// </summary>
        private List<string> GenerateTreeItems(IDevice device, IParameterTreeItem treeItemParent, string fullName, IEnumerable<ColumnType> columns)
        {
            var lines = new List<string>();

            var treeItems = device.GetParameterTree().GetChildren(treeItemParent);

            if (treeItemParent != null)
            {
                // Called for every group before its children are formatted; the returned list is
                // not used here.
                device.GetTreeParameters(treeItemParent);
                // Extends the dotted path: from "" to "Motor" at the first level, then to
                // "Motor.Axis" one level below.
                if (fullName.Length > 0)
                {
                    fullName = fullName + ".";
                }
                fullName = fullName + treeItemParent.Name;
            }

            foreach (var treeItem in treeItems)
            {
                if (treeItem.Parameter == null)
                {
                    lines.AddRange(GenerateTreeItems(device, treeItem, fullName, columns));
                }
                else
                {
                    // Multi-element numeric parameters are also passed to the device individually
                    // before their elements are formatted. Top-level parameters get no call at
                    // all, because the group call above runs only for a non-null parent.
                    if ((treeItem.Parameter.NumberOfElements > 1) &&
                        treeItem.Parameter.DataType.IsNumeric())
                    {
                        device.GetTreeParameters(treeItem);
                    }

                    if (IncludeInResults(treeItem.Parameter))
                    {
                        var values = columns.Select(column => GetValueText(column, treeItem.Parameter, fullName));
                        // Fields follow the column order, e.g. a Diagnostic line reads
                        // "Motor.Speed;1500".
                        string line = string.Join(Separator, values.ToArray());
                        lines.Add(line);
                    }
                }
            }
            return lines;
        }


        /// <summary>
        /// Full includes everything. Diagnostic drops only NotVisible parameters, so other states
        /// that IsVisibleInTree rejects are kept with a "_" name. Manual keeps parameters visible
        /// in the tree plus those flagged manual in the description service.
        /// </summary>
        private bool IncludeInResults(IParameter parameter)
        {
            bool result;
            switch (_type)
            {
                case ParameterInformationType.Full:
                    result = true;
                    break;

                case ParameterInformationType.Diagnostic:
                    result = parameter.State != ParameterState.NotVisible;
                    break;

                case ParameterInformationType.Manual:
                    result = parameter.State.IsVisibleInTree() || ParameterDescriptionService.Instance.GetManualFlag(parameter.Id);
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }
            return result;
        }

        /// <summary>
        /// Strings count as one value whatever their element count. Outside Full, enumerated single
        /// values use DisplayValue instead of the raw value.
        /// </summary>
        private string GetParameterValueText(IParameter parameter)
        {
            string result;
            if (parameter.NumberOfElements == 1 || parameter.DataType == DataType.String)
            {
                if (_type != ParameterInformationType.Full && parameter.EnumValues != null)
                {
                    // Diagnostic or Dictionary output: Use the display value.
                    result = EscapeString(parameter.DisplayValue);
                }
                else
                {
                    result = GetParameterValue(parameter.Value, parameter.DataType);
                }
            }
            else
            {
                result = GetParameterArrayValues(parameter);
            }
            return result;
        }

        /// <summary>
        /// Each element becomes "[index]=value" followed by two spaces, e.g. "[0]=3  [1]=7  ", so
        /// the field ends in a double space.
        /// </summary>
        private string GetParameterArrayValues(IParameter parameter)
        {
            var buffer = new StringBuilder();
            IList<ParameterValue> values = parameter.Value.ToList();
            for (int index = 0; index < values.Count; index++)
            {
                string text = string.Format("[{0}]={1}  ", index, GetParameterValue(values[index], parameter.DataType));
                buffer.Append(text);
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Booleans are converted with ToSInt8 and printed as that number in the invariant culture;
        /// strings are wrapped by EscapeString; other types use ParameterValue.ToString.
        /// </summary>
        private static string GetParameterValue(ParameterValue value, DataType dataType)
        {
            string result;
            switch (dataType)
            {
                case DataType.Bool:
                    result = value.ToSInt8().ToString(CultureInfo.InvariantCulture);
                    break;

                case DataType.String:
                    result = EscapeString(value.ToString());
                    break;

                default:
                    result = value.ToString();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Wraps the text as ="text", e.g. abc becomes ="abc".
        /// </summary>
        private static string EscapeString(string value)
        {
            return $"={DoubleQuote}{value}{DoubleQuote}";
        }
    }
}

/*
 * Builds and decodes the text messages of the parameter protocol. A request is written as the
 * service, parameter Id, index and optional value in fixed-width upper-case hex after a "p:"
 * prefix. Parse checks the reply's result code and keeps the data part in Value. The static
 * parsers then split reply data on semicolons and write type descriptions, limits, current values
 * or array elements into Parameter objects. ParseValue and FormatValue convert between hex text
 * and ParameterValue for each DataType.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Protocol
{
    internal class Message
    {
        #region Fields

        /// <summary>
        /// ASCII record separator; it splits an enum entry's hex value from its name.
        /// </summary>
        private const char CharRs = (char) 0x1E;

        #endregion

        #region Properties

        private string Command { get; set; }
        private string Parameter { get; set; }
        private string Index { get; set; }
        public string Value { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Index is written as two hex digits for 0 to 255, e.g. 10 becomes "0A"; larger values
        /// give more digits. Value starts empty, so Format then produces a plain read request.
        /// </summary>
        public Message(Service service, uint parameter, int index)
        {
            Command = FormatService(service);
            Parameter = FormatParameter(parameter);
            Index = index.ToString("X2");
            Value = string.Empty;
        }

        public Message(Service service, uint parameter, int index, DataType dataType, ParameterValue value)
            : this(service, parameter, index)
        {
            Value = FormatValue(dataType, value);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// E.g. a service numbered 1, parameter 0x1234, index 0 and UInt16 value 5 give
        /// "p:0100001234000005".
        /// </summary>
        public string Format()
        {
            return string.Format("{0}{1}{2}{3}", Command, Parameter, Index, Value);
        }

        public void Parse(string text)
        {
            // Command only ever comes from FormatService and starts with "p:", so the branch below
            // is always taken. The data then starts at 4 + 8 + 2 + 2 = 16 characters, after "p:",
            // the result code, the service, the parameter and the index.
            int stringIndex = Command.Length;
            if (Command.StartsWith("p:")) 
            {
                // Parameter request: p:XXYYYYYYYYZZDDDDDDD..
                // Parameter reply:   p:00XXYYYYYYYYZZDDDDDDD..
                // XX: Service, YYYYYYYY: Parameter, ZZ: Index, DDDD...: Data; the reply puts the
                // result code 00 before the echoed service.
                int result = int.Parse(text.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                // A nonzero result code ends parsing with a CommunicationException and leaves
                // Value unchanged. A reply shorter than its header makes Substring throw.
                if (result != 0)
                {
                    throw new CommunicationException(result);
                }
                stringIndex += Parameter.Length + Index.Length + 2;
            }
            Value = text.Substring(stringIndex);
        }

        #endregion

        #region Internal methods

        internal static string FormatService(Service service)
        {
            int serviceCode = (int) service;
            return string.Format("p:{0}", serviceCode.ToString("X2"));
        }

        internal static string FormatParameter(uint parameter)
        {
            return parameter.ToString("X8");
        }

        /// <summary>
        /// Integers become fixed-width hex matching their type's size, with signed types in two's
        /// complement, so SInt8 -1 gives "FF" and SInt16 -1 gives "FFFF". Bool gives a single
        /// digit, "1" or "0". Floats are sent as their IEEE bytes, most significant first on a
        /// little-endian machine, e.g. 1.0f as "3F800000". Strings pass through unchanged. Any
        /// conversion throws OverflowException when the stored value does not fit the target type.
        /// </summary>
        internal static string FormatValue(DataType dataType, ParameterValue value)
        {
            string result;
            switch (dataType)
            {
                case DataType.Bool:
                    result = value.ToUInt8().ToString("X1");
                    break;
                case DataType.UInt8:
                    result = value.ToUInt8().ToString("X2");
                    break;
                case DataType.SInt8:
                    result = value.ToSInt8().ToString("X2");
                    break;
                case DataType.SInt16:
                    result = value.ToSInt16().ToString("X4");
                    break;
                case DataType.UInt16:
                    result = value.ToUInt16().ToString("X4");
                    break;
                case DataType.UInt32:
                    result = value.ToUInt32().ToString("X8");
                    break;
                case DataType.SInt32:
                    result = value.ToSInt32().ToString("X8");
                    break;
                case DataType.UInt64:
                    result = value.ToUInt64().ToString("X16");
                    break;
                case DataType.SInt64:
                    result = value.ToSInt64().ToString("X16");
                    break;
                case DataType.Float32:
                    result = FormatBytes(BitConverter.GetBytes(value.ToFloat()));
                    break;
                case DataType.Double:
                    result = FormatBytes(BitConverter.GetBytes(value.ToDouble()));
                    break;
                case DataType.String:
                    result = value.ToString();
                    break;
                default:
                    throw new ArgumentException("Unknown DataType");
            }

            return result;
        }

        /// <summary>
        /// Undoes FormatValue. Hex parsing of signed types reads two's complement, so "FF" as SInt8
        /// gives -1, and Bool is true for any nonzero byte. Float texts are first left-padded with
        /// zeros to full width, so "0" reads as 0.0. Malformed hex throws FormatException, which
        /// ParseDynamicValues turns into an ArgumentException.
        /// </summary>
        internal static ParameterValue ParseValue(DataType dataType, string valueText)
        {
            ParameterValue result;
            switch (dataType)
            {
                case DataType.Bool:
                    int value = byte.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier);
                    result = new ParameterValue(value != 0);
                    break;
                case DataType.UInt8:
                    result = new ParameterValue(byte.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.SInt8:
                    result = new ParameterValue(sbyte.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.UInt16:
                    result = new ParameterValue(ushort.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.SInt16:
                    result = new ParameterValue(short.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.UInt32:
                    result = new ParameterValue(uint.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.SInt32:
                    result = new ParameterValue(int.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.UInt64:
                    result = new ParameterValue(ulong.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.SInt64:
                    result = new ParameterValue(long.Parse(valueText, System.Globalization.NumberStyles.AllowHexSpecifier));
                    break;
                case DataType.Float32:
                    valueText = valueText.PadLeft(8, '0');
                    byte[] bytes = ParseBytes(valueText);
                    result = new ParameterValue(BitConverter.ToSingle(bytes, 0));
                    break;
                case DataType.Double:
                    valueText = valueText.PadLeft(16, '0');
                    bytes = ParseBytes(valueText);
                    result = new ParameterValue(BitConverter.ToDouble(bytes, 0));
                    break;
                case DataType.String:
                    result = new ParameterValue(valueText);
                    break;
                default:
                    throw new ArgumentException("Unknown DataType");
            }
            return result;
        }

        /// <summary>
        /// Reverses the bytes from BitConverter before writing them, and ParseBytes reverses again
        /// after reading, so the two stay inverse to each other.
        /// </summary>
        private static string FormatBytes(byte[] bytes)
        {
            Array.Reverse(bytes);
            StringBuilder builder = new StringBuilder(bytes.Length * 2);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("X2"));
            }
            return builder.ToString();
        }

        private static byte[] ParseBytes(string text)
        {
            // Uses two hex characters per byte, and a trailing odd character is ignored.
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                String byteText = text.Substring(i * 2, 2);
                bytes[i] = byte.Parse(byteText, System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            Array.Reverse(bytes);
            return bytes;
        }

        #endregion

        /// <summary>
        /// Assigns the semicolon-separated items of this reply's Value, in order, to the non-null
        /// parameters. Null entries use up no item, unlike in the static parsers. There is no count
        /// check, so too few items throws IndexOutOfRangeException.
        /// </summary>
        public void ParseCompoundValues(IEnumerable<Parameter> parameterGroup)
        {
            string[] items = Value.Split(';');
            int textIdx = 0;
            foreach (Parameter parameter in parameterGroup)
            {
                if (parameter != null)
                {
                    ParameterValue value = ParseValue(parameter.DataType, items[textIdx]);
                    parameter.Value = value;
                    textIdx++;
                }
            }
        }

        /// <summary>
        /// Each parameter owns nine consecutive items whether or not it is parsed, and the reply
        /// ends with a trailing separator, so two parameters need 2 × 9 + 1 = 19 items. Null or
        /// already initialized parameters are skipped but still advance the position.
        /// </summary>
        public static void ParseStaticValues(string text, IEnumerable<Parameter> parameters)
        {
            string[] items = text.Split(';');
            // Reused for every parameter; Array.Copy refills all nine slots each time.
            string[] parameterItems = new string[9];
            int itemIndex = 0;
            foreach (Parameter parameter in parameters)
            {
                if ((parameter != null) && (!parameter.IsInitialized))
                {
                    Array.Copy(items, itemIndex, parameterItems, 0, 9);
                    ParseStaticValues(parameterItems, parameter);
                    parameter.IsInitialized = true;
                }
                itemIndex += 9;
            }

            if (items.Length != (itemIndex + 1))
            {
                throw new ArgumentException("Unexpected number of items in reply");
            }
        }

        private static void ParseStaticValues(string[] items, Parameter parameter)
        {
            // Data Type                            //  0
            // Access rights                        //  1
            // Parameter and mode-dependent options //  2
            // Number of elements in array          //  3
            // Non-volatile                         //  4
            // min                                  //  5
            // max                                  //  6
            // default                              //  7
            // enum list                            //  8

            ParameterValue value = ParseValue(DataType.UInt8, items[0]);
            // DataType is read first because min, max and default are parsed with it. An unknown
            // code throws before the parameter is changed.
            if (!Enum.IsDefined(typeof(DataType), value.ToSInt32()))
                throw new FormatException("Unknown DataType");
            parameter.DataType = (DataType) value.ToSInt32();

            value = ParseValue(DataType.UInt16, items[1]);
            parameter.AccessRights = (AccessRights) value.ToUInt16();

            value = ParseValue(DataType.UInt16, items[2]);
            parameter.Options = (ParameterOptions) value.ToUInt16();

            value = ParseValue(DataType.UInt16, items[3]);
            parameter.NumberOfElements = value.ToUInt16();

            value = ParseValue(DataType.Bool, items[4]);
            parameter.IsNonVolatile = value.ToBool();

            // An empty limit or default leaves the earlier value in place.
            if (items[5].Length > 0)
            {
                parameter.MinValue = ParseValue(parameter.DataType, items[5]);
            }

            if (items[6].Length > 0)
            {
                parameter.MaxValue = ParseValue(parameter.DataType, items[6]);
            }

            if (items[7].Length > 0)
            {
                parameter.DefaultValue = ParseValue(parameter.DataType, items[7]);
            }
            
            // An empty enum field sets EnumValues to null, so the display falls back to the raw
            // value.
            parameter.EnumValues = ParseEnumValues(items[8]);
        }

        /// <summary>
        /// Each parameter owns two items, min then max, and the reply ends with a trailing empty
        /// item. Only initialized parameters are parsed, because their DataType must already be
        /// known; the others still advance the position by two.
        /// </summary>
        public static void ParseMinMaxLimits(string text, IEnumerable<Parameter> parameters)
        {
            string[] items = text.Split(';');
            int itemIndex = 0;
            foreach (Parameter parameter in parameters)
            {
                if ((parameter != null) && (parameter.IsInitialized))
                {
                    // Parameter min
                    string minText = items[itemIndex];
                    if (minText.Length > 0)
                    {
                        parameter.MinValue = ParseValue(parameter.DataType, minText);
                    }

                    // Parameter max
                    string maxText = items[itemIndex + 1];
                    if (maxText.Length > 0)
                    {
                        parameter.MaxValue = ParseValue(parameter.DataType, maxText);
                    }
                }
                itemIndex += 2;
            }

            if (items.Length != (itemIndex + 1))
            {
                throw new ArgumentException("Unexpected number of items in reply");
            }
        }

        /// <summary>
        /// Accepts an optional "Bitmap" prefix, followed by comma-separated entries that each hold
        /// a hex value, the record separator and a name; e.g. 1F, RS, Fault gives value 31 named
        /// Fault. An entry without a separator makes parts[1] throw IndexOutOfRangeException.
        /// </summary>
        private static EnumValues ParseEnumValues(string text)
        {
            bool isBitMap = false;
            EnumValues enumValues = null;
            if (text.Length > 0)
            {
                if (text.StartsWith("Bitmap"))
                {
                    text = text.Substring(6);
                    isBitMap = true;
                }
                enumValues = new EnumValues(isBitMap);

                foreach (string valueText in text.Split(','))
                {
                    // [HEX-Wert]/[RS]/[Alias]
                    string[] parts = valueText.Split(CharRs);
                    int value = int.Parse(parts[0], System.Globalization.NumberStyles.AllowHexSpecifier);
                    enumValues.AddEnumValue(new ParameterEnumValue(value, parts[1]));
                }
            }
            return enumValues;
        }

        /// <summary>
        /// Each parameter owns one item, null or not, and the reply ends with a trailing empty
        /// item, so three parameters need four items. Items for parameters without read access are
        /// skipped without parsing.
        /// </summary>
        public static void ParseDynamicValues(string text, IEnumerable<Parameter> parameters)
        {
            string[] items = text.Split(';');
            int itemIndex = 0;
            foreach (Parameter parameter in parameters)
            {
                string valueText = items[itemIndex];
                if ((parameter != null) && (parameter.AccessRights.CanRead()))
                {
                    try
                    {
                        parameter.Value = ParseValue(parameter.DataType, valueText);
                    }
                    catch (FormatException)
                    {
                        // Rethrown so the message names the text that failed and the parameter Id
                        // in eight hex digits.
                        throw new ArgumentException(String.Format("Cannot parse value '{0}' for Parameter '{1}'", valueText, parameter.Id.ToString("X8")));
                    }
                }
                itemIndex++;
            }

            if (items.Length != (itemIndex + 1))
            {
                throw new ArgumentException("Unexpected number of items in reply");
            }
            
        }

        /// <summary>
        /// Expects exactly NumberOfElements items plus the trailing empty one, e.g. "1;2;3;" for 3
        /// elements. They are stored as one list value, which ToList and the indexer read back.
        /// </summary>
        public static void ParseArrayValues(string text, Parameter parameter)
        {
            string[] items = text.Split(';');
            int count = parameter.NumberOfElements;
            if (items.Length != (count + 1))
            {
                throw new ArgumentException("Unexpected number of items in reply");
            }

            var values = new ParameterValue[count];
            for (int idx = 0; idx < count; idx++)
            {
                values[idx] = ParseValue(parameter.DataType, items[idx]);
            }

            parameter.Value = new ParameterValue(values);
        }
    }
}

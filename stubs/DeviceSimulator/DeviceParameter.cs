// Device stand-in, not part of the product: one entry of the simulated controller's parameter
// table, and the text form of its values on the wire.
using System;
using System.Globalization;

namespace QuavoVik.DeviceSimulator
{
    /// <summary>
    /// Wire codes of the parameter data types (item 0 of a g:1E21 record).
    /// </summary>
    internal enum DataType
    {
        Bool,
        UInt8,
        SInt8,
        UInt16,
        SInt16,
        UInt32,
        SInt32,
        UInt64,
        SInt64,
        Float32,
        Double,
        String
    }

    /// <summary>
    /// A parameter of the stand-in: the attributes a g:1E21 record sends and one value per element.
    /// </summary>
    internal class DeviceParameter
    {
        public const ushort ReadOnly = 2;
        public const ushort ScaleGroupB = 0x20;

        private static readonly Type[] ClrTypes =
        {
            typeof(bool), typeof(byte), typeof(sbyte), typeof(ushort), typeof(short), typeof(uint),
            typeof(int), typeof(ulong), typeof(long), typeof(float), typeof(double), typeof(string)
        };

        private object _min;
        private object _max;

        public uint Id { get; private set; }
        public string Name { get; private set; }
        public DataType Type { get; private set; }
        public object[] Values { get; private set; }
        public object Default { get; private set; }
        public ushort Access { get; set; }
        public ushort Options { get; set; }
        public int State { get; set; }

        public object Min
        {
            get { return _min; }
            set { _min = ToType(value); }
        }

        public object Max
        {
            get { return _max; }
            set { _max = ToType(value); }
        }

        /// <summary>
        /// Enum list as "HEX=Name,HEX=Name", optionally prefixed with "Bitmap"; '=' stands for the
        /// record separator of the wire.
        /// </summary>
        public string Enums { get; set; }

        public DeviceParameter(uint id, string name, DataType type, params object[] values)
        {
            Id = id;
            Name = name;
            Type = type;
            State = 3;
            Values = Array.ConvertAll(values, ToType);
            Default = Values[0];
        }

        /// <summary>
        /// The id without its trailing zero bytes, as the tree and g: requests use it: 0x0F0B0000
        /// gives 0x0F0B. A zero byte right after a group's id stays, as the parameter's place in
        /// that group: 0x06100000 gives 0x061000, beside the counters 0x061001..0x061003.
        /// </summary>
        public uint ShortId
        {
            get
            {
                uint id = Id;
                while ((id & 0xFF) == 0 && !ParameterTable.Groups.ContainsKey(id >> 8))
                {
                    id >>= 8;
                }
                return id;
            }
        }

        public object ToType(object value)
        {
            return value == null ? null : Convert.ChangeType(value, ClrTypes[(int)Type], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Integers as fixed-width hex (two's complement) or decimal, floats as their IEEE bits in
        /// hex or as decimal, as the two string format parameters choose.
        /// </summary>
        public string Format(object value, bool hexIntegers, bool hexFloats)
        {
            switch (Type)
            {
                case DataType.Bool:
                    return (bool)value ? "1" : "0";
                case DataType.String:
                    return (string)value;
                case DataType.Float32:
                    return hexFloats ? BitConverter.SingleToUInt32Bits((float)value).ToString("X8") : ((float)value).ToString(CultureInfo.InvariantCulture);
                case DataType.Double:
                    return hexFloats ? BitConverter.DoubleToUInt64Bits((double)value).ToString("X16") : ((double)value).ToString(CultureInfo.InvariantCulture);
                default:
                    int size = 1 << (((int)Type - 1) / 2);
                    return ((IFormattable)value).ToString(hexIntegers ? "X" + (2 * size) : null, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The reverse of Format; throws FormatException or OverflowException for text that does
        /// not fit the type.
        /// </summary>
        public object Parse(string text, bool hexIntegers, bool hexFloats)
        {
            const NumberStyles hex = NumberStyles.AllowHexSpecifier;
            switch (Type)
            {
                case DataType.Bool:
                    return ulong.Parse(text, hex) != 0;
                case DataType.String:
                    return text;
                case DataType.Float32:
                    return hexFloats ? BitConverter.UInt32BitsToSingle(uint.Parse(text, hex)) : float.Parse(text, CultureInfo.InvariantCulture);
                case DataType.Double:
                    return hexFloats ? BitConverter.UInt64BitsToDouble(ulong.Parse(text, hex)) : double.Parse(text, CultureInfo.InvariantCulture);
            }
            if (!hexIntegers)
            {
                return ToType(decimal.Parse(text, CultureInfo.InvariantCulture));
            }
            ulong bits = ulong.Parse(text, hex);
            switch (Type)
            {
                case DataType.SInt8:
                    return (sbyte)bits;
                case DataType.SInt16:
                    return (short)bits;
                case DataType.SInt32:
                    return (int)bits;
                case DataType.SInt64:
                    return (long)bits;
                default:
                    return ToType(bits);
            }
        }
    }
}

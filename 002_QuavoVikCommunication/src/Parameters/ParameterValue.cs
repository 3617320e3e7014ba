/*
 * Wraps one boxed parameter value, which may be any supported scalar type, a string, or a list of
 * values, and converts it on demand. Each constructor stores its argument unchanged. Each To
 * method converts through System.Convert, so a stored UInt32 300 reads fine as Int32 but throws
 * OverflowException when read as a byte. The default instance holds null, which prints as an empty
 * string and converts to zero or false.
 */
namespace QuavoVik.Communication.Parameters
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    public struct ParameterValue
    {
        private readonly Object _value;
        

        public ParameterValue(Boolean value)
        {
            _value = value;
        }

        public Boolean ToBool()
        {
            // Any nonzero number converts to true; a stored string must read "True" or "False".
            return Convert.ToBoolean(_value);
        }      

        public ParameterValue(Byte value)
        {
            _value = value;
        }

        /// <summary>
        /// Values above 255 throw OverflowException.
        /// </summary>
        public Byte ToUInt8()
        {
            return Convert.ToByte(_value);
        }

        public ParameterValue(SByte value)
        {
            _value = value;
        }

        public SByte ToSInt8()
        {
            return Convert.ToSByte(_value);
        }

        public ParameterValue(UInt16 value)
        {
            _value = value;
        }

        public UInt16 ToUInt16()
        {
            return Convert.ToUInt16(_value);
        }

        public ParameterValue(Int16 value)
        {
            _value = value;
        }

        public Int16 ToSInt16()
        {
            return Convert.ToInt16(_value);
        }

        public ParameterValue(UInt32 value)
        {
            _value = value;
        }

        public UInt32 ToUInt32()
        {
            return Convert.ToUInt32(_value);
        }

        public ParameterValue(Int32 value)
        {
            _value = value;
        }

        public Int32 ToSInt32()
        {
            return Convert.ToInt32(_value);
        }

        public ParameterValue(UInt64 value)
        {
            _value = value;
        }

        public UInt64 ToUInt64()
        {
            return Convert.ToUInt64(_value);
        }

        public ParameterValue(Int64 value)
        {
            _value = value;
        }

        public Int64 ToSInt64()
        {
            return Convert.ToInt64(_value);
        }

        public ParameterValue(Single value)
        {
            _value = value;
        }

        public Single ToFloat()
        {
            return Convert.ToSingle(_value);
        }

        public ParameterValue(Double value)
        {
            _value = value;
        }

        public Double ToDouble()
        {
            return Convert.ToDouble(_value);
        }

        public ParameterValue(Decimal value)
        {
            _value = value;
        }

        public Decimal ToDecimal()
        {
            return Convert.ToDecimal(_value);
        }

        public ParameterValue(String value)
        {
            _value = value;
        }

        public override string ToString()
        {
            string result;

            if (_value != null)
            {
                Type type = _value.GetType();

                // Floating values print with at most seven significant digits, so a double 1/3
                // shows as 0.3333333. Every other type uses its own ToString.
                if (type == typeof(Double))
                {
                    result = ToDouble().ToString("G7");
                }
                else if (type == typeof(Single))
                {
                    result = ToFloat().ToString("G7");
                }
                else
                {
                    result = _value.ToString();
                }
            }
            else
            {
                result = String.Empty;
            }

            return result;
        }

        public ParameterValue(IList<ParameterValue> value)
        {
            _value = value;
        }

        public IList<ParameterValue> ToList()
        {
            return _value as IList<ParameterValue>;
        }

        public ParameterValue this[Int32 index]
        {
            get { return ToList()[index]; }
        }

        public bool Equals(ParameterValue other)
        {
            // Two values are equal only when their boxed contents have the same type and value, so
            // Int32 5 and Byte 5 differ. Lists and arrays compare by reference.
            return Object.Equals(_value, other._value);
        }

        public Double[] ToDoubleArray()
        {
            return ToList().Select(value => value.ToDouble()).ToArray();
        }
    }
}

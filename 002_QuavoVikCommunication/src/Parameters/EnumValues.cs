/*
 * Holds the named values a parameter can take and turns a raw parameter value into display text.
 * Entries keep their insertion order and are searched linearly. A set built as a bitmap shows the
 * raw number; otherwise it shows the name of the matching entry. Message.ParseEnumValues builds
 * these sets, and Parameter uses them for display and for naming bits.
 */
namespace QuavoVik.Communication.Parameters
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Diagnostics.CodeAnalysis;

    public class EnumValues : IEnumerable<ParameterEnumValue>
    {
        private readonly List<ParameterEnumValue> _enumValues;

        /// <summary>
        /// Fixed at construction; it decides whether GetDisplayValue shows a number or a name.
        /// </summary>
        public bool IsBitmap { get; private set; }

        public EnumValues(bool isBitmap)
        {
            _enumValues = new List<ParameterEnumValue>();
            IsBitmap = isBitmap;
        }

        public void AddEnumValue(ParameterEnumValue enumValue)
        {
            _enumValues.Add(enumValue);
        }

        /// <summary>
        /// For a bitmap this returns the value as an unsigned decimal, so 5 gives "5". Otherwise it
        /// returns the name of the first entry whose Value equals the signed value, or null when
        /// nothing matches. With duplicate values, the earlier entry wins.
        /// </summary>
        public String GetDisplayValue(ParameterValue value)
        {
            String displayValue;

            if (IsBitmap)
            {
                displayValue = value.ToUInt32().ToString();
            }
            else
            {
                displayValue = _enumValues.Where(item => item.Value == value.ToSInt32()).Select(item => item.Name).FirstOrDefault();
            }

            return displayValue;
        }

        public IEnumerator<ParameterEnumValue> GetEnumerator()
        {
            return _enumValues.GetEnumerator(); 
        }

        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Produces e.g. "0:Off,1:On", or "Bitmap,0:Ready" for a bitmap set, with the values
        /// written in decimal.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            if (IsBitmap)
            {
                builder.Append("Bitmap");
            }

            foreach(var item in _enumValues)
            {
                if (builder.Length > 0)
                {
                    builder.Append(",");
                }
                var value = item.Value.ToString();
                builder.Append($"{value}:{item.Name}");
            }

            return builder.ToString();
        }
    }

    public class ParameterEnumValue
    {
        public int Value { get; set; }
        public String Name { get; set; }

        public ParameterEnumValue(int value, String name)
        {
            Value = value;
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

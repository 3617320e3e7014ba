using System;
using System.Globalization;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Edits an unsigned value as hex digits, padded to the size of the data type: a UInt16 of
    /// 4660 shows as "1234". Text that is no hex number does not count as a change.
    /// </summary>
    internal class HexEditorViewModel : EditorViewModel
    {
        private string _value;

        public HexEditorViewModel(IParameter parameter, EditorSettings settings, int index)
            : base(parameter, settings, index)
        {
            _value = Format(GetValue());
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ulong number;
                HasChanged = ulong.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number)
                    && number != OriginalValue.ToUInt64();
            }
        }

        /// <summary>
        /// Clamps the entry into the range, like the integer editor: with Max 0xFF, "1FF" is saved as
        /// 0xFF.
        /// </summary>
        public override ParameterValue ParameterValue
        {
            get
            {
                ulong number = ulong.Parse(_value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                number = Math.Max(number, Parameter.MinValue.ToUInt64());
                number = Math.Min(number, Parameter.MaxValue.ToUInt64());
                return new ParameterValue(number);
            }
        }

        public override void RefreshValue()
        {
            if (!HasChanged)
            {
                _value = Format(GetValue());
                OnPropertyChanged(() => Value);
            }
        }

        private string Format(ParameterValue value)
        {
            int digits;
            switch (Parameter.DataType)
            {
                case DataType.UInt8:
                    digits = 2;
                    break;
                case DataType.UInt16:
                    digits = 4;
                    break;
                case DataType.UInt64:
                    digits = 16;
                    break;
                default:
                    digits = 8;
                    break;
            }
            return value.ToUInt64().ToString("X" + digits);
        }
    }
}

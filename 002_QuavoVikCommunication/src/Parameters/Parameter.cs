/*
 * Holds one device parameter's description and current value, and fetches or sends that value
 * through an ICommunication. Read and Write first ask the communication to initialize the
 * parameter once, then transfer the value. Value raises ValueChanged only when the stored content
 * really changes. DisplayValue and GetBitmapStrings turn the raw value into text through
 * EnumValues. The helper classes answer simple questions about data types and visibility states.
 */
namespace QuavoVik.Communication.Parameters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QuavoVik.Communication.Interface;

    public static class DataTypeHelper
    {
        /// <summary>
        /// Treats every type except String as numeric, and that includes Bool.
        /// </summary>
        public static bool IsNumeric(this DataType dataType)
        {
            return dataType != DataType.String;
        }

        public static bool IsFloat(this DataType dataType)
        {
            return (dataType == DataType.Float32) || (dataType == DataType.Double);
        }
    }

    /// <summary>
    /// The tree shows VisibleInactive and VisibleAll, and show-all adds VisibleMainWindowOnly to
    /// those two. Only VisibleInactive counts as inactive.
    /// </summary>
    public static class ParameterStateHelper
    {
        public static bool IsVisibleInTree(this ParameterState state)
        {
            return (state == ParameterState.VisibleInactive) || (state == ParameterState.VisibleAll);
        }

        public static bool IsVisibleInShowAll(this ParameterState state)
        {
            return (state == ParameterState.VisibleInactive)
                   || (state == ParameterState.VisibleMainWindowOnly)
                   || (state == ParameterState.VisibleAll);
        }

        public static bool IsActive(this ParameterState state)
        {
            return state != ParameterState.VisibleInactive;
        }
    }

    internal class Parameter : IParameter
    {
        private ParameterValue _value;

        public UInt32 Id { get; private set; }
        public UInt32 ShortId { get; set; }

        public String Name { get; set; }
        public DataType DataType { get; set; }
        public Int32 NumberOfElements { get; set; }
        public EnumValues EnumValues { get; set; }
        public ParameterValue MinValue { get; set; }
        public ParameterValue MaxValue { get; set; }
        public ParameterValue DefaultValue { get; set; }
        public AccessRights AccessRights { get; set; }

        public ParameterState State { get; set; }
        
        /// <summary>
        /// Parameter options are used as a special flags for a specific parameter.
        /// </summary>
        public ParameterOptions Options { get; set; }
        public bool IsNonVolatile { get; set; }
        public Boolean IsInitialized { get; set; }

        public Parameter(UInt32 id)
        {
            Id = id;
        }
        
        /// <summary>
        /// IsInitialized is set only after InitializeParameter returns, so a call that throws
        /// leaves it false and the next Read tries again. A parameter without read access gets an
        /// Int32 zero instead of a device value.
        /// </summary>
        public void Read(ICommunication communication)
        {
            if (!IsInitialized)
            {
                communication.InitializeParameter(this);
                IsInitialized = true;
            }
            
            if (AccessRights.CanRead())
                communication.GetValue(this);
             else
                Value = new ParameterValue(0);
        }

        public void Write(ICommunication communication, ParameterValue newValue)
        {
            // Type and number of elements must be known before the value is sent.
            if (!IsInitialized)
            {
                communication.InitializeParameter(this);
                IsInitialized = true;
            }
            // Write itself never assigns Value.
            communication.SetValue(this, newValue);
        }

        public ParameterValue Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Compares the boxed contents with Object.Equals, so a Byte 0 replacing an Int32 0
                // counts as a change and raises the event. The first non-empty assignment after
                // the default, which holds null, also raises it.
                if (!_value.Equals(value))
                {
                    _value = value;
                    OnValueChanged(EventArgs.Empty);
                }
            }
        }


        public String DisplayValue
        {
            get
            {
                // Without enum values the raw value's text is shown. With them the result can be
                // null when no entry matches.
                if (EnumValues == null)
                {
                    return Value.ToString();
                }

                return EnumValues.GetDisplayValue(Value);
            }
        }

        public Boolean IsBitmap
        {
            get { return (EnumValues != null) && EnumValues.IsBitmap; }
        }

        public IEnumerable<String> GetBitmapStrings()
        {
            var result = new List<String>();

            if (EnumValues != null)
            {
                // Each set bit is named by the enum entry whose Value equals the bit index; e.g. 5
                // sets bits 0 and 2 and yields two lines, "Bit 0: …" and "Bit 2: …". Without
                // EnumValues the list is empty.
                UInt32 binaryValue = Value.ToUInt32();

                for (int bit = 0; bit < 32; bit ++)
                {
                    if (((binaryValue >> bit) & 1) == 1)
                    {
                        var item = EnumValues.FirstOrDefault(x => x.Value == bit);
                        var name = item != null ? item.Name : "<Unknown";
                        var text = $"Bit {bit}: {name}";
                        result.Add(text);
                    }
                }
            }

            return result;
        }

        public Boolean IsPassword
        {
            // True only for one fixed Id.
            get { return Id == 0x0F4BB800; }
        }

        public event EventHandler ValueChanged;

        protected void OnValueChanged(EventArgs args)
        {
            if (ValueChanged != null)
                ValueChanged(this, args);
        }

    }
}

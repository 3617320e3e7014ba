/*
 * Implements IParameter with plain settable properties and no device access. Nothing here ties
 * IsBitmap to EnumValues or DisplayValue to Value, so each must be set on its own.
 */
namespace QuavoVik.Communication.Parameters
{
    using System;
    using System.Collections.Generic;

    public class ParameterTest : IParameter
    {
        private String _displayValue;

        public UInt32 Id { get; set; }
        public String Name { get; set; }
        public ParameterValue Value { get; set; }
        public DataType DataType { get; set; }
        public Int32 NumberOfElements { get; set; }
        public EnumValues EnumValues { get; set; }
        public ParameterValue MinValue { get; set; }
        public ParameterValue MaxValue { get; set; }
        public ParameterValue DefaultValue { get; set; }
        public AccessRights AccessRights { get; set; }
        public ParameterState State { get; set; }

        public Boolean IsBitmap { get; set; }
        public bool IsNonVolatile { get; set; }

        
        /// <summary>
        /// Parameter options are used as a special flags for a specific parameter.
        /// </summary>
        public ParameterOptions Options { get; set; }

        public Boolean IsPassword { get; set; }

        public IEnumerable<String> GetBitmapStrings()
        {
            // Returns null rather than an empty list, so callers must handle null for this type.
            return null;
        }

        public String DisplayValue
        {
            get
            {
                return _displayValue;
            }
            // Raises ValueChanged on every assignment, even when the text is the same. Setting
            // Value raises nothing.
            set
            {
                _displayValue = value;
                OnValueChanged(EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;

        private void OnValueChanged(EventArgs args)
        {
            if (ValueChanged != null)
                ValueChanged(this, args);
        }
            
    }
}

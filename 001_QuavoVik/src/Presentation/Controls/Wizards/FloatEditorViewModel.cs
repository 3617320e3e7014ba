using System.Globalization;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.Wizards
{
    /// <summary>
    /// Edits a number shown as the device value times UnitConversionFactor, in FormatString.
    /// Example: 10.25 mbar l/s with factor 59.2 shows as 606.8 sccm; entering 592 writes 10.
    /// </summary>
    internal class FloatEditorViewModel : WizardEditorViewModel
    {
        private double _value;
        private double _unitConversionFactor = 1.0;
        private string _unit;
        private IParameter _unitParameter;
        private string _defaultUnit;

        public FloatEditorViewModel(IParameter parameter, int textWidth, int editorWidth)
            : base(parameter, textWidth, editorWidth)
        {
            _value = parameter.Value.ToDouble();
        }

        public string FormatString { get; set; }

        public double UnitConversionFactor
        {
            get { return _unitConversionFactor; }
            set
            {
                _unitConversionFactor = value;
                OnPropertyChanged(() => Text);
            }
        }

        /// <summary>
        /// The unit parameter's display value when one is set, else the text given here.
        /// </summary>
        public string Unit
        {
            get { return _unitParameter != null ? _unitParameter.DisplayValue ?? _defaultUnit : _unit; }
            set
            {
                _unit = value;
                OnPropertyChanged(() => Unit);
            }
        }

        /// <summary>
        /// The unit follows the parameter, such as the device's pressure unit; defaultUnit is shown
        /// while the parameter has no display value.
        /// </summary>
        public void SetUnitParameter(IParameter unitParameter, string defaultUnit = null)
        {
            _unitParameter = unitParameter;
            _defaultUnit = defaultUnit;
            OnPropertyChanged(() => Unit);
        }

        /// <summary>
        /// The value in display units.
        /// </summary>
        public double Value
        {
            get { return _value * _unitConversionFactor; }
            set
            {
                _value = value / _unitConversionFactor;
                OnPropertyChanged(() => Text);
                OnValueChanged();
            }
        }

        /// <summary>
        /// Text that is no number leaves the value as it was.
        /// </summary>
        public string Text
        {
            get { return Value.ToString(FormatString); }
            set
            {
                double number;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                {
                    Value = number;
                }
                else
                {
                    OnPropertyChanged(() => Text);
                }
            }
        }

        public override void UpdateValue()
        {
            if (!HasChanged)
            {
                _value = Parameter.Value.ToDouble();
                OnPropertyChanged(() => Text);
            }
            OnPropertyChanged(() => Unit);
        }

        protected override ParameterValue GetParameterValue()
        {
            return new ParameterValue(_value);
        }
    }
}

/*
 * Integer version of the float editor model, using decimal so the comparison with the original
 * value is exact and needs no tolerance. Value raises its own change notification, and
 * ParameterValue clamps to the parameter's range. RefreshValue reloads only unchanged values, then
 * calls the base refresh.
 */
using System.Windows.Input;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
	internal class IntegerEditorViewModel : EditorViewModel
	{
		private decimal _value;
		private readonly bool _autosave;

		public decimal MinValue { get; private set; }       
		public decimal MaxValue { get; private set; }
		public ICommand SaveCommand { get; private set; }

		public IntegerEditorViewModel(IParameter parameter, EditorSettings settings, int index = -1, ICommand saveCommand = null)
			: base(parameter, settings, index)
		{
			_value = GetValue().ToDecimal();

			MinValue = parameter.MinValue.ToDecimal();
			MaxValue = parameter.MaxValue.ToDecimal();
			SaveCommand = saveCommand;

			_autosave = settings.Autosave;
		}

		public decimal Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				HasChanged = _value != OriginalValue.ToDecimal();
				OnPropertyChanged(() => Value);
			}
		}

		public override ParameterValue ParameterValue
		{
			get
			{
				// The clamp is stored: with a range of 1..5, a value of 0 leaves _value at 1.
				if (_value < MinValue)
				{
					_value = MinValue;
				}
				if (_value > MaxValue)
				{
					_value = MaxValue;
				}
				return new ParameterValue(_value);
			}
		}

		public override void RefreshValue()
		{
			if (!HasChanged)
			{
				_value = GetValue().ToDecimal();
				OnPropertyChanged(() => Value);
			}
			// The base refresh runs whether or not the value was reloaded.
			base.RefreshValue();
		}

		public void Autosave()
		{
			if (_autosave && SaveCommand != null)
			{
				SaveCommand.Execute(null);
			}
		}
	}
}

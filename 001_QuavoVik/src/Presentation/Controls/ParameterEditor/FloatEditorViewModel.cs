/*
 * Holds a float parameter's edited value as a double and tracks whether it differs from the
 * original. When read back as a ParameterValue, the value is clamped to the parameter's range.
 * Autosave runs the save command only when the settings allow it.
 */
using System;
using System.Windows.Input;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
	internal class FloatEditorViewModel : EditorViewModel
	{
		private double _value;
		private readonly bool _autosave;

		/// <summary>
		/// Tolerance for HasChanged: an original of 0.1 and a new value of 0.1 + 1e-12 count as
		/// unchanged.
		/// </summary>
		private const double Epsilon = 1e-10;

		public double MinValue { get; private set; }	
		public double MaxValue { get; private set; }
		public ICommand SaveCommand { get; private set; }

		public FloatEditorViewModel(IParameter parameter, EditorSettings settings, int index = -1, ICommand saveCommand = null)
			: base(parameter, settings, index)
		{
			_value = GetValue().ToDouble();

			MinValue = parameter.MinValue.ToDouble();
			MaxValue = parameter.MaxValue.ToDouble();
			SaveCommand = saveCommand;

			_autosave = settings.Autosave;
		}

		#region Properties

		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				HasChanged = Math.Abs(_value - OriginalValue.ToDouble()) > Epsilon;
			}
		}

		public override ParameterValue ParameterValue
		{
			get
			{
				// Clamping writes back into _value: with a range of 0..10, a value of 12 becomes
				// 10 and stays 10.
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

		#endregion

		public override void RefreshValue()
		{
			// Pending edits are kept, and only an unchanged editor reloads its value from the
			// parameter.
			if (!HasChanged)
			{
				_value = GetValue().ToDouble();
				OnPropertyChanged(() => Value);
			}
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

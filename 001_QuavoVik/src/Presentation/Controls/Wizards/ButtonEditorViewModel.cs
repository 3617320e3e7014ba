using System.Windows.Input;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Controls.Wizards
{
    /// <summary>
    /// A button that writes a fixed value, such as 1 to start a zero adjustment.
    /// </summary>
    internal class ButtonEditorViewModel : WizardEditorViewModel
    {
        private readonly int _value;
        private ICommand _executeCommand;

        public ButtonEditorViewModel(IParameter parameter, int value)
            : base(parameter, 0, 0)
        {
            _value = value;
        }

        public ICommand ExecuteCommand
        {
            get { return _executeCommand ?? (_executeCommand = new BaseCommand(obj => OnValueChanged())); }
        }

        protected override ParameterValue GetParameterValue()
        {
            return new ParameterValue(_value);
        }
    }
}

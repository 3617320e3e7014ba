using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Takes a password entry; the device value is never shown, and any entry counts as a change.
    /// </summary>
    internal class PasswordEditorViewModel : EditorViewModel
    {
        private string _value;

        public PasswordEditorViewModel(IParameter parameter, EditorSettings settings)
            : base(parameter, settings, -1)
        {
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                HasChanged = !string.IsNullOrEmpty(value);
            }
        }

        public override ParameterValue ParameterValue
        {
            get { return new ParameterValue(_value); }
        }
    }
}

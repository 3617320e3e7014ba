/*
 * Edits a string parameter as one text value. MaxLength comes from the parameter's element count,
 * and the change flag is set by comparing against the original value's text.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    internal class StringEditorViewModel: EditorViewModel
    {
        public int MaxLength { get; private set; }
        private string _value;

        public StringEditorViewModel(IParameter parameter, EditorSettings settings)
            : base(parameter, settings, -1)
        {
            _value = parameter.Value.ToString();
            MaxLength = parameter.NumberOfElements;
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // Typing the original text back clears HasChanged again.
                HasChanged = _value != OriginalValue.ToString();
            }
        }

        public override ParameterValue ParameterValue
        {
            get { return new ParameterValue(_value); }
        }

        public override void RefreshValue()
        {
            // A refresh leaves pending edits in place; only an unchanged editor reloads from the
            // parameter and notifies Value.
            if (!HasChanged)
            {
                _value = Parameter.Value.ToString();
                OnPropertyChanged(() => Value);
            }
        }
    }
}

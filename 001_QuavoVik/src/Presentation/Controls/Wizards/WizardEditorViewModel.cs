using System;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.Wizards
{
    /// <summary>
    /// Base of the one-parameter editors of the pressure and learn dialogs. An edit marks the
    /// editor changed and raises ValueChanged; the dialog then writes it. UpdateValue shows the
    /// device value again unless an edit is pending.
    /// </summary>
    internal abstract class WizardEditorViewModel : BaseViewModel
    {
        private bool _isEditEnabled;

        protected WizardEditorViewModel(IParameter parameter, int textWidth, int editorWidth)
        {
            Parameter = parameter;
            TextWidth = textWidth;
            EditorWidth = editorWidth;
        }

        /// <summary>
        /// Enumerations and booleans get a selection, any other value a text field; a pressure
        /// value shows the unit of the given unit parameter.
        /// </summary>
        public static WizardEditorViewModel Create(IParameter parameter, IParameter unitParameter, int textWidth, int editorWidth)
        {
            if (parameter.EnumValues != null || parameter.DataType == DataType.Bool)
            {
                return new EnumEditorViewModel(parameter, textWidth, editorWidth);
            }
            var editor = new FloatEditorViewModel(parameter, textWidth, editorWidth);
            if (parameter.Options.IsPressureParameter())
            {
                editor.SetUnitParameter(unitParameter);
            }
            return editor;
        }

        public IParameter Parameter { get; private set; }

        public string Name
        {
            get { return Parameter.Name; }
        }

        public int TextWidth { get; private set; }

        public int EditorWidth { get; private set; }

        /// <summary>
        /// Shows the editor even while the parameter is not visible.
        /// </summary>
        public bool AlwaysShow { get; set; }

        public bool HideName { get; set; }

        /// <summary>
        /// The editor is locked until its check box is ticked.
        /// </summary>
        public bool ShowEditCheckBox { get; set; }

        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            set
            {
                _isEditEnabled = value;
                OnPropertyChanged(() => IsEditEnabled);
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public bool IsVisible
        {
            get { return AlwaysShow || Parameter.State != ParameterState.NotVisible; }
        }

        /// <summary>
        /// A parameter that is inactive or may not be set is shown read-only.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return Parameter.State.IsActive() && (Parameter.AccessRights & AccessRights.NoSet) == 0
                    && (!ShowEditCheckBox || _isEditEnabled);
            }
        }

        public bool HasChanged { get; private set; }

        public event EventHandler ValueChanged;

        /// <summary>
        /// A refused write leaves the editor changed, so Save and the closing prompt offer it again.
        /// </summary>
        public void Write(IDevice device)
        {
            HasChanged = !device.Write(Parameter, GetParameterValue());
        }

        /// <summary>
        /// Called after any device parameter change, since that may change the parameter's state.
        /// </summary>
        public void UpdateState()
        {
            OnPropertyChanged(() => IsVisible);
            OnPropertyChanged(() => IsEnabled);
        }

        public virtual void UpdateValue()
        {
        }

        protected void OnValueChanged()
        {
            HasChanged = true;
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        protected abstract ParameterValue GetParameterValue();
    }
}

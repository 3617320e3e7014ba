using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ValveStatus
{
    /// <summary>
    /// The members of the valve status display element, each as "name: value", refreshed when the
    /// update thread reads a new value.
    /// </summary>
    internal class ValveStatusViewModel : BaseViewModel
    {
        private readonly IDevice _device;
        private IList<IParameter> _parameters;
        private Brush _background;
        private ICommand _contentCommand;

        public ValveStatusViewModel(IDevice device)
        {
            _device = device;
            SetParameters();
        }

        private void SetParameters()
        {
            _parameters = _device.GetDisplayElement(DisplayElementType.ValveStatus).Parameters.Where(item => item != null).ToList();
            foreach (IParameter parameter in _parameters)
            {
                parameter.ValueChanged += Parameter_OnValueChanged;
            }
        }

        /// <summary>
        /// Opens the Status Content dialog; the lines then show the members chosen there.
        /// </summary>
        public ICommand ContentCommand
        {
            get { return _contentCommand ?? (_contentCommand = new BaseCommand(obj => EditContent())); }
        }

        private void EditContent()
        {
            DialogFactory.Instance.Show(DialogType.ValveStatusContent, _device, null);
            foreach (IParameter parameter in _parameters)
            {
                parameter.ValueChanged -= Parameter_OnValueChanged;
            }
            SetParameters();
            OnPropertyChanged(() => StatusLines);
        }

        public IEnumerable<string> StatusLines
        {
            get { return _parameters.Select(item => item.Name + ": " + item.DisplayValue).ToArray(); }
        }

        /// <summary>
        /// The error control mode brush, or null for the default background.
        /// </summary>
        public Brush Background
        {
            get { return _background; }
            private set
            {
                _background = value;
                OnPropertyChanged(() => Background);
            }
        }

        public void SetErrorBackground(Brush brush)
        {
            Background = brush;
        }

        private void Parameter_OnValueChanged(object sender, EventArgs args)
        {
            OnPropertyChanged(() => StatusLines);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ValveStatus
{
    /// <summary>
    /// The members of the valve status display element, each as "name: value", refreshed when the
    /// update thread reads a new value.
    /// </summary>
    internal class ValveStatusViewModel : BaseViewModel
    {
        private readonly IList<IParameter> _parameters;
        private Brush _background;

        public ValveStatusViewModel(IDevice device)
        {
            _parameters = device.GetDisplayElement(DisplayElementType.ValveStatus).Parameters.Where(item => item != null).ToList();
            foreach (IParameter parameter in _parameters)
            {
                parameter.ValueChanged += Parameter_OnValueChanged;
            }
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

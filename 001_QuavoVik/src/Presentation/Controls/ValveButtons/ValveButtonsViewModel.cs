using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ValveButtons
{
    /// <summary>
    /// One button per member of the buttons display element, such as open, close and hold; a
    /// press writes 1 to the member.
    /// </summary>
    internal class ValveButtonsViewModel : BaseViewModel
    {
        private readonly IDevice _device;
        private ICommand _buttonCommand;
        private bool _isEnabled;

        public ValveButtonsViewModel(IDevice device)
        {
            _device = device;
            Buttons = device.GetDisplayElement(DisplayElementType.Buttons).Parameters.Where(item => item != null).ToList();
        }

        public IEnumerable<IParameter> Buttons { get; private set; }

        /// <summary>
        /// The command parameter is the member to write.
        /// </summary>
        public ICommand ButtonCommand
        {
            get { return _buttonCommand = _buttonCommand ?? new BaseCommand(obj => _device.Write((IParameter)obj, new ParameterValue(1))); }
        }

        /// <summary>
        /// The buttons work only in Local mode.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }
    }
}

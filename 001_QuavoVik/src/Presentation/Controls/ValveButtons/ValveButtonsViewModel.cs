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
    /// One button per enum value of each member of the buttons display element, such as Homing,
    /// Position and Close, writing that value; a member without enum values has one button that
    /// writes 1.
    /// </summary>
    internal class ValveButtonsViewModel : BaseViewModel
    {
        private readonly IDevice _device;
        private ICommand _buttonCommand;
        private bool _isEnabled;

        public ValveButtonsViewModel(IDevice device)
        {
            _device = device;
            Buttons = device.GetDisplayElement(DisplayElementType.Buttons).Parameters.Where(item => item != null)
                .SelectMany(item => item.EnumValues != null
                    ? item.EnumValues.Select(value => new ValveButtonViewModel(item, value.Name, value.Value))
                    : new[] { new ValveButtonViewModel(item, item.Name, 1) })
                .ToList();
        }

        public IEnumerable<ValveButtonViewModel> Buttons { get; private set; }

        /// <summary>
        /// The command parameter is the button pressed.
        /// </summary>
        public ICommand ButtonCommand
        {
            get { return _buttonCommand = _buttonCommand ?? new BaseCommand(button => _device.Write(((ValveButtonViewModel)button).Parameter, new ParameterValue(((ValveButtonViewModel)button).Value))); }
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

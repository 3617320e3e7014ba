using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.CommunicationError
{
    /// <summary>
    /// Tells that the valve stopped answering and lets the user connect again, to the same or
    /// another attached valve, or close the program.
    /// </summary>
    internal class CommunicationErrorViewModel : DialogViewModel
    {
        private ICommand _connectCommand;
        private ICommand _closeCommand;

        public CommunicationErrorViewModel(DeviceInfo deviceInfo)
            : base("Communication Error")
        {
            Message = string.Format("The communication with the valve {0} failed.", deviceInfo);
            Devices = UsbDeviceService.Instance.GetDevices();
            // The list holds new objects, so the valve is found again by its serial number.
            DeviceInfo = Devices.FirstOrDefault(item => item.SerialNumber == deviceInfo.SerialNumber) ?? deviceInfo;
        }

        public string Message { get; private set; }

        public IEnumerable<DeviceInfo> Devices { get; private set; }

        /// <summary>
        /// The valve to connect to.
        /// </summary>
        public DeviceInfo DeviceInfo { get; set; }

        public ICommand ConnectCommand
        {
            get { return _connectCommand = _connectCommand ?? new BaseCommand(obj => Close(true), obj => DeviceInfo != null); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand = _closeCommand ?? new BaseCommand(obj => Close(false)); }
        }
    }
}

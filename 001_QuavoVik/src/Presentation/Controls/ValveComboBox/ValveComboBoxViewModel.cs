using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ValveComboBox
{
    /// <summary>
    /// Lists the attached valves; choosing another one restarts the program with it. The list
    /// follows USB plug events.
    /// </summary>
    internal class ValveComboBoxViewModel : BaseViewModel
    {
        private readonly IDevice _device;
        private IList<DeviceInfo> _devices;

        public ValveComboBoxViewModel(IDevice device)
        {
            _device = device;
            UsbDeviceService.Instance.DeviceListChanged += UsbDeviceService_OnDeviceListChanged;
            UpdateDevices();
        }

        public IEnumerable<DeviceInfo> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// The valve this program is connected to, found by its serial number.
        /// </summary>
        public DeviceInfo SelectedDevice
        {
            get { return _devices.FirstOrDefault(item => item.SerialNumber == _device.GetDeviceInfo().SerialNumber); }
            set
            {
                if (value != null && value.SerialNumber != _device.GetDeviceInfo().SerialNumber)
                {
                    ((App)Application.Current).Restart(value);
                }
            }
        }

        public void Dispose()
        {
            UsbDeviceService.Instance.DeviceListChanged -= UsbDeviceService_OnDeviceListChanged;
        }

        private void UpdateDevices()
        {
            _devices = UsbDeviceService.Instance.GetDevices();
            OnPropertyChanged(() => Devices);
            OnPropertyChanged(() => SelectedDevice);
        }

        /// <summary>
        /// Raised on a WMI thread, so the list is read again on the UI thread.
        /// </summary>
        private void UsbDeviceService_OnDeviceListChanged(object sender, EventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(UpdateDevices));
        }
    }
}

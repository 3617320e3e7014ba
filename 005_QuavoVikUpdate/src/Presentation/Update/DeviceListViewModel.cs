/*
 * Holds the state of the device picker. UpdateDeviceList rebuilds the list from the attached
 * device plus the given devices, then derives the serial number, the selection and the visibility
 * of the picker and status bar from it. Devices exposes only entries with new firmware.
 * UpdateDeviceList must run before Devices is read, because the list is created there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;

namespace QuavoVik.Update.Presentation.Update
{
    /// <summary>
    /// ViewModel of device list which is shown when more then one device is connected.
    /// </summary>
    public class DeviceListViewModel : BaseViewModel
    {
        private List<DeviceInfo> _devices;

        private DeviceInfo _selectedDevice;
        private string _serialNumber;
        private Visibility _valveSelectionVisibility;
        private Visibility _statusBarVisibility;

        /// <summary>
        /// The filter runs on each read. Entries without new firmware stay in the list and count
        /// toward the visibility checks, but they are never offered for selection.
        /// </summary>
        public IEnumerable<DeviceInfo> Devices { get { return _devices.Where(item => item.HasNewFirmware); } }

        public DeviceInfo SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                OnPropertyChanged(() => SelectedDevice);
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                OnPropertyChanged(() => SerialNumber);
            }
        }

        public Visibility ValveSelectionVisibility
        {
            get { return _valveSelectionVisibility; }
            set
            {
                _valveSelectionVisibility = value;
                OnPropertyChanged(() => ValveSelectionVisibility);
            }
        }

        public Visibility StatusBarVisibility
        {
            get { return _statusBarVisibility; }
            set
            {
                _statusBarVisibility = value;
                OnPropertyChanged(() => StatusBarVisibility);
            }
        }

        public void UpdateDeviceList(IDevice attachedDevice, IList<DeviceInfo> devices)
        {
            // A new list replaces the old one, so each call starts from scratch rather than
            // appending.
            _devices = new List<DeviceInfo>();
            SerialNumber = null;
            // The attached device is included only when it reports a connection. It goes first,
            // ahead of the listed devices.
            if (attachedDevice != null && attachedDevice.IsConnected())
            {
                SerialNumber = attachedDevice.GetSerialNumber();
                _devices.Add(attachedDevice.GetDeviceInfo());
            }
            // devices must not be null, because AddRange throws ArgumentNullException on a null
            // collection.
            _devices.AddRange(devices);

            // The first listed device supplies SerialNumber when the attached device did not.
            if ((string.IsNullOrEmpty(SerialNumber)) && devices.Count > 0)
                SerialNumber = devices[0].SerialNumber;

            // Selects the first device with new firmware, or null when none has any. A connected
            // attached device that qualifies wins because it was added first.
            SelectedDevice = _devices.Where(item => item.HasNewFirmware).FirstOrDefault();

            // device list shown only if more than one valve is connected
            ValveSelectionVisibility = _devices.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

            // label with serial number shown only if exactly one valve is connected
            StatusBarVisibility = (_devices.Count == 1) && (!string.IsNullOrEmpty(SerialNumber)) ? Visibility.Visible : Visibility.Collapsed;

            // The visibility counts above use the unfiltered list. For example, with two devices
            // where only one has new firmware, Count is 2, so the picker is shown with a single
            // entry and the status bar stays collapsed.
            OnPropertyChanged(() => Devices);
        }
    }
}

/*
 * Provides the device list to the application as a singleton, hiding devices that other processes
 * have locked through UsbDeviceLock. Two WMI watchers poll every two seconds for USB hub creation
 * and deletion and raise DeviceListChanged while Enabled is true. Locking and unlocking apply only
 * to devices with new firmware. Devices without it are never filtered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace QuavoVik.Communication
{
    public class UsbDeviceService : IUsbDeviceService
    {
        private ManagementEventWatcher _insertWatcher;
        private ManagementEventWatcher _removeWatcher;
        private readonly UsbDeviceLock _usbDeviceLock;

        // Singletone
        private static UsbDeviceService _instance;

        public static UsbDeviceService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UsbDeviceService();
                }
                return _instance;
            }
        }

        public bool Enabled { get; set; }

        private UsbDeviceService()
        {
            _usbDeviceLock = new UsbDeviceLock();
            // The watchers start inside the private constructor, so the first access to Instance
            // begins watching for devices.
            Enabled = true;
            InitWatcher();
        }

        public IList<DeviceInfo> GetDevices()
        {
            DeviceManager deviceManager = new DeviceManager();
            IList<DeviceInfo> devices = deviceManager.BuildDeviceList();
            IList<string> lockedDevices = _usbDeviceLock.GetLockedDevices();
            return devices.Where(device => !IsLocked(device, lockedDevices)).ToArray();
        }

        /// <summary>
        /// Starts from the unlocked devices and moves the updated device to the front. The locked
        /// device then goes in front of it, even if the lock had filtered it out. For example, with
        /// result [A, B], updated B and locked L, the order becomes [B, A] and then [L, B, A]. Each
        /// step applies only to devices with new firmware that are still in the fresh device list.
        /// </summary>
        public IList<DeviceInfo> GetDevicesAfterUpdate(DeviceInfo updatedDeviceInfo,
            DeviceInfo lockedDeviceInfo)
        {
            DeviceManager deviceManager = new DeviceManager();
            IList<DeviceInfo> devices = deviceManager.BuildDeviceList();
            IList<string> lockedDevices = _usbDeviceLock.GetLockedDevices();
            List<DeviceInfo> result = devices.Where(device => !IsLocked(device, lockedDevices)).ToList();

            if (updatedDeviceInfo.HasNewFirmware)
            {
                DeviceInfo current = devices.FirstOrDefault(
                        item => item.SerialNumber == updatedDeviceInfo.SerialNumber);
                if (current != null)
                {
                    // A device that is not locked is already in the result; it moves to the front.
                    result.Remove(current);
                    result.Insert(0, current);
                }
            }

            // Skipped when both refer to the same serial number, so that device isn't moved twice.
            if (lockedDeviceInfo.HasNewFirmware && lockedDeviceInfo.SerialNumber != updatedDeviceInfo.SerialNumber)
            {
                DeviceInfo current = devices.FirstOrDefault(
                        item => item.SerialNumber == lockedDeviceInfo.SerialNumber);
                if (current != null)
                {
                    result.Remove(current);
                    result.Insert(0, current);
                }
            }

            return result;
        }

        public void LockDevice(DeviceInfo deviceInfo)
        {
            if (deviceInfo.HasNewFirmware)
            {
                _usbDeviceLock.Add(deviceInfo.SerialNumber);
            }
        }

        public void UnlockDevice(DeviceInfo deviceInfo)
        {
            if (deviceInfo.HasNewFirmware)
            {
                _usbDeviceLock.Remove(deviceInfo.SerialNumber);
            }
        }

        /// <summary>
        /// Devices without new firmware are never counted as locked, whatever the list holds.
        /// </summary>
        public bool IsLocked(DeviceInfo deviceInfo, IList<string> lockedDevices)
        {
            if (!deviceInfo.HasNewFirmware)
            {
                return false;
            }

            return lockedDevices.Contains(deviceInfo.SerialNumber);
        }

        private void InitWatcher()
        {
            // https://msdn.microsoft.com/de-de/library/aa394124.aspx
            WqlEventQuery insertQuery = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
            _insertWatcher = new ManagementEventWatcher(insertQuery);
            _insertWatcher.EventArrived += DeviceChangedEvent;
            _insertWatcher.Start();

            // The same for removing
            WqlEventQuery removeQuery = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
            _removeWatcher = new ManagementEventWatcher(removeQuery);
            _removeWatcher.EventArrived += DeviceChangedEvent;
            _removeWatcher.Start();
        }

        private void DeviceChangedEvent(object sender, EventArrivedEventArgs args)
        {
            FireDeviceListChanged();
        }

        public event EventHandler DeviceListChanged;

        /// <summary>
        /// WMI raises this on its own event thread, so subscribers are called off the caller's
        /// thread. While Enabled is false, notifications are dropped rather than queued.
        /// </summary>
        public void FireDeviceListChanged()
        {
            if (DeviceListChanged != null && Enabled)
            {
                DeviceListChanged(this, EventArgs.Empty);
            }
        }
    }
}

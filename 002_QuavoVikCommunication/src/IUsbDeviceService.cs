/*
 * Exposes USB devices as DeviceInfo lists with a change event, and lets a caller lock a device and
 * later unlock it.
 */
using System;
using System.Collections.Generic;

namespace QuavoVik.Communication
{
    public interface IUsbDeviceService
    {
        bool Enabled { get; set; }

        event EventHandler DeviceListChanged;

        IList<DeviceInfo> GetDevices();

        IList<DeviceInfo> GetDevicesAfterUpdate(DeviceInfo updatedDevice, DeviceInfo lockedDevice);

        void LockDevice(DeviceInfo deviceInfo);
        void UnlockDevice(DeviceInfo deviceInfo);
    }
    }

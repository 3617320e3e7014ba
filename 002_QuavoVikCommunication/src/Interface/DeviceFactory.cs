using System.Linq;
using QuavoVik.Communication.Properties;

namespace QuavoVik.Communication.Interface
{
    /// <summary>
    /// Creates devices wrapped as ThreadSafeDevice over LoggingDevice over Device, so calls are
    /// serialized before they are logged and passed on.
    /// </summary>
    public static class DeviceFactory
    {
        /// <summary>
        /// Creates an instance of a Universal Communication Device with the default device info structure.
        /// </summary>
        /// <returns>An instance of the communication device interface.</returns>
        public static IDevice CreateInstance()
        {
            return CreateInstance(DeviceInfo.Default);
        }

        /// <summary>
        /// Creates an instance of a Universal Communication Device with the given device info structure.
        /// </summary>
        /// <param name="deviceInfo">Device Parameter as found by the DeviceManager (Enumeration).</param>
        /// <returns>An instance of the communication device interface.</returns>
        public static IDevice CreateInstance(DeviceInfo deviceInfo)
        {
            string serialNumber = deviceInfo.SerialNumber;
            // When a serial number is given, the passed info is replaced by a fresh enumeration
            // result. Without one, the info is used unchanged.
            if (!string.IsNullOrEmpty(serialNumber))
            {
                deviceInfo = FindDevice(serialNumber);
                if (deviceInfo == null)
                {
                    throw new System.SystemException("No USB Device found with serial number '" + serialNumber + "'");
                }
            }
            return new ThreadSafeDevice(  
                       new LoggingDevice(
                            new Device(deviceInfo)
                        )
                    );
        }

        /// <summary>
        /// Returns null when no enumerated device matches. Matching is exact and case-sensitive.
        /// </summary>
        public static DeviceInfo FindDevice(string serialNumber)
        {
            var deviceManager = new DeviceManager();
            var deviceList = deviceManager.BuildDeviceList();
            return deviceList.FirstOrDefault(item => item.SerialNumber == serialNumber);
        }

        /// <summary>
        /// Returns the first enumerated device, or null when none is attached.
        /// </summary>
        public static DeviceInfo AnyDevice()
        {
            var deviceManager = new DeviceManager();
            var deviceList = deviceManager.BuildDeviceList();
            return deviceList.FirstOrDefault();
        }
    }
}

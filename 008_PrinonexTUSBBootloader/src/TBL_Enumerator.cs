using System;

namespace Prinonex.TUSBBootloader
{
    /// <summary>
    /// The TBL_Enumerator class provides API functions to enumerate a device for 
    /// firmware updates.
    /// </summary>
    public class TBL_Enumerator
    {
        /// <summary>
        /// No. of detected devices
        /// </summary>
        UInt32 mDeviceCount;

        /// <summary>
        /// Returns the no. of detected devices.
        /// </summary>
        public UInt32 DeviceCount
        {
            get
            {
                return mDeviceCount;
            }
        }


        public TBL_Enumerator()
        {
            // Constructing an enumerator is enough to surface a missing DLL or a version mismatch.
            ApiWrapper.Instance.CheckDllApiVersion();

            mDeviceCount = 0;
        }



        /// <summary>
        /// This function searches for instances of target devices that support the specified device interface.
        /// This function must be called to obtain information about a device instance before this 
        /// instance is opened. This function may search for any arbitrary device interface id as specified
        /// by the parameter interfaceGuidStr.
        /// A target device may implement more than one device interface. Only those supported by the
        /// device are visible to this enumeration function. Firmware images in RUNMODE_BL support
        /// the DFUBoot interface. Firmware modes in RUNMMODE_APP may support this device interface
        /// if the firmware includes an appropriate DFU function.
        /// If the number of detected devices is zero the API functions for accessing specific devices
        /// will fail.
        /// </summary>
        /// <param name="interfaceGuidString">C string that contains the GUID that identifies a device interface.</param>
        public void EnumerateDfuDevices(string interfaceGuidString)
        {
            // Reset first so that the count reads 0 if the native call fails before writing it.
            mDeviceCount = 0;

            // The count is written straight into the field; it stays valid until the next
            // enumeration and bounds the index for TBL_Device.Open.
            TBL_Status Result = ApiWrapper.Instance.TBL_EnumerateDevices.Call(interfaceGuidString, out mDeviceCount);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                // Finding no devices is a normal result, not an error; DeviceCount is then
                // expected to be 0.
                if (Result != TBL_Status.TBL_STATUS_NO_SUCH_DEVICE)
                {
                    throw new TBL_ApiException(Result,
                        String.Format("TBL_EnumerateDevices failed, status = 0x{0:X}", Result));
                }
            }
        }



        /// <summary>
        /// This function searches for HID device instances with the specified class, subclass,
        /// and protocol codes. This function must be called to obtain information about 
        /// a device instance before this instance is opened. This function may search 
        /// for any arbitrary device type as specified by the parameters.
        /// A target device may implement more than one device type. Only those supported by the
        /// device are visible to this enumeration function. Firmware images in RUNMODE_BL support
        /// the HIDBoot type. Firmware modes in RUNMMODE_APP may support the HIDBoot type too.
        /// If the number of detected devices is zero the API functions for accessing specific devices
        /// will fail.
        /// </summary>
        /// <param name="usbVid">USB Vendor ID of the HID device</param>
        /// <param name="usbPid">USB Product ID of the HID device</param>
        public void EnumerateHidDevice(UInt16 usbVid, UInt16 usbPid)
        {
            // Same reset-first rule as EnumerateDfuDevices.
            mDeviceCount = 0;

            TBL_Status Result =
                ApiWrapper.Instance.TBL_EnumerateHidDevices.Call(usbVid, usbPid, out mDeviceCount);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                // As in DFU enumeration, no matching HID device leaves DeviceCount at 0 without
                // throwing.
                if (Result != TBL_Status.TBL_STATUS_NO_SUCH_DEVICE)
                {
                    throw new TBL_ApiException(Result,
                        String.Format("TBL_EnumerateHidDevices failed, status = 0x{0:X}", Result));
                }
            }
        }
    }
}

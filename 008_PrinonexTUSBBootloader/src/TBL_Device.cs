using System;
using System.Text;

namespace Prinonex.TUSBBootloader
{
    /// <summary>
    /// The TBL_Device class provides API functions used to open and close target
    /// device instances.
    /// </summary>
    public class TBL_Device
    {
        /// <summary>
        /// Opens the device instance that is identified using one of the parameters.
        /// Communication with the device can be performed using other API functions after
        /// this function has been called successfully. The function fails if the target device 
        /// is already open, i.e. a device must be closed before another device can be opened.
        /// </summary>
        /// <param name="deviceIndex"></param>
        public static void Open(UInt32 deviceIndex)
        {
            // Any failure, including a version mismatch or a missing DLL, runs the Close below
            // before the exception is passed on.
            try
            {
                // Ensures the singleton exists, but after the first creation this calls the native
                // version check again on every open.
                ApiWrapper.Instance.CheckDllApiVersion();

                TBL_Status Status = ApiWrapper.Instance.TBL_OpenDevice.Call(deviceIndex);

                // Only an exact success counts; any other status, including a failure because a
                // device is already open, goes to the catch and closes the device.
                if (Status != TBL_Status.TBL_STATUS_SUCCESS)
                {
                    throw new TBL_ApiException(Status,
                        String.Format("TBL_OpenDevice failed, status = 0x{0:X}", Status));
                }
            }
            catch
            {
                // If something went wrong,
                // Close open handles and rethrow the exception
                Close();

                // A bare throw keeps the original stack trace. If Close itself throws, that
                // exception replaces the original one.
                throw;
            }
        }


        /// <summary>
        /// Closes the currently open device instance.
        /// Any pending I/O operation will be canceled.
        /// To avoid resource leakage, an application program that has abnormally terminated
        /// may call this function again. Then the DLL should release all open handles.
        /// </summary>
        public static void Close()
        {
            // The returned status is ignored, so closing when nothing is open does not throw.
            ApiWrapper.Instance.TBL_CloseDevice.Call();
        }


        /// <summary>
        /// Obtains integer valued information about the device's hardware, it's firmware, or the device itself. 
        /// </summary>
        /// <param name="infoType">Specifies the attribute to return.</param>
        /// <returns>Requested information.</returns>
        public static UInt32 GetDeviceInfoInteger(TBL_InfoType infoType)
        {
            UInt32 IntegerValue;

            TBL_Status Result = ApiWrapper.Instance.TBL_GetDeviceInfoInteger.Call(infoType, out IntegerValue);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_GetDeviceInfoInteger failed, status = 0x{0:X}", Result));
            }
            else
            {
                // Meaningful only on success; on failure the value is not returned.
                return IntegerValue;
            }
        }


        /// <summary>
        /// Tells the DLL to deliver information that is contained in hardware or/and
        /// firmware descriptors. The required type of information is denoted by the 
        /// infoType argument.
        /// </summary>
        /// <param name="infoType">Specifies the attribute to return.</param>
        /// <returns>Requested information.</returns>
        public static String GetDeviceInfoString(TBL_InfoType infoType)
        {
            // The native side writes at most 1024 characters; longer strings are cut off or
            // rejected according to the native library.
            const UInt32 MAX_CHAR = 1024;

            // The capacity must not be smaller than MAX_CHAR, since that number tells the native
            // side how much it may write.
            StringBuilder InfoString = new StringBuilder((int)MAX_CHAR);

            TBL_Status Result = ApiWrapper.Instance.TBL_GetDeviceInfoString.Call(infoType, InfoString, MAX_CHAR);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_GetDeviceInfoString failed, status = 0x{0:X}", Result));
            }
            else
            {
                return (InfoString.ToString());
            }
        }


        /// <summary>
        /// Tells the target device to switch its run mode immediately. 
        /// Can be use to start the device firmware from the boot loader (i.e. TBL_RUNMODE_APP) or to cause the
        /// firmware to switch to the boot loader (i.e. TBL_RUNMODE_BL). No response is 
        /// received from the device after this command has been sent. From the point of view of the host the
        /// device is disconnected for a short time and the boot loader takes over or the device firmware is started.
        /// There are two flags for this function that control whether an existing firmware image is taken
        /// over when switching to the boot loader or whether a clean boot-up of the boot loader is intended.
        /// To pass the flag(s) they can be ORed.
        /// </summary>
        /// <param name="runMode">runmode which the device should be switched to.</param>
        /// <param name="flags">one or multiple flags (TBL_Flags)</param>
        public static void RebootDevice(TBL_Runmode runMode, TBL_Flags flags)
        {
            TBL_Status Result = ApiWrapper.Instance.TBL_RebootDevice.Call(runMode, flags);

            // TBL_STATUS_DEVICE_IS_RESTARTING is the expected outcome of a reboot, because the
            // device disconnects without a response, so it is not treated as an error.
            if (Result != TBL_Status.TBL_STATUS_SUCCESS &&
                Result != TBL_Status.TBL_STATUS_DEVICE_IS_RESTARTING)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_RebootDevice failed, status = 0x{0:X}", Result));
            }
        }

        /// <summary>
        /// Sends a device reset command to the device instance that is identified using one of the parameters.
        /// The function fails if the target device is already open, 
        /// i.e. a device must be closed be before another device can be opened.
        /// </summary>
        /// <param name="usbVid">USB Vendor ID of the device that the command shall be sent to</param>
        /// <param name="usbPid">USB Product ID of the device that the command shall be sent to</param>
        /// <param name="usbSerialNumber">optional USB serial-number (may be null)</param>
        /// <param name="flags">Specifies flags controlling the firmware boot behavior.</param>
        public static void SendResetCmdToUsbDeviceInst(UInt16 usbVid, UInt16 usbPid, 
                                                       string usbSerialNumber, TBL_Flags flags)
        {
            // The device must not be open at the time of this call.
            TBL_Status Result = ApiWrapper.Instance.TBL_SendResetCmdToUsbDeviceInst.Call(usbVid, usbPid, usbSerialNumber, flags);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_SendResetCmdToUsbDeviceInst failed, status = 0x{0:X}", Result));
            }
        }


        /// <summary>
        /// Sends a device reset command to the device instance that is identified using one of the parameters.
        /// This APi can be used when only one device is connected to the machine.
        /// If more than one device is connected, the methodTBL_SendResetCmdToUsbDeviceInst should be used.
        /// The function fails if the target device is already open, 
        /// i.e. a device must be closed be before another device can be opened.
        /// </summary>
        /// <param name="usbVid">USB Vendor ID of the device that the command shall be sent to</param>
        /// <param name="usbPid">USB Product ID of the device that the command shall be sent to</param>
        /// <param name="flags">Specifies flags controlling the firmware boot behavior.</param>
        public static void SendResetCmdToUsbDevice(UInt16 usbVid, UInt16 usbPid, TBL_Flags flags)
        {
            TBL_Status Result = ApiWrapper.Instance.TBL_SendResetCmdToUsbDevice.Call(usbVid, usbPid, flags);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                // The message names TBL_SendResetCmdToUsbDeviceInst although this method calls
                // TBL_SendResetCmdToUsbDevice.
                throw new TBL_ApiException(Result,
                    String.Format("TBL_SendResetCmdToUsbDeviceInst failed, status = 0x{0:X}", Result));
            }
        }

    }

}

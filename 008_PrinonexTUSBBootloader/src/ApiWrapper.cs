using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Prinonex.TUSBBootloader
{
    /// <summary>
    /// Singleton that binds every native entry point when it is created; all field initializers run
    /// first, so a missing DLL or export fails before the version check below.
    /// </summary>
    internal class ApiWrapper
    {
        /// <summary>
        /// Every native delegate below is declared with this convention, so it must match how the
        /// native library exports its functions or the stack is corrupted on each call.
        /// </summary>
        const CallingConvention DllCallConvention = CallingConvention.StdCall;

        /// <summary>
        /// Major version number of the DLL's API, as defined in DLL.h
        /// </summary>
        private const uint TBL_API_VERSION_MJ = 1;

        /// <summary>
        /// Minor version number of the DLL's API, as defined in DLL.h
        /// </summary>
        private const uint TBL_API_VERSION_MN = 20;

        // Dll Names
        static string mDllName32 = "TUsbBl.dll";
        /// <summary>
        /// These names are read only when the delegate fields are initialised, so changing them
        /// after the first GetInstance call has no effect on the loaded library.
        /// </summary>
        static string mDllName64 = "TUsbBl_x64.dll";

        /// <summary>
        /// Returns the dll name depending on the the current process has 32bit or 64bit.
        /// </summary>
        public static string DllName
        {
            get
            {
                // A 32-bit process can only load the 32-bit library and a 64-bit process only the
                // 64-bit one, so the choice must follow the process and not the operating system.
                if (Is64BitProcess == false)
                {
                    return mDllName32;
                }
                else
                {
                    return mDllName64;
                }
            }
        }

        /// <summary>
        /// Path and name where the 32bit library should be located. 
        /// If null (or not set) the regular windows dll search paths will be used.
        /// </summary>
        public static string DllPathAndName32
        {
            set 
            {
                // Must be set before the first GetInstance call; after that the delegates are
                // already bound to the old name.
                mDllName32 = value;
            }

            get
            {
                return mDllName32;
            }
        }

        /// <summary>
        /// Path and name where the 64bit library should be located. 
        /// If null (or not set) the regular windows dll search paths will be used.
        /// </summary>
        public static string DllPathAndName64
        {
            set
            {
                mDllName64 = value;
            }

            get
            {
                return mDllName64;
            }
        }

        /// <summary>
        /// Returns true if the current running process is a 64bit application.
        /// </summary>
        public static bool Is64BitProcess
        {
            get
            {
                // IntPtr is 4 bytes in a 32-bit process and 8 bytes in a 64-bit process.
                return (IntPtr.Size > 4);
            }
        }

        /// <summary>
        /// Not guarded by a lock; two threads making the first call at the same time may each
        /// create and check an instance.
        /// </summary>
        private static ApiWrapper mApiWrapper = null;

        public static ApiWrapper Instance
        {
            get
            {
                return GetInstance();
            }
        }

        public static ApiWrapper GetInstance()
        {
            // The version check runs here when the instance is created. The field is assigned only
            // once the check passes, so after a failed check the next call checks again.
            if (mApiWrapper == null)
            {
                ApiWrapper apiWrapper = new ApiWrapper();
                apiWrapper.CheckDllApiVersion();
                mApiWrapper = apiWrapper;
            }

            return mApiWrapper;
        }


        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ApiWrapper()
        {
        }
        #endregion

        #region Function Delegates

        /// <summary>
        /// Returns the API version number of the loaded DLL.
        /// </summary>
        public DllFunctionDelegate<TBL_GetApiVersionDelegate>
            TBL_GetApiVersion = new DllFunctionDelegate<TBL_GetApiVersionDelegate>(DllName, "TBL_GetApiVersion");

        /// <summary>
        /// Each delegate signature must match the native prototype exactly, because calls through
        /// GetDelegateForFunctionPointer are not checked against the export.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate UInt32 TBL_GetApiVersionDelegate();



        /// <summary>
        /// Checks whether the given API version is compatible with the API version 
        /// of the loaded DLL.
        /// </summary>
        public DllFunctionDelegate<TBL_CheckApiVersionDelegate>
            TBL_CheckApiVersion = new DllFunctionDelegate<TBL_CheckApiVersionDelegate>(DllName, "TBL_CheckApiVersion");

        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate UInt32 TBL_CheckApiVersionDelegate(UInt32 expectedVersion);

        /// <summary>
        /// The method checks if the given API number is the same as the DLLs API number.
        /// If not, the method throws an DLL_VersionMismatchException.
        /// </summary>
        public void CheckDllApiVersion()
        {
            // Packs the major version into the upper 16 bits and the minor into the lower 16; for
            // 1.20 this gives 0x00010014 = 65556. Only the native library decides whether the two
            // are compatible.
            UInt32 APIVersion = (TBL_API_VERSION_MJ << 16) + TBL_API_VERSION_MN;

            UInt32 Result = TBL_CheckApiVersion.Call(APIVersion);

            // A zero result from the native check means the versions are incompatible; any
            // non-zero value is accepted.
            if (Result == 0)
            {
                // Asked only to build the error message; the reported version uses the same 16/16
                // packing, so 0x00010014 decodes to 1.20.
                UInt32 DLLVersion = TBL_GetApiVersion.Call();
                UInt32 DLLMajorVersion = (DLLVersion & 0xFFFF0000) >> 16;
                UInt32 DLLMinorVersion = (DLLVersion & 0x0000FFFF);

                // Create an exception message string
                string ExceptionMessage = string.Format("API version {0}.{1} of the '{2}' DLL is not compatible " +
                                                        "with the expected API version {3}.{4}.",
                                                        DLLMajorVersion, DLLMinorVersion, DllName, TBL_API_VERSION_MJ, TBL_API_VERSION_MN);

                // Trace DLL Version mismatch error
                Trace.TraceError(ExceptionMessage);

                // Throw an exception, DLL version doesn't match
                throw new DllVersionMismatchException(DLLMajorVersion, DLLMinorVersion,
                    TBL_API_VERSION_MJ, TBL_API_VERSION_MN, ExceptionMessage);
            }
        }



        /// <summary>
        /// Sets the firmware image file that shall be used for firmware updates.
        /// Calling this function is optional because programs can store their
        /// firmware files internally (using TBL_LoadFirmwareImageFromBuffer). Subsequent calls 
        /// overwrite the settings from previous calls. 
        /// If the target device reports that it is in RUNMODE_APP and the specified image contains an 
        /// application firmware image the DLL verifies that the firmware compatibility information in
        /// the image and the device are the same. 
        /// Note that the firmware source cannot be changed while a download is in progress.
        /// </summary>

        public DllFunctionDelegate<TBL_LoadFirmwareImageFromFileDelegate>
            TBL_LoadFirmwareImageFromFile =
                new DllFunctionDelegate<TBL_LoadFirmwareImageFromFileDelegate>(DllName, "TBL_LoadFirmwareImageFromFile");

        /// <summary>
        /// LPTStr is marshalled as UTF-16 on Windows under .NET, so the native export must take
        /// wide-character paths.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_LoadFirmwareImageFromFileDelegate([MarshalAs(UnmanagedType.LPTStr)]string firmwareFile, TBL_Flags flags);


        /// <summary>
        /// Sets the firmware image that shall be used for firmware updates.
        /// Calling this function is optional because programs can store their
        /// firmware files internally.
        /// Subsequent calls overwrite the settings from previous calls.
        /// If the target device reports that it is in RUNMODE_APP and the specified image contains an 
        /// application firmware image the DLL verifies that the firmware compatibility information in
        /// the image and the device are the same. 
        /// Note that the firmware source cannot be changed while a download is in progress.
        /// </summary>

        public DllFunctionDelegate<TBL_LoadFirmwareImageFromBufferDelegate>
            TBL_LoadFirmwareImageFromBuffer =
                new DllFunctionDelegate<TBL_LoadFirmwareImageFromBufferDelegate>(DllName, "TBL_LoadFirmwareImageFromBuffer");

        /// <summary>
        /// The array is pinned only for the duration of the call; the size is passed separately
        /// because the native side cannot see the managed length.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_LoadFirmwareImageFromBufferDelegate(byte[] firmwareBuffer, UInt32 firmwareSize, TBL_Flags flags);



        /// <summary>
        /// Discards the firmware image that is stored in memory.
        /// The function fails if a download is currently in progress. The function always fails
        /// if no firmware image has been loaded.
        /// </summary>
        public DllFunctionDelegate<TBL_UnloadFirmwareImageDelegate>
            TBL_UnloadFirmwareImage = new DllFunctionDelegate<TBL_UnloadFirmwareImageDelegate>(DllName, "TBL_UnloadFirmwareImage");

        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_UnloadFirmwareImageDelegate();



        /// <summary>
        /// Start a firmware download operation to update firmware.
        /// There must be an image loaded before this function is called.
        /// This function starts a separate thread for the download operation and
        /// returns immediately. Use TBL_GetDownloadStatus to poll the thread's status.
        /// </summary>
        public DllFunctionDelegate<TBL_StartDownloadDelegate>
            TBL_StartDownload = new DllFunctionDelegate<TBL_StartDownloadDelegate>(DllName, "TBL_StartDownload");

        /// <summary>
        /// Not called by the public wrappers; TBL_FirmwareUpdate.StartDownload goes through
        /// TBL_StartDownloadEx with target 0.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_StartDownloadDelegate(TBL_Flags flags);



        /// <summary>
        /// Start a firmware download operation to update firmware.
        /// There must be an image loaded before this function is called.
        /// The target parameter may be used to specify the target memory type: 
        /// with the THID Bootloader 1.x series this is always 0 to download
        /// a new firmware image. The actual type of the target image is defined
        /// in the firmware configuration file. The THID Bootloader 2.x series
        /// can also receive ROM, EEPROM, and data flash images. In this case the 
        /// target must be set to the target memory type code that is expected by the
        /// target device. With this version only ROM and EEPROM are supported.
        /// TBL_MemoryType_Rom = 1, TBL_MemoryType_EEPROM = 5
        /// </summary>
        public DllFunctionDelegate<TBL_StartDownloadExDelegate>
            TBL_StartDownloadEx = new DllFunctionDelegate<TBL_StartDownloadExDelegate>(DllName, "TBL_StartDownloadEx");

        /// <summary>
        /// Target 0 means the default firmware download; 1 selects ROM and 5 selects EEPROM, as
        /// listed above.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_StartDownloadExDelegate(UInt32 target, TBL_Flags flags);



        /// <summary>
        /// Return status information about the current firmware download operation.
        /// The following value combinations are possible for status, totalBytes, and bytesDownloaded:
        ///  - status == TBL_DOWNLOAD_IDLE: There is no downloaded and no download attempt has been made.
        ///  - status == TBL_DOWNLOAD_IN_PROGRESS:  A download is currently in progress.
        ///    totalBytes has the size of the firmware image to download.
        ///    bytesDownloaded has value 0 to totalBytes.
        ///  - status == TBL_DOWNLOAD_FINISHED: The last download has been completed successfully.
        ///    totalBytes has the size of the firmware image that was downloaded.
        ///    bytesDownloaded has the same value as totalBytes, i.e. this status implies that 
        ///    the whole firmware image is downloaded.
        ///  - status == TBL_DOWNLOAD_FAILED: The last download has been failed.
        ///    totalBytes has the size of the firmware image for which the download failed.
        ///    bytesDownloaded has value 0 to (totalBytes-1).
        /// Applications may poll this function periodically to track the status of a download operation.
        /// It is not necessary to poll this function once after the operation is finished, i.e. after this
        /// function returns TBL_DOWNLOAD_FINISHED or TBL_DOWNLOAD_FAILED.
        /// </summary>
        public DllFunctionDelegate<TBL_GetDownloadStatusDelegate>
            TBL_GetDownloadStatus = new DllFunctionDelegate<TBL_GetDownloadStatusDelegate>(DllName, "TBL_GetDownloadStatus");

        /// <summary>
        /// The download state is returned as the status code itself, so a return value other than
        /// success is expected here and must not be treated as an error by callers.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_GetDownloadStatusDelegate(out UInt32 bytesDownloaded, out UInt32 totalBytes);



        /// <summary>
        /// Obtain integer valued information about the device's hardware, it's firmware, or the device itself.
        /// </summary>
        public DllFunctionDelegate<TBL_GetDeviceInfoIntegerDelegate>
            TBL_GetDeviceInfoInteger = new DllFunctionDelegate<TBL_GetDeviceInfoIntegerDelegate>(DllName, "TBL_GetDeviceInfoInteger");

        /// <summary>
        /// The out value is only meaningful when the status is success.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_GetDeviceInfoIntegerDelegate(TBL_InfoType infoType, out UInt32 integerValue);



        /// <summary>
        /// Obtain string valued information about the device's hardware, its firmware, or the device itself.
        /// </summary>
        public DllFunctionDelegate<TBL_GetDeviceInfoStringDelegate>
            TBL_GetDeviceInfoString = new DllFunctionDelegate<TBL_GetDeviceInfoStringDelegate>(DllName, "TBL_GetDeviceInfoString");

        /// <summary>
        /// LPStr makes this an ANSI string, unlike the LPTStr paths. The StringBuilder capacity
        /// must be at least maxCharacters or the native side may write past the buffer.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_GetDeviceInfoStringDelegate(TBL_InfoType infoType,
                                                                         [MarshalAs(UnmanagedType.LPStr)]StringBuilder infoString,
                                                                         UInt32 maxCharacters);

        /// <summary>
        /// Tells the DLL to deliver information that is contained in hardware or/and
        /// firmware descriptors. The required descriptor must be stored in the currently 
        /// loaded firmware image. If the descriptor is not available or no firmware image
        /// is loaded the function fails. The selected descriptors and type of information
        /// is denoted by infoType.
        /// </summary>
        public DllFunctionDelegate<TBL_GetImageInfoIntegerDelegate>
            TBL_GetImageInfoInteger = new DllFunctionDelegate<TBL_GetImageInfoIntegerDelegate>(DllName, "TBL_GetImageInfoInteger");

        /// <summary>
        /// Reads from the loaded image rather than the device, so it fails with no image loaded
        /// even when a device is open.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_GetImageInfoIntegerDelegate(TBL_InfoType infoType, out UInt32 integerValue);

        /// <summary>
        /// Tells the DLL to deliver unformatted information (i.e. unformatted C string as in the descriptor)
        /// that is contained in hardware or/and firmware descriptors. The required descriptor must be stored
        /// in the currently loaded firmware image. If the descriptor is not available or no firmware image
        /// is loaded the function fails.
        /// The caller must allocate a buffer for the string. the infoString parameter may be NULL if
        /// maxCharacters is zero. In this case the function copies nothing and the value at infoString is undefined.
        /// </summary>
        public DllFunctionDelegate<TBL_GetImageInfoStringDelegate>
            TBL_GetImageInfoString = new DllFunctionDelegate<TBL_GetImageInfoStringDelegate>(DllName, "TBL_GetImageInfoString");

        /// <summary>
        /// Same buffer rule as TBL_GetDeviceInfoString: the capacity of infoString must cover
        /// maxCharacters.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_GetImageInfoStringDelegate(TBL_InfoType infoType,
                                                                        [MarshalAs(UnmanagedType.LPStr)]StringBuilder infoString,
                                                                         UInt32 maxCharacters);


        /// <summary>
        /// Opens the device instance that is identified using one of the parameters.
        /// Communication with the device can be performed using other API functions after
        /// this function has been called successfully. The function fails if the target device 
        /// is already open, i.e. a device must be closed before another device can be opened.
        /// </summary>

        public DllFunctionDelegate<TBL_OpenDeviceDelegate>
            TBL_OpenDevice = new DllFunctionDelegate<TBL_OpenDeviceDelegate>(DllName, "TBL_OpenDevice");

        /// <summary>
        /// The index is zero-based into the results of the last enumeration call, so that count
        /// bounds the valid values.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_OpenDeviceDelegate(UInt32 deviceIndex);


        /// <summary>
        /// Closes the currently open device instance.
        /// Any pending I/O operation will be canceled.
        /// </summary>
        public DllFunctionDelegate<TBL_CloseDeviceDelegate>
            TBL_CloseDevice = new DllFunctionDelegate<TBL_CloseDeviceDelegate>(DllName, "TBL_CloseDevice");

        /// <summary>
        /// Called from TBL_Device.Open after a failure, so it has to be callable when no device is
        /// open.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_CloseDeviceDelegate();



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
        public DllFunctionDelegate<TBL_RebootDeviceDelegate>
            TBL_RebootDevice = new DllFunctionDelegate<TBL_RebootDeviceDelegate>(DllName, "TBL_RebootDevice");

        /// <summary>
        /// Runmode and flags are uint enums and marshal as 32-bit values, matching the native
        /// parameters.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_RebootDeviceDelegate(TBL_Runmode runMode, TBL_Flags flags);



        /// <summary>
        /// Sends a device reset command to the device instance that is identified using one of the parameters.
        /// The function fails if the target device is already open, i.e. a device must be closed be
        /// before another device can be opened.
        /// </summary>
        public DllFunctionDelegate<TBL_SendResetCmdToUsbDeviceInstDelegate>
            TBL_SendResetCmdToUsbDeviceInst = new DllFunctionDelegate<TBL_SendResetCmdToUsbDeviceInstDelegate>(DllName, "TBL_SendResetCmdToUsbDeviceInst");

        /// <summary>
        /// A null serial number is passed as a null pointer, which the public wrapper documents as
        /// allowed.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_SendResetCmdToUsbDeviceInstDelegate(UInt16 usbVid, UInt16 usbPid,
            [MarshalAs(UnmanagedType.LPTStr)]string usbSerialNumber, TBL_Flags flags);


        /// <summary>
        /// Sends a device reset command to the device instance that is identified using one of the parameters.
        /// This APi can be used when only one device is connected to the machine.
        /// If more than one device is connected, the methodTBL_SendResetCmdToUsbDeviceInst should be used.
        /// The function fails if the target device is already open, 
        /// i.e. a device must be closed be before another device can be opened.
        /// </summary>
        public DllFunctionDelegate<TBL_SendResetCmdToUsbDeviceDelegate>
            TBL_SendResetCmdToUsbDevice = new DllFunctionDelegate<TBL_SendResetCmdToUsbDeviceDelegate>(DllName, "TBL_SendResetCmdToUsbDevice");

        /// <summary>
        /// Does not take a serial number, so it is meant for the case where only one matching
        /// device is connected.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_SendResetCmdToUsbDeviceDelegate(UInt16 usbVid, UInt16 usbPid, TBL_Flags flags);



        #region Device Enumeration APIs

        /// <summary>
        /// This function searches for instances of target devices that support the specified device interface.
        /// The function returns the number of matching device instances that were detected. This function 
        /// must be called to obtain information about a device instance before this instance is opened. 
        /// This function may search for any arbitrary device interface id as specified by the parameter.
        /// A target device may implement more than one device interface. Only those supported by the
        /// device are visible to this enumeration function. Firmware images in RUNMODE_BL support
        /// the DFUBoot interface. Firmware modes in RUNMMODE_APP may support this device interface
        /// if the firmware includes an appropriate DFU function.
        /// If the number of detected devices is zero the API functions for accessing specific devices
        /// will fail.
        /// </summary>
        public DllFunctionDelegate<TBL_EnumerateDevicesDelegate>
            TBL_EnumerateDevices = new DllFunctionDelegate<TBL_EnumerateDevicesDelegate>(DllName, "TBL_EnumerateDevices");


        /// <summary>
        /// The GUID string is passed as ANSI text.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_EnumerateDevicesDelegate([MarshalAs(UnmanagedType.LPStr)]string interfaceGuidStr, out UInt32 numberOfDevices);



        /// <summary>
        /// This function searches for HID device instances.
        /// The function returns the number of matching device instances that were detected. This function must
        /// be called to obtain inforamtion about a device instance before this instance can be opened. This 
        /// function may search for any arbitrary device type as specified by the parameters.
        /// A target device may implement more than one device interface. Only those supported by the
        /// device are visible to this enumeration function.
        /// If the number of detected devices is zero, the API functions for accessing specific devices
        /// will fail.
        /// </summary>
        public DllFunctionDelegate<TBL_EnumerateHidDevicesDelegate>
            TBL_EnumerateHidDevices = new DllFunctionDelegate<TBL_EnumerateHidDevicesDelegate>(DllName, "TBL_EnumerateHidDevices");


        /// <summary>
        /// Found devices are counted in numberOfDevices; a return of TBL_STATUS_NO_SUCH_DEVICE is
        /// treated by TBL_Enumerator as zero devices.
        /// </summary>
        [UnmanagedFunctionPointer(DllCallConvention)]
        public delegate TBL_Status TBL_EnumerateHidDevicesDelegate(UInt16 usbVid, UInt16 usbPid, out UInt32 numberOfDevices);

        #endregion

        #endregion Function Delegates
    }
}

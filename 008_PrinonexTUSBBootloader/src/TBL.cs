// ************************************************************************
//                    PRINONEX USB BOOTLOADER - TBL.cs
// ************************************************************************

using System;


namespace Prinonex.TUSBBootloader
{

    /// <summary>
    /// Specifies identifiers for information that can be obtained from a device or from an firmware image.
    /// </summary>
    public enum TBL_InfoType : UInt32  
    {
        //
        // Device Information
        //


        /// <summary>
        /// UInt32: Hardware ID as in hardware descriptor
        /// </summary>
        TBL_HWINFO_INT_HWID = 0x10,

        /// <summary>
        /// UInt32: Hardware ID mask as in hardware descriptor (BL V2 only)
        /// </summary>
        TBL_HWINFO_INT_HWIDMASK,

        /// <summary>
        /// UInt32: Hardware variant code as in hardware descriptor (BL V2 only)
        /// </summary>
        TBL_HWINFO_INT_HWVARIANT,

        /// <summary>
        /// UInt32: Hardware version code as in hardware descriptor (BL V2 only)
        /// </summary>
        TBL_HWINFO_INT_HWVERSION,

        /// <summary>
        /// UInt32: Hardware revision code as in hardware descriptor (BL V2 only)
        /// </summary>
        TBL_HWINFO_INT_HWREVISION,


        /// <summary>
        /// String: Hardware version, human readable form (BL V2 only)
        /// </summary>
        TBL_HWINFO_STRING_VERSION = 0x100,

        /// <summary>
        /// String: Hardware timestamp, human readable form
        /// </summary>
        TBL_HWINFO_STRING_DATE_TIME,

        /// <summary>
        /// String: Device description string (optional)
        /// </summary>
        TBL_HWINFO_STRING_DESCRIPTION,


        //
        // Image Information
        //


        /// <summary>
        /// UInt32: Firmware image status
        /// </summary>
        TBL_IMGINFO_INT_STATUS = 0x1010,

        /// <summary>
        /// UInt32: Hardware compatibility code (V1 as in FW's descriptor, V2 HWID|HWVARIANT|HWVERSION|HWREVISION)
        /// </summary>
        TBL_IMGINFO_INT_HWCOMPID,

        /// <summary>
        /// UInt32: Hardware compatibility mask (V2 only, from hardware descriptor)
        /// </summary>
        TBL_IMGINFO_INT_HWCOMPMASK,

        /// <summary>
        /// UInt32: Firmware variant
        /// </summary>
        TBL_IMGINFO_INT_FWVARIANT,

        /// <summary>
        /// UInt32: Firmware version code (V1 numeric version, V2 encoded version)
        /// </summary>
        TBL_IMGINFO_INT_FWVERSION,

        /// <summary>
        /// UInt32: Firmware version 2 (V1 image timestamp, V2 black white listing level)
        /// </summary>
        TBL_IMGINFO_INT_FWVERSION2,


        /// <summary>
        /// String: Version of firmware embedded in the file
        /// </summary>
        TBL_IMGINFO_STRING_VERSION = 0x1110,

        /// <summary>
        /// String: Timestamp of firmware
        /// </summary>
        TBL_IMGINFO_STRING_DATE_TIME,

        /// <summary>
        /// String: Device description string (optional)
        /// </summary>
        TBL_IMGINFO_STRING_DESCRIPTION,


        /// <summary>
        /// UInt32: Firmware variant
        /// </summary>
        TBL_IMGINFO_BL_INT_FWVARIANT = 0x2013,

        /// <summary>
        /// UInt32: Firmware version code
        /// </summary>
        TBL_IMGINFO_BL_INT_FWVERSION,

        /// <summary>
        /// UInt32: Firmware version 2 (V1 image timestamp) 
        /// </summary>
        TBL_IMGINFO_BL_INT_FWVERSION2,


        /// <summary>
        /// String: Version of firmware
        /// </summary>
        TBL_IMGINFO_BL_STRING_VERSION = 0x2110,

        /// <summary>
        /// String: Timestamp of firmware
        /// </summary>
        TBL_IMGINFO_BL_STRING_DATE_TIME,

        /// <summary>
        /// String: Device description string (optional)
        /// </summary>
        TBL_IMGINFO_BL_STRING_DESCRIPTION,


        //
        // General Device Information
        //


        /// <summary>
        /// UInt32: Current device runmode (TBL_Runmode)
        /// </summary>
        TBL_DEVINFO_INT_RUNMODE = 0x3015,

        /// <summary>
        /// UInt32: USB Vendor ID
        /// </summary>
        TBL_DEVINFO_INT_USBVID,

        /// <summary>
        /// UInt32: USB Product ID
        /// </summary>
        TBL_DEVINFO_INT_USBPID,

        /// <summary>
        /// UInt32: Device revision number (Device Descriptor bcdDevice value)
        /// </summary>
        TBL_DEVINFO_INT_DEVREV,


        /// <summary>
        /// String: USB serial number string
        /// </summary>
        TBL_DEVINFO_STRING_USB_SERIAL = 0x3110,

        /// <summary>
        /// String: An identification string that is unique for the USB Connection of a device instance
        ///         (e.g. "USB 1-1.3")
        /// </summary>
        TBL_DEVINFO_STRING_INSTANCE
    };



    /// <summary>
    /// Specifies the run mode of the boot loader. TBL_Runmode is result of the TBL_GetDeviceInfoIntegerp function.
    /// </summary>
    public enum TBL_Runmode : uint    
    {
        /// <summary>
        /// The target doesn't implement a DFU or other bootloader interface (e.g. a DFU function).
        /// </summary>
        TBL_RUNMODE_UNKNOWN = 0,

        /// <summary>
        /// The boot loader has started running the firmware in flash memory.
        /// </summary>
        TBL_RUNMODE_APP,

        /// <summary>
        /// The boot loader is running in in ROM and no application firmware image could be started.
        /// </summary>
        TBL_RUNMODE_BL,
    }



    /// <summary>
    /// Specifies the current state of a firmware download operation.
    /// </summary>
    public enum TBL_DownloadState : int
    {
        /// <summary>
        /// A firmware download or update operation has not been started
        /// </summary>
        DownloadStateIdle = 0,

        /// <summary>
        /// Firmware download or update is currently in progress
        /// </summary>
        DownloadStateInProgress,

        /// <summary>
        /// The last firmware download or update operation has completed successfully
        /// </summary>
        DownloadStateFinished,

        /// <summary>
        /// The last firmware download or update operation has failed
        /// </summary>
        DownloadStateFailed
    }



    /// <summary>
    /// Used to specify configuration or special operation of the firmware update mode.
    /// </summary>
    [FlagsAttribute()]
    public enum TBL_Flags : uint     
    {
        /// <summary>
        /// Function TBL_SendResetCmdToUsbDevice:
        /// If set to 1 the device must be in RUNMODE_APP and the firmware sends 
        /// control commands to the USB bootloader. It then executes a core reset. 
        /// The flag may be set to 0 to simply execute a core reset by the firmware.
        /// TBL_LoadFirmwareImageFromBuffer and TBL_LoadFirmwareImageFromFile:
        /// If set to 1 the firmware image to load is a raw memory image. 
        /// The ROM type must be set via TBL_FW_SetTargetRomType. 
        /// Boot-verification operations are not available with raw memory images: 
        /// The status of the verification operation should be set to PENDING_USER_APPVERIFY.
        /// </summary>
        TBL_FLAG_RAW_IMAGE = 0x0001,

        /// <summary>
        /// By default (if the flag is not used) only one device that is both
        /// active and accessible will be detected. Before this flag was added this 
        /// default not to allow opening multiple devices at at ime. This flag was
        /// added because it may be helpful in some cases. Opening multiple device
        /// instances is supported without this flag (implicitly, the DLL tries
        /// to detect just one device). However, opening deactivated device instances
        /// requires that this flag is used with TBL_Device::Open. 
        /// </summary>
        TBL_FLAG_ALLOW_MULTIPLE_DEVICES = 0x0100
    }



    
    /// <summary>
    /// Specifies the result of an API operation or the current state of a device.
    /// The values sometimes are registered with Win32 namespace and are highlighted
    /// with ERROR_SEVERITY_ERROR to make sure that application layers do not interfere
    /// with this scheme.
    /// </summary>
    public enum TBL_Status : uint
    {
        /// <value> 
        /// The requested API function has completed (or is still running) successfully. 
        /// </value>
        TBL_STATUS_SUCCESS = 0,


        /// <value> 
        /// Unspecified Error. 
        /// </value>
        TBL_STATUS_FAILED = 0xEE000200,


        /// <value> 
        /// The requested function was not supported by the firmware.  
        /// </value>
        TBL_STATUS_NOT_SUPPORTED = 0xEE000201,


        /// <value> 
        /// The requested function can not be performed at this time.
        /// </value>
        TBL_STATUS_NOT_POSSIBLE = 0xEE000202,


        /// <value> 
        /// There is no device that supports the updater's device interface.
        /// </value>
        TBL_STATUS_NO_SUCH_DEVICE = 0xEE000203,


        /// <value> 
        /// A parameter that was passed to this function is incorrect. 
        /// </value>
        TBL_STATUS_INVALID_PARAMETER = 0xEE000204,


        /// <value> 
        /// An buffer with incorrect size or format was given as parameter
        /// </value>
        TBL_STATUS_INVALID_BUFFER = 0xEE000205,


        /// <value> 
        /// Number of bytes or alignment requirements incorrect. 
        /// </value>
        TBL_STATUS_INVALID_BYTECOUNT = 0xEE000206,


        /// <value> 
        /// Firmware image file format not recognized. 
        /// </value>
        TBL_STATUS_INVALID_FILE = 0xEE000207,


        /// <value> 
        /// Firmware image format not recognized.   
        /// </value>
        TBL_STATUS_INVALID_IMAGE = 0xEE000208,


        /// <value> 
        /// The image file could not be opened.
        /// </value>
        TBL_STATUS_FILE_OPEN_ERR = 0xEE000209,


        /// <value> 
        /// The image file could not be read or was too short.
        /// </value>
        TBL_STATUS_FILE_READ_ERR = 0xEE00020A,


        /// <value> 
        /// The requested descriptor type is not contained in the firmware image.
        /// </value>
        TBL_STATUS_NO_SUCH_DESCRIPTOR = 0xEE000210,


        /// <value> 
        /// The requested information is not part of the descriptor in the loaded image.
        /// </value>
        TBL_STATUS_NO_SUCH_INFO = 0xEE000211,


        /// <value> 
        /// The currently loaded firmware image can not be used to update the connected device. 
        /// </value>
        TBL_STATUS_NO_IMAGE_LOADED = 0xEE000212,


        /// <summary>
        /// Uncommented codes keep the numbering scheme; each is a distinct value that must not be
        /// reused.
        /// </summary>
        TBL_STATUS_NO_HW_INFO = 0xEE000213,
        TBL_STATUS_HW_INFO_SIZE_MISMATCH = 0xEE000214,
        TBL_STATUS_IMAGE_INCOMPATIBLE = 0xEE000215,
        TBL_STATUS_NO_DEVICE_OPEN = 0xEE000216,
        TBL_STATUS_WRONG_RUNMODE = 0xEE000217,
            

        /// <value> 
        /// The device is restarting. A firmware download is no longer possible. 
        /// The API functions will fail until the device is again active.  
        /// </value>
        TBL_STATUS_DEVICE_IS_RESTARTING = 0xEE000220,



        //
        // Download Status Codes
        //


        /// <value> 
        /// No firmware download has been performed since this process started. 
        /// </value>
        TBL_STATUS_DOWNLOAD_IDLE = 0xEE000221,


        /// <value> 
        /// The firmware download has been started but not completed. 
        /// </value>
        TBL_STATUS_DOWNLOAD_IN_PROGRESS = 0xEE000222,


        /// <value> 
        /// The last firmware download was completed to 100%. 
        /// </value>
        TBL_STATUS_DOWNLOAD_FINISHED = 0xEE000223,


        /// <value> 
        /// The last firmware download has failed.
        /// </value>
        TBL_STATUS_DOWNLOAD_FAILED = 0xEE000224,


        /// <summary>
        /// Download failure details sit directly after the four download states.
        /// </summary>
        TBL_STATUS_DOWNLOAD_INVALID_STATE = 0xEE000225,

        TBL_STATUS_DOWNLOAD_TIMEOUT = 0xEE000226,

        TBL_STATUS_DOWNLOAD_PROTOCOL_ERR = 0xEE000227,

        //
        // HID related status codes
        //

        TBL_STATUS_HID_REPORT_TOO_SMALL = 0xEE000228,

        /// <summary>
        /// The HID-specific codes continue in the same 0xEE0002xx range.
        /// </summary>
        TBL_STATUS_HID_MSG_CODE_MISMATCH = 0xEE000229,

        /// <summary>
        /// The last code in the 0xEE0002xx range; new codes must not overlap the tunnelled range at
        /// 0xEE000F00.
        /// </summary>
        TBL_STATUS_HID_INFO_BLOCK_ID_MISMATCH = 0xEE00022A,

        //
        // Error codes that a tunneled from the device (HID bootloader / cc01ErrorResponse)
        // The variable device error code from the device is represented in the lower
        // 16 bit. These error codes shall not use the same code range as the TBL_STATUS
        // values above.
        //

        TBL_STATUS_HID_ERROR_RESPONSE = 0xEE000F00
    }
}

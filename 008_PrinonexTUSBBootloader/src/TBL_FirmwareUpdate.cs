using System;
using System.Text;


namespace Prinonex.TUSBBootloader
{
    /// <summary>
    /// The TBL_FirmwareUpdate class contains API functions used for firmware update operations.
    /// All methods are static.
    /// </summary>
    public class TBL_FirmwareUpdate
    {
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
        /// <param name="firmwareFile">There must be a firmware image loaded before any firmware download is started.</param>
        /// <param name="flags">Additional flags used for the load firmware image operation</param>
        public static void LoadFirmwareImageFromFile(String firmwareFile, TBL_Flags flags)
        {
            // The DLL reads the file itself, so a relative path is resolved against the process
            // working directory.
            TBL_Status Result = ApiWrapper.Instance.TBL_LoadFirmwareImageFromFile.Call(firmwareFile, flags);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_LoadFirmwareImageFromFile failed, status = 0x{0:X}", Result));
            }
        }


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
        /// <param name="firmwareBuffer">There must be a firmware image loaded before any firmware download is started</param>
        /// <param name="flags">Additional flags used for the load firmware image operation</param>
        public static void LoadFirmwareImageFromBuffer(Byte[] firmwareBuffer, TBL_Flags flags)
        {
            // Checked here because a null array would reach the native side as a null pointer with
            // a length.
            if (firmwareBuffer == null)
            {
                throw new ArgumentNullException("firmwareBuffer", "firmwareBuffer can not be null");
            }

            // The size passed is the whole array, so the buffer must contain exactly the image
            // with nothing after it.
            TBL_Status Result = ApiWrapper.Instance.TBL_LoadFirmwareImageFromBuffer.Call(firmwareBuffer, (UInt32)firmwareBuffer.Length, flags);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_LoadFirmwareImageFromBuffer failed, status = 0x{0:X}", Result));
            }
        }


        /// <summary>
        /// Discards the firmware image that is stored in memory.
        /// The function fails if a download is currently in progress. The function always fails
        /// if no firmware image has been loaded.
        /// </summary>
        public static void UnloadFirmwareImage()
        {
            // Throws when no image is loaded, so callers who only want to clear the image must be
            // ready for that.
            TBL_Status Result = ApiWrapper.Instance.TBL_UnloadFirmwareImage.Call();

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_UnloadFirmwareImage failed, status = 0x{0:X}", Result));
            }
        }



        /// <summary>
        /// Start an extended firmware download operation to update firmware with support to specifiy the target memory type.
        /// There must be an image loaded before this function is called.
        /// The target parameter may be used to specify the target memory type: 
        /// with the THID Bootloader 1.x series this is always 0 to download. 
        /// a new firmware image. The actual type of the target image is defined
        /// in the firmware configuration file. The THID Bootloader 2.x series
        /// can also receive ROM, EEPROM, and data flash images. In this case the 
        /// target must be set to the target memory type code that is expected by the
        /// target device. With this version only ROM and EEPROM are supported.
        /// TBL_MemoryType_Rom = 1, TBL_MemoryType_EEPROM = 5
        /// This function starts a separate thread for the download operation and
        /// returns immediately. Use TBL_GetDownloadStatus to poll the thread's status.
        /// </summary>
        /// <param name="target">target memory type</param>
        /// <param name="flags">Specifies combination of access method and boot method.</param>
        public static void StartDownloadEx(UInt32 target, TBL_Flags flags)
        {
            // The call returns once the download thread has started; success here does not mean
            // the download finished.
            TBL_Status Result = ApiWrapper.Instance.TBL_StartDownloadEx.Call(target, flags);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_StartDownloadEx failed, status = 0x{0:X}", Result));
            }
        }


        /// <summary>
        /// Starts a firmware download operation to update firmware.
        /// There must be an image loaded before this function is called.
        /// </summary>
        /// <param name="flags">Specifies combination of access method and boot method.</param>
        public static void StartDownload(TBL_Flags flags)
        {
            // Target 0 selects the default firmware download, as with the 1.x bootloader.
            StartDownloadEx(0, flags);
        }


        /// <summary>
        /// Return status information about the current firmware download operation.
        /// Applications may poll this function periodically to track the status of a download operation.
        /// It is not necessary to poll this function once after the operation is finished, i.e. after this
        /// function returns TBL_DOWNLOAD_FINISHED or TBL_DOWNLOAD_FAILED.
        /// </summary>
        /// <param name="bytesDownloaded">This value is set to indicate the number of bytes that have been downloaded to the device.</param>
        /// <param name="totalBytes">This value is set to indicate the total size of the firmware image that is being
        /// downloaded to the device.</param>
        /// <returns>The current status of the download operation (TBL_DownloadState).</returns>
        public static TBL_DownloadState GetDownloadStatus(out UInt32 bytesDownloaded, out UInt32 totalBytes)
        {
            // Here the status code is the result, so it is mapped instead of being checked for
            // success.
            TBL_Status Result = ApiWrapper.Instance.TBL_GetDownloadStatus.Call(out bytesDownloaded, out totalBytes);

            switch (Result)
            {
                case TBL_Status.TBL_STATUS_DOWNLOAD_IDLE:
                    return TBL_DownloadState.DownloadStateIdle;
                case TBL_Status.TBL_STATUS_DOWNLOAD_IN_PROGRESS:
                    return TBL_DownloadState.DownloadStateInProgress;
                case TBL_Status.TBL_STATUS_DOWNLOAD_FINISHED:
                    return TBL_DownloadState.DownloadStateFinished;
                // Any unexpected status, including a general error such as no device open, is
                // reported as Failed instead of throwing; the counters are then whatever the
                // native side wrote.
                default:
                case TBL_Status.TBL_STATUS_DOWNLOAD_FAILED:
                    return TBL_DownloadState.DownloadStateFailed;
            }
        }




        /// <summary>
        /// Obtains integer valued information about a hardware descriptor or firmware descriptor 
        /// in the currently loaded firmware image. The required descriptor must be stored in the 
        /// currently  loaded firmware image. If the descriptor is not available or no firmware image
        /// is loaded the function fails.
        /// </summary>
        /// <param name="infoType">Specifies the attribute to return.</param>
        /// <returns>Requested information.</returns>
        public static UInt32 GetImageInfoInteger(TBL_InfoType infoType)
        {
            // Initialised for clarity only; an out argument is always assigned by the call.
            UInt32 IntegerValue = 0;

            TBL_Status Result = ApiWrapper.Instance.TBL_GetImageInfoInteger.Call(infoType, out IntegerValue);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_GetImageInfoInteger failed, status = 0x{0:X}", Result));
            }

            return IntegerValue;
        }



        /// <summary>
        /// Obtains unformatted information (i.e. unformatted C string as in the descriptor)
        /// that is contained in hardware or/and firmware descriptors. The required descriptor must be stored
        /// in the currently loaded firmware image. If the descriptor is not available or no firmware image
        /// is loaded the function fails.
        /// </summary>
        /// <param name="infoType">Specifies the attribute to return.</param>
        /// <returns>Requested information.</returns>
        public static String GetImageInfoString(TBL_InfoType infoType)
        {
            // Same 1024-character limit as GetDeviceInfoString.
            const UInt32 MAX_CHAR = 1024;

            StringBuilder InfoString = new StringBuilder((int)MAX_CHAR);

            TBL_Status Result = ApiWrapper.Instance.TBL_GetImageInfoString.Call(infoType, InfoString, MAX_CHAR);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_GetImageInfoString failed, status = 0x{0:X}", Result));
            }
            
            return InfoString.ToString();
        }


    }
}

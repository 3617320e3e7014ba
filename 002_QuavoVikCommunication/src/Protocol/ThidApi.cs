/*
 * Wraps the native HID library calls and turns every non-success status into an ApiException,
 * except CloseDevice, whose status is ignored. The static constructor checks the DLL API version
 * and enables the vendor/product filter from the application settings. It runs before the first
 * member is used, so enumeration only sees matching devices, and a failure there surfaces as a
 * TypeInitializationException.
 */
using DRASATIA.THidApi.library;
using QuavoVik.Communication.Properties;

namespace QuavoVik.Communication.Protocol
{
    internal static class ThidApi
    {
        static ThidApi()
        {
            ThidApiWrapper.Instance.CheckDllApiVersion();
            EnableFilter(Settings.Default.ApplicationVid, Settings.Default.ApplicationPid);
        }

        public static void EnableFilter(ushort usbVendorId, ushort usbProductId)
        {
            THidApiStatus status = ThidApiWrapper.Instance.THID_API_EnableFilter.Call(usbVendorId, usbProductId);
            if (status != THidApiStatus.SUCCESS)
            {
                throw new ApiException(status, "THID_API_EnableFilter failed");
            }
        }

        public static void EnumerateDevices()
        {
            THidApiStatus status = ThidApiWrapper.Instance.THID_API_EnumerateDevices.Call();
            if (status != THidApiStatus.SUCCESS)
            {
                throw new ApiException(status, "THID_API_EnumerateDevices failed");
            }
        }

        public static int GetDeviceCount()
        {
            // The native count is cast to int so callers can compare it with a device index.
            return (int)ThidApiWrapper.Instance.THID_API_GetDeviceCount.Call();
        }

        public static uint OpenDeviceByIndex(uint index)
        {
            uint deviceHandle;
            THidApiStatus status = ThidApiWrapper.Instance.THID_API_OpenDeviceByIndex.Call(index, out deviceHandle);
            if (status != THidApiStatus.SUCCESS)
            {
                throw new ApiException(status, "THID_API_OpenDeviceByIndex() failed");
            }

            return deviceHandle;
        }

        public static void CloseDevice(uint deviceHandle)
        {
            ThidApiWrapper.Instance.THID_API_CloseDevice.Call(deviceHandle);
        }

        public static void FlushInputReportQueue(uint deviceHandle)
        {
            THidApiStatus status = ThidApiWrapper.Instance.THID_API_FlushInputReportQueue.Call(deviceHandle);
            if (status != THidApiStatus.SUCCESS)
            {
                throw new ApiException(status, "THID_API_FlushInputReportQueue() failed. ErrorCode: " + status);
            }
        }

        public static void WriteHidReport(uint deviceHandle, byte[] hidReport, uint hidReportSize)
        {
            THidApiStatus status = ThidApiWrapper.Instance.THID_API_WriteHidReport.Call(deviceHandle, hidReport,
                hidReportSize);
            if (status != THidApiStatus.SUCCESS)
            {
                throw new ApiException(status, "THID_API_WriteHidReport() failed. ErrorCode: " + status);
            }
        }

        /// <summary>
        /// Returns the number of bytes actually read, which can be fewer than hidReportBufferSize.
        /// </summary>
        public static uint ReadHidReport(uint deviceHandle, byte[] hidReport, uint hidReportBufferSize, uint readTimeoutMilliseconds)
        {
            uint hidReportSize;
            THidApiStatus status = ThidApiWrapper.Instance.THID_API_ReadHidReport.Call(deviceHandle, hidReport,
                hidReportBufferSize, out hidReportSize,
                readTimeoutMilliseconds);
            if (status != THidApiStatus.SUCCESS)
            {
                throw new ApiException(status, "THID_API_ReadHidReport() failed. ErrorCode: " + status);
            }

            return hidReportSize;
        }
    }
}

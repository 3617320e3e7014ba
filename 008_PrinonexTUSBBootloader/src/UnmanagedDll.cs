/*
 * Creates the wrapper singleton up front, so DLL loading and the API version check happen at a
 * chosen moment rather than on the first device call.
 */
using System;

namespace Prinonex.TUSBBootloader
{
    public static class UnmanagedDll
    {
        public static void Initialize()
        {
            // Create the Api Wrapper load the drivers DLLs
            ApiWrapper.GetInstance();
        }

        public static void Initialize(string dllPathAndName32, string dllPathAndName64)
        {
            // Set before the wrapper is first created, because its delegate fields read DllName
            // during construction; once an instance exists these values are no longer used.
            ApiWrapper.DllPathAndName32 = dllPathAndName32;
            ApiWrapper.DllPathAndName64 = dllPathAndName64;

            // Create the Api Wrapper load the drivers DLLs
            ApiWrapper.GetInstance();
        }

        public static void SendResetCmdToUsbDevice(UInt16 usbVid, UInt16 usbPid, TBL_Flags flags)
        {
            TBL_Status Result = ApiWrapper.Instance.TBL_SendResetCmdToUsbDevice.Call(usbVid, usbPid, flags);

            if (Result != TBL_Status.TBL_STATUS_SUCCESS)
            {
                throw new TBL_ApiException(Result,
                    String.Format("TBL_SendResetCmdToUsbDevice failed, status = 0x{0:X}", Result));
            }
        }

    }
}

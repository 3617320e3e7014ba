using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Prinonex.THidApi;

namespace DRASATIA.THidApi.library
{
  /// <summary>
  /// Defines the API wrapper class for the THID API library.
  /// </summary>
  public class ThidApiWrapper
   {
   #region members

      /// <summary>
      /// Major version number of the library that this declaration file is associated with.
      /// </summary>
      private const uint THID_API_VERSION_MJ = 1;

      /// <summary>
      /// Minor version number of the library that this declaration file is associated with.
      /// </summary>
      private const uint THID_API_VERSION_MN = 0;


      /// <summary>
      /// Calling convention of DLL interface functions.
      /// </summary>
      private const CallingConvention DllCallConvention = CallingConvention.StdCall;

      /// <summary>
      /// The dll name of THID_API 
      /// </summary>
      private static string mDllName32 = "thid_api.dll";
      /// <summary>
      /// Only one of the two names is used per process, picked by DllName from the process bitness;
      /// a 32-bit process cannot load a 64-bit DLL and the reverse.
      /// </summary>
      private static string mDllName64 = "thid_api_x64.dll";
      /// <summary>
      /// Constructs an self instance 
      /// </summary>
      private static ThidApiWrapper mApiWrapper = null;

      #endregion

      #region DLL function definitions
      /// <summary>
      /// The delegate for Dll function THID_API_GetApiVersion.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate uint THID_API_GetApiVersionDelegate();

      /// <summary>
      /// The delegate for Dll function THID_API_CheckApiVersion.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate int THID_API_CheckApiVersionDelegate( uint majorVersion, uint minorVersion );

      /// <summary>
      /// The delegate for Dll function THID_API_EnableFilter.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_EnableFilterDelegate( ushort usbVendorId, ushort usbProductId );

      /// <summary>
      /// The delegate for Dll function THID_API_DisableFilter.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_DisableFilterDelegate( ushort usbVendorId, ushort usbProductId );

      /// <summary>
      /// The delegate for Dll function THID_API_RegisterPnpNotification.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_RegisterPnpNotificationDelegate( IntPtr deviceArrivalEvent, IntPtr deviceRemovedEvent, IntPtr windowHandle, uint windowMsgCode, uint flags );

      /// <summary>
      /// The delegate for Dll function THID_API_UnregisterPnpNotification.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate void THID_API_UnregisterPnpNotificationDelegate();

      /// <summary>
      /// The delegate for Dll function THID_API_EnumerateDevices.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_EnumerateDevicesDelegate();

      /// <summary>
      /// The delegate for Dll function THID_API_GetDeviceCount.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate uint THID_API_GetDeviceCountDelegate();

      /// <summary>
      /// The delegate for Dll function THID_API_OpenDeviceByIndex.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_OpenDeviceByIndexDelegate( uint deviceIndex, out uint deviceHandle );

      /// <summary>
      /// The delegate for Dll function THID_API_CloseDevice.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_CloseDeviceDelegate( uint deviceHandle );

      /// <summary>
      /// The delegate for Dll function THID_API_GetDeviceUsbIDs.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_GetDeviceUsbIDsDelegate( uint deviceHandle, out ushort usbVendorId, out ushort usbProductId );

      /// <summary>
      /// The delegate for Dll function THID_API_GetDeviceUsbStrings.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_GetDeviceUsbStringsDelegate( uint deviceHandle, [MarshalAs( UnmanagedType.LPWStr )] StringBuilder usbVendorString, uint usbVendorStringMaxChars, [MarshalAs( UnmanagedType.LPWStr )] StringBuilder usbProductString, uint usbProductStringMaxChars, [MarshalAs( UnmanagedType.LPWStr )] StringBuilder serialNumberString, uint serialNumberStringMaxChars );

      /// <summary>
      /// The delegate for Dll function THID_API_GetReportSize.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_GetReportSizeDelegate( uint deviceHandle, out uint inputReportSize, out uint outputReportSize );

      /// <summary>
      /// The delegate for Dll function THID_API_GetInputReportBufferCount.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_GetInputReportBufferCountDelegate( uint deviceHandle, out uint bufferCount );

      /// <summary>
      /// The delegate for Dll function THID_API_SetInputReportBufferCount.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_SetInputReportBufferCountDelegate( uint deviceHandle, uint bufferCount );

      /// <summary>
      /// The delegate for Dll function THID_API_FlushInputReportQueue.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_FlushInputReportQueueDelegate( uint deviceHandle );

      /// <summary>
      /// The delegate for Dll function THID_API_ReadHidReport.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_ReadHidReportDelegate( uint deviceHandle, byte[] hidReport, uint hidReportBufferSize, out uint hidReportBytesReturned, uint readTimeoutMilliseconds );

      /// <summary>
      /// The delegate for Dll function THID_API_WriteHidReport.
      /// </summary>
      [UnmanagedFunctionPointer( DllCallConvention )]
      public delegate THidApiStatus THID_API_WriteHidReportDelegate( uint deviceHandle, byte[] hidReport, uint hidReportSize );
      #endregion

      #region API wrapper

      #region DLL function members

      /// <summary>
      /// The member object for Dll function THID_API_GetApiVersion.
      /// </summary>
      public DllFunctionDelegate<THID_API_GetApiVersionDelegate> THID_API_GetApiVersion = new DllFunctionDelegate<THID_API_GetApiVersionDelegate>( DllName, "THID_API_GetApiVersion" );

      /// <summary>
      /// The member object for Dll function THID_API_CheckApiVersion.
      /// </summary>
      public DllFunctionDelegate<THID_API_CheckApiVersionDelegate> THID_API_CheckApiVersion = new DllFunctionDelegate<THID_API_CheckApiVersionDelegate>( DllName, "THID_API_CheckApiVersion" );

      /// <summary>
      /// The member object for Dll function THID_API_EnableFilter.
      /// </summary>
      public DllFunctionDelegate<THID_API_EnableFilterDelegate> THID_API_EnableFilter = new DllFunctionDelegate<THID_API_EnableFilterDelegate>( DllName, "THID_API_EnableFilter" );

      /// <summary>
      /// The member object for Dll function THID_API_DisableFilter.
      /// </summary>
      public DllFunctionDelegate<THID_API_DisableFilterDelegate> THID_API_DisableFilter = new DllFunctionDelegate<THID_API_DisableFilterDelegate>( DllName, "THID_API_DisableFilter" );

      /// <summary>
      /// The member object for Dll function THID_API_RegisterPnpNotification.
      /// </summary>
      public DllFunctionDelegate<THID_API_RegisterPnpNotificationDelegate> THID_API_RegisterPnpNotification = new DllFunctionDelegate<THID_API_RegisterPnpNotificationDelegate>( DllName, "THID_API_RegisterPnpNotification" );

      /// <summary>
      /// The member object for Dll function THID_API_UnregisterPnpNotification.
      /// </summary>
      public DllFunctionDelegate<THID_API_UnregisterPnpNotificationDelegate> THID_API_UnregisterPnpNotification = new DllFunctionDelegate<THID_API_UnregisterPnpNotificationDelegate>( DllName, "THID_API_UnregisterPnpNotification" );

      /// <summary>
      /// The member object for Dll function THID_API_EnumerateDevices.
      /// </summary>
      public DllFunctionDelegate<THID_API_EnumerateDevicesDelegate> THID_API_EnumerateDevices = new DllFunctionDelegate<THID_API_EnumerateDevicesDelegate>( DllName, "THID_API_EnumerateDevices" );

      /// <summary>
      /// The member object for Dll function THID_API_GetDeviceCount.
      /// </summary>
      public DllFunctionDelegate<THID_API_GetDeviceCountDelegate> THID_API_GetDeviceCount = new DllFunctionDelegate<THID_API_GetDeviceCountDelegate>( DllName, "THID_API_GetDeviceCount" );

      /// <summary>
      /// The member object for Dll function THID_API_OpenDeviceByIndex.
      /// </summary>
      public DllFunctionDelegate<THID_API_OpenDeviceByIndexDelegate> THID_API_OpenDeviceByIndex = new DllFunctionDelegate<THID_API_OpenDeviceByIndexDelegate>( DllName, "THID_API_OpenDeviceByIndex" );

      /// <summary>
      /// The member object for Dll function THID_API_CloseDevice.
      /// </summary>
      public DllFunctionDelegate<THID_API_CloseDeviceDelegate> THID_API_CloseDevice = new DllFunctionDelegate<THID_API_CloseDeviceDelegate>( DllName, "THID_API_CloseDevice" );

      /// <summary>
      /// The member object for Dll function THID_API_GetDeviceUsbIDs.
      /// </summary>
      public DllFunctionDelegate<THID_API_GetDeviceUsbIDsDelegate> THID_API_GetDeviceUsbIDs = new DllFunctionDelegate<THID_API_GetDeviceUsbIDsDelegate>( DllName, "THID_API_GetDeviceUsbIDs" );

      /// <summary>
      /// The member object for Dll function THID_API_GetDeviceUsbStrings.
      /// </summary>
      public DllFunctionDelegate<THID_API_GetDeviceUsbStringsDelegate> THID_API_GetDeviceUsbStrings = new DllFunctionDelegate<THID_API_GetDeviceUsbStringsDelegate>( DllName, "THID_API_GetDeviceUsbStrings" );

      /// <summary>
      /// The member object for Dll function THID_API_GetReportSize.
      /// </summary>
      public DllFunctionDelegate<THID_API_GetReportSizeDelegate> THID_API_GetReportSize = new DllFunctionDelegate<THID_API_GetReportSizeDelegate>( DllName, "THID_API_GetReportSize" );

      /// <summary>
      /// The member object for Dll function THID_API_GetInputReportBufferCount.
      /// </summary>
      public DllFunctionDelegate<THID_API_GetInputReportBufferCountDelegate> THID_API_GetInputReportBufferCount = new DllFunctionDelegate<THID_API_GetInputReportBufferCountDelegate>( DllName, "THID_API_GetInputReportBufferCount" );

      /// <summary>
      /// The member object for Dll function THID_API_SetInputReportBufferCount.
      /// </summary>
      public DllFunctionDelegate<THID_API_SetInputReportBufferCountDelegate> THID_API_SetInputReportBufferCount = new DllFunctionDelegate<THID_API_SetInputReportBufferCountDelegate>( DllName, "THID_API_SetInputReportBufferCount" );

      /// <summary>
      /// The member object for Dll function THID_API_FlushInputReportQueue.
      /// </summary>
      public DllFunctionDelegate<THID_API_FlushInputReportQueueDelegate> THID_API_FlushInputReportQueue = new DllFunctionDelegate<THID_API_FlushInputReportQueueDelegate>( DllName, "THID_API_FlushInputReportQueue" );

      /// <summary>
      /// The member object for Dll function THID_API_ReadHidReport.
      /// </summary>
      public DllFunctionDelegate<THID_API_ReadHidReportDelegate> THID_API_ReadHidReport = new DllFunctionDelegate<THID_API_ReadHidReportDelegate>( DllName, "THID_API_ReadHidReport" );

      /// <summary>
      /// The member object for Dll function THID_API_WriteHidReport.
      /// </summary>
      public DllFunctionDelegate<THID_API_WriteHidReportDelegate> THID_API_WriteHidReport = new DllFunctionDelegate<THID_API_WriteHidReportDelegate>( DllName, "THID_API_WriteHidReport" );



      #endregion

      #region properties

      /// <summary>
      /// The full path and file name of the THID_API dynamic link library.
      /// </summary>
      public static string DllName
      {
         // Read when each DllFunctionDelegate field is initialised, so the names must be set
         // before the first instance is created; later changes have no effect on the loaded
         // functions.
         get
         {
            // The process bitness, not the operating system, decides which build is loaded,
            // because LoadLibrary fails for a DLL whose bitness differs from the process.
            if ( !Is64BitProcess )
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
      /// Full path and file name of the THID_API dynamic link library for 32bit.
      /// </summary>
      public static string DllPathAndName32
      {
         get
         {
            return mDllName32;
         }
         // Takes effect only if set before GetInstance first runs; the singleton keeps the
         // functions it loaded at creation.
         set
         {
            mDllName32 = value;
         }
      }


      /// <summary>
      /// Full path and file name of the THID_API dynamic link library for 64 bit.
      /// </summary>
      public static string DllPathAndName64
      {
         get
         {
            return mDllName64;
         }
         // Same rule as the 32-bit setter: it must be set before the first GetInstance call.
         set
         {
            mDllName64 = value;
         }
      }


      /// <summary>
      /// True if the process is running in 64bit mode.
      /// </summary>
      public static bool Is64BitProcess
      {
         // Pointer size is 4 bytes in a 32-bit process and 8 in a 64-bit one, so anything larger
         // than 4 counts as 64-bit.
         get
         {
            // IntPtr.Size == 4: 32 bit process
            // IntPtr.Size == 8: 64 bit process
            return ( IntPtr.Size > 4 );
         }
      }

      #endregion

      #region methods

      /// <summary>
      /// Checks the API version of the driver DLL.
      /// </summary>
      /// <remarks>Throws a DLLVersionMismatchException if the DLL version numbers do not match
      /// that those of the API wrapper.</remarks>
      public void CheckDllApiVersion()
       {
         // check API version of the driver DLL
         if ( THID_API_CheckApiVersion.Call( THID_API_VERSION_MJ, THID_API_VERSION_MN ) == 0 ) // check whether the DLL version numbers match those of the API wrapper
          {
            // get DLL API version
            uint version = THID_API_GetApiVersion.Call();
            // The DLL packs its version into one 32-bit value with the major number in the high 16
            // bits, for example 0x00010002 gives major 1.
            uint actualMajor = ( version & 0xFFFF0000 ) >> 16;
            // The low 16 bits hold the minor number, for example 0x00010002 gives minor 2.
            uint actualMinor = ( version & 0x0000FFFF );
            // The version is only decoded on failure, to build a message that names both the found
            // and the expected version.
            string message = String.Format( "API version {0}.{1} of the '{2}' DLL is not compatible with the expected API version {3}.{4}.",
                                            actualMajor,
                                            actualMinor,
                                            DllName,
                                            THID_API_VERSION_MJ,
                                            THID_API_VERSION_MN );
            // The message is traced before throwing so the mismatch is logged even if a caller
            // catches the exception.
            Trace.TraceError( message );
            // trow an exception if the version does not match
            throw new DLLVersionMismatchException( actualMajor, actualMinor, THID_API_VERSION_MJ, THID_API_VERSION_MN, message );
         }
      }

      #endregion

      #region Factory
      /// <summary>
      /// Returns an singleton object of this class
      /// </summary>
      /// <returns></returns>
      public static ThidApiWrapper GetInstance()
       {
         // There is no locking here, so two threads calling this at the same time can each create
         // an instance and load the functions twice.
         if ( mApiWrapper == null )
          {
            // Constructing the instance loads every DLL function through the field initialisers; a
            // missing DLL or export makes this throw before the version check runs.
            ThidApiWrapper apiWrapper = new ThidApiWrapper();
            // Stored only once the check passes, so after a failed check the next GetInstance call
            // checks again.
            apiWrapper.CheckDllApiVersion();
            mApiWrapper = apiWrapper;
         }
         return mApiWrapper;
      }
      #endregion

      #region Instance
      /// <summary>
      /// Shorthand for GetInstance, so reading this property can load the DLL and throw the same
      /// exceptions.
      /// </summary>
      public static ThidApiWrapper Instance
      {
         get { return GetInstance(); }
      }
      #endregion

      #endregion
   }
}

using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ComponentModel;

namespace DRASATIA.THidApi.library
{
   /// <summary>
   /// Exception class for all errors of this wrapper unit.
   /// </summary>
   public class DllFunctionDelegateException : Win32Exception
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public DllFunctionDelegateException()
         : base()
      {
      }

      /// <summary>
      /// Constructor with specific error code.
      /// </summary>
      /// <param name="error"></param>
      public DllFunctionDelegateException(int error)
         : base(error)
      {
      }

      /// <summary>
      /// Constructor with specific message.
      /// </summary>
      /// <param name="message"></param>
      public DllFunctionDelegateException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// Constructor with specific error code and message.
      /// </summary>
      /// <param name="error"></param>
      /// <param name="message"></param>
      public DllFunctionDelegateException(int error, string message)
         : base(error, message)
      {
      }

      /// <summary>
      /// Constructor with specific message and inner exception.
      /// </summary>
      /// <param name="message"></param>
      /// <param name="innerException"></param>
      public DllFunctionDelegateException(string message, System.Exception innerException)
         : base(message, innerException)
      {
      }
   } // DllFunctionDelegateException


   /// <summary>
   /// Loads the address of function from the specfied dll.
   /// </summary>
   static class DllFunctionLoader
   {
      #region Kernel32.dll import definitions

      /// <summary>
      /// LoadLibrary function.
      /// </summary>
      [DllImport("Kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
      private static extern System.IntPtr LoadLibrary(string path);

      /// <summary>
      /// GetProcAddress function.
      /// </summary>
      [DllImport("Kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
      private static extern IntPtr GetProcAddress(IntPtr hModule, String procName);

      #endregion

      #region public members

      /// <summary>
      /// Loads function from given dll file and converts it to delegate object.
      /// </summary>
      /// <param name="dllPathAndName">The full path and name of the Dll file.</param>
      /// <param name="functionName">The name of the function that should be loaded.</param>
      /// <returns>Returns a delegate that points to the specified function.</returns>
      /// <remarks>Throws an exception if LoadLibrary or GetProcAddress fail. Call GetLastError to get the 
      /// Windows error code for LoadLibrary and GetProcAddress.</remarks>
      public static System.Delegate LoadFunction<T>(string dllPathAndName, string functionName)
      {
         // status holds the value of GetLastWin32Error, which is only meaningful right after the
         // failed call because SetLastError is true.
         int status = 0;

         // LoadLibrary is called once for each function, so every function loads the same DLL
         // again; the handle is never freed, which keeps the DLL mapped for the life of the
         // process.
         IntPtr dllHandle = LoadLibrary(dllPathAndName);
         if (IntPtr.Zero == dllHandle)
         {
            // Read straight after the failing call so no other call in between overwrites the last
            // error.
            status = Marshal.GetLastWin32Error();

            Trace.TraceError("LoadLibrary '{0}' failed, status = 0x{1:X8}", dllPathAndName, status);

            // The Win32 code is passed on, so callers can read it from NativeErrorCode.
            throw new DllFunctionDelegateException(status, string.Format("Unable to load DLL '{0}'.", dllPathAndName));

         }
         else
         {

            // Export names must match exactly, including any decoration the DLL uses; any mismatch
            // returns zero.
            IntPtr functionAddr = GetProcAddress(dllHandle, functionName);
            if (IntPtr.Zero == functionAddr)
            {
               status = Marshal.GetLastWin32Error();

               Trace.TraceError("GetProcAddress '{0}' failed, status = 0x{1:X8}", functionName, status);

               throw new DllFunctionDelegateException(status, string.Format("Failed to load function '{0}' from DLL '{1}'.", functionName, dllPathAndName));
            }
            else
            {
               // typeof(T) must be a non-generic delegate type, or GetDelegateForFunctionPointer
               // throws.
               return System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(functionAddr, typeof(T));
            }
         }
      }

      #endregion
   } // DllFunctionLoader


   /// <summary>
   /// Encapsulates creation of a delegate object.
   /// </summary>
   public class DllFunctionDelegate<T> where T : class
   {
      #region private members

      /// <summary>
      /// The delegate object for an unmanaged function.
      /// </summary>
      private T mFunctionDelegate = null;

      /// <summary>
      /// Loads specified function from given dll file and converts it to a delegate object.
      /// </summary>
      /// <param name="dllPathAndName">The full path and name of the Dll file.</param>
      /// <param name="functionName">The name of the function that should be loaded.</param>
      private void LoadFunction(string dllPathAndName, string functionName)
      {
         // load function
         System.Delegate dynamicDelegate = DllFunctionLoader.LoadFunction<T>(dllPathAndName, functionName);
         // convert to delegate
         mFunctionDelegate = dynamicDelegate as T;

         // A null here means T is not the delegate type that was created;
         // mFunctionDelegate.GetType() below is then called on null and throws
         // NullReferenceException instead of the intended cast error.
         if (mFunctionDelegate == null)
         {
            // throw exception
            Trace.TraceError("Can not convert {0} to {1}", dynamicDelegate.GetType(), mFunctionDelegate.GetType());
            throw new InvalidCastException(string.Format("Can not convert {0} to {1}.", dynamicDelegate.GetType(), mFunctionDelegate.GetType()));
         }
      }

      #endregion

      #region public members

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="dllName">The Dll file name.</param>
      /// <param name="functionName">The function name.</param>
      /// <remarks>Throws an exception if the function cannot be loaded.</remarks>
      public DllFunctionDelegate(string dllName, string functionName)
      {
         // load the Dll function
         LoadFunction(dllName, functionName);
      }

      /// <summary>
      /// Returns the delegate object.
      /// </summary>
      public T Call
      {
         // Returns the loaded delegate, so callers invoke it as Call(...); it is never null once
         // the constructor has succeeded.
         get
         {
            return mFunctionDelegate;
         }
      }

      #endregion
   } // DllFunctionDelegate



   /// <summary>
   /// Exception type for DLL version errors.
   /// </summary>
   public class DLLVersionMismatchException : Exception
   {
      #region members

      /// <summary>
      /// Major version number of the THID_API DLL.
      /// </summary>
      private uint mDLLMajorVersion;

      /// <summary>
      /// Minor version number of the THID_API DLL.
      /// </summary>
      private uint mDLLMinorVersion;

      /// <summary>
      /// Expected major version number.
      /// </summary>
      private uint mAPIWrapperMajorVersion;

      /// <summary>
      /// Expected minor version number.
      /// </summary>
      private uint mAPIWrapperMinorVersion;
      #endregion

      #region methods

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="DLLMajor">Major version number of the THID_API DLL.</param>
      /// <param name="DLLMinor">Minor version number of the THID_API DLL.</param>
      /// <param name="APIWrapperMajor">Expected major version number.</param>
      /// <param name="APIWrapperMinor">Expected minor version number.</param>
      /// <param name="message">The exception message.</param>
      public DLLVersionMismatchException(uint DLLMajor, uint DLLMinor, uint APIWrapperMajor, uint APIWrapperMinor, string message)
         : base(message)
      {
         // save version numbers
         mDLLMajorVersion = DLLMajor;
         // Kept separate from the message so callers can compare the versions without parsing
         // text.
         mDLLMinorVersion = DLLMinor;
         mAPIWrapperMajorVersion = APIWrapperMajor;
         mAPIWrapperMinorVersion = APIWrapperMinor;
      }

      /// <summary>
      /// Gets the major version number of the THID_API DLL.
      /// </summary>
      public uint DLLMajorVersion
      {
         get
         {
            return mDLLMajorVersion;
         }
      }

      /// <summary>
      /// Gets the minor version number of the THID_API DLL.
      /// </summary>
      public uint DLLMinorVersion
      {
         get
         {
            return mDLLMinorVersion;
         }
      }

      /// <summary>
      /// Gets the expected major version number.
      /// </summary>
      public uint APIWrapperMajorVersion
      {
         get
         {
            return mAPIWrapperMajorVersion;
         }
      }

      /// <summary>
      /// Gets the expected minor version number.
      /// </summary>
      public uint APIWrapperMinorVersion
      {
         get
         {
            return mAPIWrapperMinorVersion;
         }
      }
      #endregion
   }


   /// <summary>
   /// This classe is a helper class for initializing API wrapper
   /// </summary>
   public static class UnmanagedDll
   {
      /// <summary>
      /// Loads the DLL with the current names and checks its version; calling again after success
      /// does nothing.
      /// </summary>
      public static void Initialize()
      {
         ThidApiWrapper.GetInstance();
      }

      /// <summary>
      /// The names only apply if this call comes before any other access to the wrapper, because
      /// the singleton is created once.
      /// </summary>
      public static void Initialize( string dllPathAndName32, string dllPathAndName64 )
      {
         // use costom driver file name
         ThidApiWrapper.DllPathAndName32 = dllPathAndName32;
         // Both names are set even though only the one matching the process bitness is used.
         ThidApiWrapper.DllPathAndName64 = dllPathAndName64;
         ThidApiWrapper.GetInstance();
      }
   }
}

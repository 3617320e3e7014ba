/*
 * Resolves a named export of an unmanaged library into a managed delegate of a requested type
 * through the Windows LoadLibrary and GetProcAddress calls; each failing step traces the error
 * code and throws DllFunctionDelegateException carrying it.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Prinonex.TUSBBootloader
{
    static class DllFunctionLoader
    {
        /// <summary>
        /// SetLastError keeps the Windows error code so Marshal.GetLastWin32Error can read it after
        /// a failed call.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true, EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("Kernel32.dll", SetLastError = true, EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);


        public static Delegate LoadFunction<T>(string dllPathAndName, string functionName)
        {
            int lastError = 0;

            IntPtr hDll = LoadLibrary(dllPathAndName);
            if (IntPtr.Zero == hDll)
            {
                lastError = Marshal.GetLastWin32Error();
                Trace.TraceError("LoadLibrary '{0}' failed, status = 0x{1:X8}", dllPathAndName, lastError);
                throw new DllFunctionDelegateException(lastError, String.Format("Unable to load DLL '{0}'.", dllPathAndName));
            }

            IntPtr hEntryPoint = GetProcAddress(hDll, functionName);
            if (IntPtr.Zero == hEntryPoint)
            {
                lastError = Marshal.GetLastWin32Error();
                Trace.TraceError("GetProcAddress '{0}' failed, status = 0x{1:X8}", functionName, lastError);
                throw new DllFunctionDelegateException(lastError, String.Format("Failed to load function '{0}' from DLL '{1}'.", functionName, dllPathAndName));

            }

            // T must be a delegate type whose signature and calling convention match the export;
            // the marshaller builds the delegate from the raw address.
            return Marshal.GetDelegateForFunctionPointer(hEntryPoint, typeof(T));
        }



    }
}

/*
 * Exception thrown when an unmanaged library or one of its exports cannot be loaded; deriving from
 * Win32Exception lets it carry the Windows error code read after the failed call.
 */
using System;
using System.ComponentModel;

namespace Prinonex.TUSBBootloader
{
    public class DllFunctionDelegateException : Win32Exception
    {
        public DllFunctionDelegateException()
        {
        }

        public DllFunctionDelegateException(int error) : base(error)
        {
        }

        public DllFunctionDelegateException(string message) : base(message)
        {
        }

        public DllFunctionDelegateException(int error, string message) : base(error, message)
        {
        }

        public DllFunctionDelegateException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

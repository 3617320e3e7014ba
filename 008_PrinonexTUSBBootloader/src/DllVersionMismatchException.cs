using System;

namespace Prinonex.TUSBBootloader
{
    /// <summary>
    /// Exception class that is thrown if the wrapper's and the DLL's API version doesn't match.
    /// </summary>
    public class DllVersionMismatchException : Exception
    {
        /// <summary>
        /// Both version pairs are kept so a caller can tell which side is older without parsing the
        /// message.
        /// </summary>
        private UInt32 mDLLMajorVersion;
        private UInt32 mDLLMinorVersion;
        private UInt32 mAPIWrapperMajorVersion;
        private UInt32 mAPIWrapperMinorVersion;

        /// <summary>
        /// The constructor for an DLLVersionMismatchException. This exception class presents 
        /// both the Dll's API version and the mismatched API version of the wrapper.
        /// </summary>
        /// <param name="DLLMajor">Major API version number of the loaded DLL</param>
        /// <param name="DLLMinor">Minor API version number of the loaded DLL</param>
        /// <param name="APIWrapperMajor">Major API version number of the API wrapper</param>
        /// <param name="APIWrapperMinor">Minor API version number of the API wrapper</param>
        /// <param name="message">string Message describing the API mismatch</param>
        public DllVersionMismatchException(UInt32 DLLMajor, UInt32 DLLMinor,
            UInt32 APIWrapperMajor, UInt32 APIWrapperMinor, string message)
            : base(message)
        {
            // Values are stored as already decoded major and minor parts, not as the packed 16/16
            // number used by the native check.
            mDLLMajorVersion = DLLMajor;
            mDLLMinorVersion = DLLMinor;

            // The wrapper version comes from the constants in ApiWrapper, currently 1.20.
            mAPIWrapperMajorVersion = APIWrapperMajor;
            mAPIWrapperMinorVersion = APIWrapperMinor;
        }

        /// <summary>
        /// Returns major API version number of the loaded DLL.
        /// </summary>
        public UInt32 DLLMajorVersion
        {
            get
            {
                // Taken from the loaded library through TBL_GetApiVersion.
                return mDLLMajorVersion;
            }
        }

        /// <summary>
        /// Returns minor API version number of the loaded DLL.
        /// </summary>
        public UInt32 DLLMinorVersion
        {
            get
            {
                return mDLLMinorVersion;
            }
        }

        /// <summary>
        /// Returns major API version number of the API wrapper.
        /// </summary>
        public UInt32 APIWrapperMajorVersion
        {
            get
            {
                // This is the version the wrapper was built against, not the one that was loaded.
                return mAPIWrapperMajorVersion;
            }
        }

        /// <summary>
        /// Returns minor API version number of the API wrapper.
        /// </summary>
        public UInt32 APIWrapperMinorVersion
        {
            get
            {
                return mAPIWrapperMinorVersion;
            }
        }
    }
}

using System;

namespace Prinonex.TUSBBootloader
{
    /// <summary>
    /// Exception class used for exceptions returned from the underlying DLL.
    /// API functions that return an error code other than TBL_STATUS_SUCCESS
    /// cause an exception to be thrown.
    /// </summary>
    public class TBL_ApiException : Exception
    {
        /// <summary>
        /// Holds the native status that caused the failure; it is only set by the constructors, so
        /// it never changes after creation.
        /// </summary>
        private TBL_Status mErrorCode;

        /// <summary>
        /// Constructor for an TbApiException. This constructor takes only the the underlying DLL's
        /// error code as a parameter.
        /// </summary>
        /// <param name="errorCode">The underlying DLL's error code</param>
        public TBL_ApiException(TBL_Status errorCode)
        {
            // No message is passed to the base class here, so Message falls back to the default
            // exception text; callers in this library always use the message overload instead.
            mErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor for an TbApiException
        /// </summary>
        /// <param name="errorCode">The underlying DLL's error code</param>
        /// <param name="message">An string that describes this error</param>
        public TBL_ApiException(TBL_Status errorCode, string message)
            : base(message)
        {
            mErrorCode = errorCode;
        }


        /// <summary>
        /// Constructor for an TbApiException
        /// </summary>
        /// <param name="errorCode">The underlying DLL's error code</param>
        /// <param name="message">An string that describes this error</param>
        /// <param name="inner">The inner exception that is wrapped by this TbApiException</param>
        public TBL_ApiException(TBL_Status errorCode, string message, Exception inner)
            : base(message, inner)
        {
            mErrorCode = errorCode;
        }

        /// <summary>
        /// Returns the underlying DLL's error code
        /// </summary>
        public TBL_Status ErrorCode
        {
            get
            {
                // Compare against TBL_Status values instead of parsing Message, since the message
                // text is only for display.
                return mErrorCode;
            }
        }
    }
}

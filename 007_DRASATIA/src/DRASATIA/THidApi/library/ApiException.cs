using System;

namespace DRASATIA.THidApi.library
{
  /// <summary>
  /// Exception type for THID API dotNET wrapper.
  /// </summary>
  public class ApiException : Exception
   {
      /// <summary>
      /// The THID_API error code.
      /// </summary>
      private THidApiStatus mErrorCode;

      /// <summary>
      /// ApiException constructor.
      /// </summary>
      /// <param name = "errorCode"></param>
      public ApiException(THidApiStatus errorCode)
       {
         // Each constructor stores the status so callers can tell THidApiStatus.FAILED from other
         // codes without parsing the message.
         mErrorCode = errorCode;
      }

      /// <summary>
      /// ApiException constructor.
      /// </summary>
      /// <param name = "errorCode"></param>
      /// <param name = "message"></param>
      public ApiException(THidApiStatus errorCode, String message) : base(message)
       {
         mErrorCode = errorCode;
      }

      /// <summary>
      /// ApiException constructor.
      /// </summary>
      /// <param name = "errorCode"></param>
      /// <param name = "message"></param>
      /// <param name = "inner"></param>
      public ApiException(THidApiStatus errorCode, String message, Exception inner) : base(message, inner)
       {
         mErrorCode = errorCode;
      }

      /// <summary>
      /// Returns the THID_API error code.
      /// </summary>
      public THidApiStatus ErrorCode
       {
         // Read-only: the code is fixed at construction.
         get
          {
            return mErrorCode;
         }
      }
   }
}

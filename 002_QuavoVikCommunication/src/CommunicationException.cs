/*
 * Wraps a numeric device error code in an exception whose message is built, on each read, from the
 * shared error-code table.
 */
using System;
using QuavoVik.Communication.Modules;

namespace QuavoVik.Communication
{
  public class CommunicationException : Exception
  {
    readonly int _errorCode;

    public CommunicationException(int errorCode)
    {
      _errorCode = errorCode;
    }

    public int ErrorCode
    {
      get { return _errorCode; }
    }

    public override string Message
    {
      get
      {
        var errortext = ErrorCodes.Instance.GetErrorText(ErrorCode);
        // An error code of 10 with text "Timeout" gives "[0A] Timeout", because X2 writes at least
        // two upper-case hex digits.
        return string.Format("[{0:X2}] {1}", ErrorCode, errortext);
      }
    }
  }
}

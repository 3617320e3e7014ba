/*
 * Base exception for device failures, with an optional inner exception for the underlying cause.
 */
using System;

namespace QuavoVik.Communication
{
  public class DeviceException : Exception
  {
    public DeviceException(string message) : base(message)
    {
    }
    public DeviceException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}

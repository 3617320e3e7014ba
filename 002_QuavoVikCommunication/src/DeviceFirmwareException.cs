/*
 * A DeviceException subtype with the same constructors, so callers can catch it alone or as a
 * DeviceException.
 */
using System;

namespace QuavoVik.Communication
{
  public class DeviceFirmwareException : DeviceException
  {
    public DeviceFirmwareException(string message) : base(message)
    {
    }
    public DeviceFirmwareException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}

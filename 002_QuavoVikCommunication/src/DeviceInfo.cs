/*
 * Describes one enumerated device by index, revision and serial number; all three are set only by
 * the constructor, and a null serial marks a device whose serial is unknown.
 */
namespace QuavoVik.Communication
{
  public class DeviceInfo
  {
    public int Index { get; private set; }

    public uint Revision { get; private set; }

    public string SerialNumber { get; private set; }

    public DeviceInfo(int index, uint revision, string serialNumber)
    {
      Index = index;
      Revision = revision;
      SerialNumber = serialNumber;
    }

    public static DeviceInfo Default
    {
      get
      {
        return new DeviceInfo(0, 0, null);
      }
    }

    public bool HasNewFirmware
    {
      // Default has revision 0, so it never counts as new firmware; revision 0x300 and above do.
      get { return Revision >= DeviceManager.cBcdDeviceNewFirmware; }
    }

    public override string ToString()
    {
      return (SerialNumber == null) ? "<Unknown> - Update Firmware" : SerialNumber;
    }
  }
}

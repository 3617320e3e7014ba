/*
 * Holds the connection type, port name and baud rate; a new instance starts as USB on COM1 at
 * 115200 baud.
 */
namespace QuavoVik.Communication
{
  public class CommunicationSettings
  {
    public CommunicationType Type { get; set; }
    public string PortName { get; set; }
    public int BaudRate { get; set; }

    public CommunicationSettings()
    {
      Type = CommunicationType.Usb;
      PortName = "COM1";
      BaudRate = 115200;
    }

    /// <summary>
    ///   Access to the default connection
    /// </summary>
    public static CommunicationSettings Usb
    {
      get
      {
        // Each get returns a new object, so a caller that edits it leaves other callers' copies
        // untouched.
        return new CommunicationSettings
                 {
                   Type = CommunicationType.Usb
                 };
      }
    }
  }
}

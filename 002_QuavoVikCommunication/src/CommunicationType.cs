/*
 * Names the two link kinds a connection can use, Rs232 and Usb.
 */
namespace QuavoVik.Communication
{
    public enum CommunicationType
    {
        Rs232,
        Usb
    }
    }

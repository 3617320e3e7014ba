/*
 * Service codes of the device protocol; ICommunication.SetValue can take one, and each member's
 * explicit value is its code.
 */
namespace QuavoVik.Communication.Protocol
{
    public enum Service
    {
        SetValue = 0x01,
        SetWithoutScale = 0x08,
        GetValue = 0x0B,
        GetState = 0x0E,
        GetMinValue = 0x0F,
        GetMaxValue = 0x10,
        GetName = 0x12,
        GetDataType = 0x15,
        GetAccessRights = 0x17,
        GetEnumStringExists = 0x1A,
        GetEnumString = 0x1B,
        GetCompound = 0x29,
        SetVolatile = 0x2B
    }
}

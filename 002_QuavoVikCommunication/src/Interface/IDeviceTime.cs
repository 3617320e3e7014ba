/*
 * Turns a raw uint tick count from the device into display text.
 */
namespace QuavoVik.Communication.Interface
{
    public interface IDeviceTime
    {
        string GetDeviceTimeFromTicks(uint ticks);
    }
}

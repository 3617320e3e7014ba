/*
 * Accepts every image without inspecting it and leaves padding in place.
 */
namespace QuavoVik.Firmware.Business
{
    class DummyFirmwareHelper: FirmwareHelper
    {
        protected override FirmwareCheckResult IsFirmwareValid(ref byte[] data)
        {
            return FirmwareCheckResult.Ok;
        }
    }
}

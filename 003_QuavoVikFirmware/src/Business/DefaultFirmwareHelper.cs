/*
 * Treats the last four bytes of an image as a CRC-32 of everything before them, and strips a
 * trailer whose length is read from the image itself.
 */
using System;

namespace QuavoVik.Firmware.Business
{
    public class DefaultFirmwareHelper : FirmwareHelper
    {
        private const int VerifyLength = 16;

        private const int OffsetPadding = 4;

        protected override void RemovePadding(ref byte[] buffer)
        {
            // The byte at length minus 12 holds the padding count: for 1000 bytes with 5 there, 16
            // plus 5 bytes are cut, leaving 979.
            var paddingLength = Convert.ToInt32(buffer[buffer.Length - 12]);

            Array.Resize(ref buffer, buffer.Length - (VerifyLength + paddingLength));
        }

        protected override FirmwareCheckResult IsFirmwareValid(ref byte[] data)
        {
            var crc32 = new Crc32();

            uint imageCheckSum = ExtractCheckSumFromByteArray(data, data.Length - OffsetPadding, data.Length);

            var result = crc32.ComputeChecksum(data, OffsetPadding);

            if (result != imageCheckSum)
            {
                return FirmwareCheckResult.InvalidImageError;
            }

            return FirmwareCheckResult.Ok;
        }
    }
}

/*
 * Validates a firmware image that ends in a fixed trailer. The trailer holds a CRC, a padding
 * length and a controller-type bitmask. RemovePadding cuts the trailer and padding off the buffer.
 */
using System;

namespace QuavoVik.Firmware.Business
{
	public class DrasatiaFirmwareHelper : FirmwareHelper
	{
		private const int VerifyOffset = 4;
		private const int VerifyLength = 16;
		private const int OffsetPadding = 4;

		protected override void RemovePadding(ref byte[] buffer)
		{
			// The padding length is the byte 16 from the end. For a 1000-byte buffer with 3 there,
			// the new length is 1000 - (4 + 3 + 16) = 977.
			int paddingLength = Convert.ToInt32(buffer[buffer.Length - VerifyLength]);
			Array.Resize(ref buffer, buffer.Length - (OffsetPadding + paddingLength + VerifyLength));
		}

		public override bool IsControllerTypeValid(byte[] data, ushort controllerType)
		{
			bool controllerTypeValid;
			const ushort indexControllerTypeAny = 0;
			const ushort indexUndefined = ushort.MaxValue;
			const int controllerTypeSize = sizeof (UInt16)*8;
			const int controllerTypeTail = controllerTypeSize + 4;

			if (controllerType == indexControllerTypeAny || controllerType == indexUndefined)
			{
				controllerTypeValid = true;
			}
			else
			{
				// A controller type of 3 gives mask 8, so bit 3 of the 16-bit word read 20 bytes
				// before the end must be set.
				int controllerTypeBitmask = 1 << controllerType;
				controllerTypeValid = ((BitConverter.ToUInt16(ExtractByteArray(data, data.Length - controllerTypeTail, data.Length - controllerTypeTail + sizeof (UInt16)), 0) & controllerTypeBitmask) == controllerTypeBitmask);
			}
			return controllerTypeValid;
		}

		protected override FirmwareCheckResult IsFirmwareValid(ref byte[] data)
		{
			const int crcLength = 4;
			var checksum = new Crc32();
			// The stored CRC is the 4 bytes that start 8 bytes before the end.
			var crcStartAddress = data.Length - (crcLength*2);
			var dataCrc = ExtractCheckSumFromByteArray(data, crcStartAddress, crcStartAddress + crcLength);
			if (checksum.ComputeChecksum(data, crcLength * 2) != dataCrc)
			{
				return FirmwareCheckResult.InvalidImageError;
			}
			return FirmwareCheckResult.Ok;
		}
	}
}

using System;

namespace QuavoVik.Firmware.Business
{
	public class LegacyFirmwareHelper : FirmwareHelper
	{
		protected override FirmwareCheckResult IsFirmwareValid(ref byte[] data)
		{
			return CheckBinImageValid(ref data);
		}

		/// <summary>
		/// The image length is taken to be a multiple of 4; otherwise the last word read in the
		/// loop overlaps the stored sum or runs past the end of the buffer.
		/// </summary>
		private FirmwareCheckResult CheckBinImageValid(ref byte[] data)
		{
			// This function checks the binary image for a valid FWt4 file.
			// Valid means the last 32-bit word in this file must be a 32 bit
			// sum over the rest of the buffer.

			// Build the 32 bit sum over the first n-4 bytes
			// The last 4 bytes aren't used in this comparison.
			UInt32 calculatedCrs = 0;
			int count;

			for (count = 0; count < data.Length - 4; count += 4)
			{
				var word = BitConverter.ToUInt32(data, count);
				// The sum is unchecked and wraps at 2^32, so the stored value is the sum modulo
				// 2^32.
				calculatedCrs += word;
			}

			// Get the saved CRC or SUM from the file
			var crsInFile = BitConverter.ToUInt32(data, data.Length - 4);

			if (calculatedCrs != crsInFile)
			{
				return FirmwareCheckResult.InvalidImageError;
			}

			return FirmwareCheckResult.Ok;
		}
	}
}

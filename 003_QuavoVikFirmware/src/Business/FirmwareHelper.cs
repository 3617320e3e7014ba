/*
 * Base for image checks: IsBinImageValid reads a file, rejects missing files and files under four
 * bytes, then hands the bytes to a subclass check, while GetBinary reads the file and lets the
 * subclass strip its trailer.
 */
using System;
using System.IO;

namespace QuavoVik.Firmware.Business
{
    public abstract class FirmwareHelper
    {
        protected abstract FirmwareCheckResult IsFirmwareValid(ref byte[] data);

        public FirmwareCheckResult IsBinImageValid(string imageFilePath)
        {
            if (!File.Exists(imageFilePath))
            {
                return FirmwareCheckResult.FileOpenError;
            }

            var data = File.ReadAllBytes(imageFilePath);
            if (data.Length < 4)
            {
                return FirmwareCheckResult.InvalidImageError;
            }

            return IsFirmwareValid(ref data);
        }

        /// <summary>
        /// The file's existence is not checked first, so a missing file surfaces as the exception
        /// File.ReadAllBytes throws.
        /// </summary>
        public byte[] GetBinary(string imageFilePath)
        {
            var buffer = File.ReadAllBytes(imageFilePath);
            RemovePadding(ref buffer);
            return buffer;
        }

        public virtual bool IsControllerTypeValid(byte[] data, ushort controllerType)
        {
            return true;
        }

        protected virtual void RemovePadding(ref byte[] buffer)
        {
            // nothing to do here
        }

        protected uint ExtractCheckSumFromByteArray(byte[] data, int from, int to)
        {
            // BitConverter needs at least four extracted bytes and reads them in platform byte
            // order.
            return BitConverter.ToUInt32(ExtractByteArray(data, from, to), 0);
        }

        /// <summary>
        /// Copies the half-open range from..to, so equal bounds give an empty array.
        /// </summary>
        protected byte[] ExtractByteArray(byte[] orig, int from, int to)
        {
            var extractedBytes = new byte[to - from];
            int i = from;
            int j = 0;

            while (i < to)
            {
                extractedBytes[j] = orig[i];
                i++;
                j++;
            }

            return extractedBytes;
        }
    }
}

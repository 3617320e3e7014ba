/*
 * Builds firmware images in three layouts, writes them to temporary files and checks them through
 * the helpers from FirmwareHelperFactory. IsBinImageValid must report Ok, GetBinary must return
 * the bytes to download, and one flipped bit must make the image invalid. The CRC-32 and
 * additive-sum trailers are computed here on their own, so the tests fix the byte layouts the
 * helpers expect. Every file written is recorded and deleted in Dispose, which xUnit calls after
 * each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Firmware.Business;
using Xunit;

namespace QuavoVik.Tests.Firmware
{
    /// <summary>
    /// Image checks as FirmwareLoaderBackgroundWorker joins them: helper by extension and target,
    /// IsBinImageValid, then GetBinary for the payload that is downloaded.
    /// </summary>
    public class FirmwareImageTests : IDisposable
    {
        /// <summary>
        /// Forty bytes i*7 for i = 1 to 40. The byte cast wraps values above 255, so 37*7 = 259
        /// becomes 3. No byte comes out as 0 or 0xFF, which keeps the payload apart from the 0xFF
        /// pad bytes.
        /// </summary>
        private static readonly byte[] Payload = Enumerable.Range(1, 40).Select(i => (byte) (i * 7)).ToArray();

        private readonly List<string> _files = new List<string>();

        public void Dispose()
        {
            // Deletes every path Write produced, including the copies that have a flipped bit.
            _files.ForEach(File.Delete);
        }

        [Fact]
        public void DrasatiaImageIsCheckedAndLosesPaddingAndTrailer()
        {
            byte[] image = DrasatiaImage(0x0008);

            AssertCheckedImage(image, ".drasatia", 0, Payload);
        }

        [Fact]
        public void OtherTargetImageIsCheckedAndLosesPaddingAndTrailer()
        {
            // This layout is for Target.Interface: 3 pad bytes of 0xFF, then a 16-byte trailer
            // whose byte 4 holds the pad count, 3. The image is 40 + 3 + 16 = 59 bytes, and the
            // CRC of its first 55 bytes fills the final 4. Unlike the Drasatia trailer, nothing
            // follows the CRC.
            byte[] padded = Payload.Concat(new byte[] { 0xFF, 0xFF, 0xFF }).ToArray();
            byte[] trailer = new byte[16];
            trailer[4] = 3;
            byte[] image = padded.Concat(trailer).ToArray();
            BitConverter.GetBytes(Crc(image, image.Length - 4)).CopyTo(image, image.Length - 4);

            AssertCheckedImage(image, ".net", (int) Target.Interface, Payload);
        }

        [Fact]
        public void LegacyImageIsCheckedByItsSumAndSentWhole()
        {
            // Ten words 0x9ABCDEF0 + i. BitConverter both writes and reads them here, so the byte
            // order matches on either side.
            byte[] words = Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes(0x9ABCDEF0u + (uint) i)).ToArray();
            // The uint sum wraps modulo 2^32 in C#'s default unchecked context. Ten words near
            // 0x9ABCDEF0 overflow several times, so the helper has to wrap the same way.
            uint sum = 0;
            for (int i = 0; i < words.Length; i += 4)
            {
                sum += BitConverter.ToUInt32(words, i);
            }
            byte[] image = words.Concat(BitConverter.GetBytes(sum)).ToArray();

            // A legacy .bin image is downloaded whole, so GetBinary must return all 44 bytes,
            // including the sum.
            AssertCheckedImage(image, ".bin", 0, image);
        }

        [Fact]
        public void UnknownFormatOrValveImageForAnotherTargetPassesUnchecked()
        {
            var factory = new FirmwareHelperFactory();

            // Five arbitrary bytes still report Ok, both as a .fw file and as a .drasatia file for
            // target 1, so neither case is inspected.
            string garbage = Write(new byte[] { 1, 2, 3, 4, 5 }, ".fw");
            Assert.Equal(FirmwareCheckResult.Ok, factory.CreateFirmwareHelper(".fw", 1).IsBinImageValid(garbage));
            Assert.Equal(FirmwareCheckResult.Ok, factory.CreateFirmwareHelper(".drasatia", 1).IsBinImageValid(garbage));
        }

        [Fact]
        public void MissingOrTooShortFileIsRejected()
        {
            FirmwareHelper helper = new FirmwareHelperFactory().CreateFirmwareHelper(".bin", 0);

            // A GUID path that was never written gives FileOpenError. Three bytes are too short to
            // hold the 4-byte sum and give InvalidImageError.
            Assert.Equal(FirmwareCheckResult.FileOpenError, helper.IsBinImageValid(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin")));
            Assert.Equal(FirmwareCheckResult.InvalidImageError, helper.IsBinImageValid(Write(new byte[] { 0, 0, 0 }, ".bin")));
        }

        [Fact]
        public void ControllerTypeMustBeInTheDrasatiaMask()
        {
            // The controller mask exists only in the image file's trailer, and the worker is built
            // on a device that is never connected.
            var worker = new FirmwareLoaderBackgroundWorker(DeviceFactory.CreateInstance());
            string drasatia = Write(DrasatiaImage(0x0008), ".drasatia");
            string net = Write(Payload, ".net");

            // 0x0008 sets only bit 3, so type 3 is accepted and type 2 refused. Types 0 and
            // ushort.MaxValue are accepted whatever the mask. A .net file for the interface target
            // passes without any mask.
            Assert.True(worker.IsControllerTypeCorrect(3, drasatia, 0));
            Assert.False(worker.IsControllerTypeCorrect(2, drasatia, 0));
            Assert.True(worker.IsControllerTypeCorrect(0, drasatia, 0));
            Assert.True(worker.IsControllerTypeCorrect(ushort.MaxValue, drasatia, 0));
            Assert.True(worker.IsControllerTypeCorrect(2, net, (int) Target.Interface));
        }

        private void AssertCheckedImage(byte[] image, string extension, int target, byte[] expectedBinary)
        {
            FirmwareHelper helper = new FirmwareHelperFactory().CreateFirmwareHelper(extension, target);
            string path = Write(image, extension);
            Assert.Equal(FirmwareCheckResult.Ok, helper.IsBinImageValid(path));
            Assert.Equal(expectedBinary, helper.GetBinary(path));

            // Bit 4 of byte 5 lies inside the payload in every layout here. CRC-32 catches any
            // single-bit change, and in the legacy image the flip moves word 1 by 0x1000, so the
            // sum no longer matches. The array is changed only after GetBinary was compared, and
            // it is written to a new file.
            image[5] ^= 0x10;
            Assert.Equal(FirmwareCheckResult.InvalidImageError, helper.IsBinImageValid(Write(image, extension)));
        }

        /// <summary>
        /// Payload, 2 pad bytes, then 20 bytes: mask, pad count at -16, CRC of all before it at -8,
        /// 4 unchecked bytes.
        /// </summary>
        private static byte[] DrasatiaImage(ushort controllerMask)
        {
            // The image is 40 + 2 + 20 = 62 bytes. The pad count sits at index 46, and the CRC of
            // bytes 0 to 53 sits at 54 to 57.
            byte[] trailer = new byte[20];
            BitConverter.GetBytes(controllerMask).CopyTo(trailer, 0);
            trailer[4] = 2;
            byte[] image = Payload.Concat(new byte[] { 0xFF, 0xFF }).Concat(trailer).ToArray();
            BitConverter.GetBytes(Crc(image, image.Length - 8)).CopyTo(image, image.Length - 8);
            return image;
        }

        /// <summary>
        /// Bitwise CRC-32 (reflected 0xEDB88320, all-ones start, final inversion) of the first
        /// count bytes.
        /// </summary>
        private static uint Crc(byte[] data, int count)
        {
            uint crc = 0xFFFFFFFF;
            // Each byte is XORed into the low bits and shifted out least significant bit first. A
            // count of 0 returns ~0xFFFFFFFF, which is 0.
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }

        private string Write(byte[] data, string extension)
        {
            // A GUID file name keeps each image apart from other files, and recording the path
            // lets Dispose remove it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            File.WriteAllBytes(path, data);
            _files.Add(path);
            return path;
        }
    }
}

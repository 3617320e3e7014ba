/*
 * Computes a table-driven CRC-32 with the reflected standard polynomial: the constructor fills a
 * 256-entry lookup table once, and each checksum call reuses that table one byte at a time.
 */
using System;

namespace QuavoVik.Firmware.Business
{
    public class Crc32
    {
        private readonly uint[] table;

        public uint ComputeChecksum(byte[] bytes, int offset)
        {
            uint crc = 0xFFFFFFFF;

            // The offset counts trailing bytes left out and is not a start index: for 100 bytes
            // and offset 4 the loop covers bytes 0 to 95.
            for (int i = 0; i < (bytes.Length - offset); ++i)
            {
                byte index = (byte)((crc & 0xff) ^ bytes[i]);
                crc = (crc >> 8) ^ table[index];
            }

            return ~crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes, int offset)
        {
            // The bytes come out in the platform's byte order.
            return BitConverter.GetBytes(ComputeChecksum(bytes, offset));
        }

        public Crc32()
        {
            const uint poly = 0xedb88320;
            table = new uint[256];
            uint temp;
            for (uint i = 0; i < table.Length; ++i)
            {
                temp = i;
                for (int j = 8; j > 0; --j)
                {
                    if ((temp & 1) == 1)
                    {
                        temp = (temp >> 1) ^ poly;
                    }
                    else
                    {
                        temp >>= 1;
                    }
                }
                table[i] = temp;
            }
        }
    }
}

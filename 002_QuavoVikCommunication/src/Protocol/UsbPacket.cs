/*
 * Gives named access to one HID packet held in a fixed 4096-byte buffer, which callers fill or
 * send through Buffer. The header carries a 16-bit id, length and timestamp, each stored low byte
 * first, plus a one-byte message code. The payload starts at offset 9 and is read or written as
 * single bytes, 16- and 32-bit words, or ASCII text. Index checks throw the HID library's
 * ApiException.
 */
using System;
using DRASATIA.THidApi.library;

namespace QuavoVik.Communication.Protocol
{

    internal class UsbPacket
    {
        public enum UsbMessageCode : byte
        {
            CmdUpdateFirmwareState = 0x02,
            CmdRestart = 0x11,
            CmdDrasatia = 0x15,
            CmdGetType = 0x16,

            RspError = 0x80,
        }

        /// <summary>
        /// Error codes in payload byte 0 of a RspError reply.
        /// </summary>
        public enum ErrorCode : byte
        {
            ErrorVersionTooOld = 0x01,
        }


        /// <summary>
        /// The header offsets are byte positions in _buffer, and the payload begins at PayloadStart
        /// rather than at HeaderSize.
        /// </summary>
        public const int HeaderSize = 8;            
        private const int HeaderIdLow = 1;          
        private const int HeaderIdHigh = 2;         
        private const int HeaderLengthLow = 3;      
        private const int HeaderLengthHigh = 4;     
        private const int HeaderMessageCode = 5;    
        private const int HeaderTimestampLow = 6;   
        private const int HeaderTimestampHigh = 7;  

        private const int FixedBufferSize = 4096;
        private readonly byte[] _buffer;            

        private const int PayloadStart = 9;         

        public UsbPacket()
        {
            _buffer = new byte[FixedBufferSize];    
        }

        public uint BufferSize
        {
            get { return FixedBufferSize; }          
        }
        public byte[] Buffer
        {
            get { return _buffer; }
        }

        public ushort UniqueId
        {
            // The low byte sits at offset 1 and the high byte at offset 2; e.g. 0x1234 stores 0x34
            // and then 0x12.
            get { return (ushort) ((_buffer[HeaderIdHigh] << 8) + _buffer[HeaderIdLow]); }      
            set  {
                _buffer[HeaderIdLow] = (byte) (value);                                      
                _buffer[HeaderIdHigh] = (byte) (value >> 8);                                
            }
        }

        public UsbMessageCode MessageCode
        {
            get { return (UsbMessageCode) _buffer[HeaderMessageCode]; }            
            set { _buffer[HeaderMessageCode] = (byte) value; }            
        }

        public ushort MessageLength
        {
            get { return (ushort) ((_buffer[HeaderLengthHigh] << 8) + _buffer[HeaderLengthLow]); }      
            set {
                _buffer[HeaderLengthLow] = (byte) (value);                                            
                _buffer[HeaderLengthHigh] = (byte) (value >> 8);                                      
            }
        }

        private void SetPayload(int index, byte value)
        {
            // The largest accepted index is 4086, which maps to the last buffer byte.
            if(PayloadStart + index >= _buffer.Length)
                throw new ApiException(THidApiStatus.FAILED, "Invalid index");
                
            _buffer[PayloadStart + index] = value;  
        }

        public byte GetPayload(int index)
        {
            if (PayloadStart + index >= _buffer.Length)                                                    
                throw new ApiException(THidApiStatus.FAILED, "Invalid index");

            return _buffer[PayloadStart + index];                                           
        }

        public UInt32 GetUInt32Value()
        {
            // Reads four payload bytes in the machine's byte order, as BitConverter does.
            return BitConverter.ToUInt32(_buffer, PayloadStart);
        }

        public UInt16 GetUInt16Value()
        {
            return BitConverter.ToUInt16(_buffer, PayloadStart);
        }

        /// <summary>
        /// Writes each character as one ASCII byte starting at payload index 0, and characters
        /// outside ASCII become '?'. It sets neither MessageLength nor a terminator.
        /// </summary>
        public void SetPayload(String value)
        {
            var index = 0;
            var encoding = new System.Text.ASCIIEncoding();
            foreach (Byte b in encoding.GetBytes(value))
            {
                SetPayload(index++, b);
            }
        }

        public String GetPayload()
        {
            String payload;

            // The byte at offset MessageLength decides the text length; e.g. with MessageLength
            // 20, a zero there gives 9 characters and anything else gives 10. A MessageLength that
            // is too small makes the count negative, and GetString throws.
            if (Buffer[MessageLength] == 0)
            {
                payload = new System.Text.ASCIIEncoding().GetString(Buffer,PayloadStart,MessageLength - HeaderSize - 3);
            }
            else
            {
                payload = new System.Text.ASCIIEncoding().GetString(Buffer, PayloadStart, MessageLength - HeaderSize - 2);
            }
            return payload;
        }

        public UInt16 Timestamp
        {
            get {return (ushort) ((_buffer[HeaderTimestampHigh] << 8) + _buffer[HeaderTimestampLow]);}
        }

        public override string ToString()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            // Dumps offsets 0 through 9, which is the header plus the first payload byte, as
            // space-separated hex.
            for (int i = 0; i <= PayloadStart; i++)
            {
                stringBuilder.Append(_buffer[i].ToString("X2"));
                stringBuilder.Append(" ");
            }
            
            return stringBuilder.ToString();
        }
    }
}

/*
 * Implements the transport over USB HID. Each request is packed into the outgoing UsbPacket,
 * written as a HID report, and matched against one read report by unique ID and message code. Text
 * commands, device type, restart and firmware update state share the same packet buffers and the
 * SendMessage path. Connect must run first, because it opens the handle and creates both packets.
 */
using System;
using QuavoVik.Communication.Properties;
using DRASATIA.THidApi.library;
using QuavoVik.Communication.Modules;

namespace QuavoVik.Communication.Protocol
{
    /// <summary>
    /// Communicate via USB interface.
    /// </summary>
    internal class CommunicationUsb : CommunicationStrategy
    {
        private uint _deviceHandle;
        /// <summary>
        /// Static, so the count of failed replies shown in error messages keeps growing across all
        /// instances.
        /// </summary>
        private static int _reconnectCounter = 1;
        private UsbPacket _packetIn;
        private UsbPacket _packetOut;
        /// <summary>
        /// Incremented for every request and wraps after 65535. The reply must echo it for
        /// validation to pass.
        /// </summary>
        private ushort _commandUniqueId;

        public override void Connect(int index)
        {
            ThidApi.EnumerateDevices();

            int count = ThidApi.GetDeviceCount();
            // Index is zero-based, so with two devices only 0 and 1 are valid. Any previously
            // opened handle is closed before the new one is opened.
            if (count == 0 || count <= index)
            {
                throw new DeviceException("No USB Device found");
            }

            Disconnect();
            _deviceHandle = ThidApi.OpenDeviceByIndex((uint)index);
            _packetOut = new UsbPacket();
            _packetIn = new UsbPacket();
        }

        public override void Disconnect()
        {
            if (_deviceHandle != 0)
            {
                ThidApi.CloseDevice(_deviceHandle);
                _deviceHandle = 0;
            }
        }

        public override string ExecuteCommand(string command)
        {
            string result;
            var text = command + Environment.NewLine;

            // build packet
            _packetOut.UniqueId = _commandUniqueId++;
            _packetOut.MessageCode = UsbPacket.UsbMessageCode.CmdDrasatia;
            // The length counts the header plus the characters of the text, including the appended
            // newline.
            _packetOut.MessageLength = (ushort)(text.Length + UsbPacket.HeaderSize);
            _packetOut.SetPayload(text);

            // call
            try
            {
                SendMessage();
            }
            catch (ApiException e)
            {
                throw new DeviceException(string.Format("No reply from device. ({0}) (Counter: {1})", e.Message,
                    _reconnectCounter++));
            }

            // evaluate response
            result = _packetIn.GetPayload();
            CommunicationLog.Instance.AddEntry(command, result);
            return result;
        }

        public override ushort GetControllerType()
        {
            ushort result;
            _packetOut.UniqueId = _commandUniqueId++;
            _packetOut.MessageCode = UsbPacket.UsbMessageCode.CmdGetType;
            _packetOut.MessageLength = UsbPacket.HeaderSize;

            try
            {
                SendMessage();
                result = _packetIn.GetUInt16Value();
            }
            catch (ApiException)
            {
                // Any failure reports 0 rather than throwing.
                result = 0; // unknown device type
            }

            return result;
        }

        public override void RestartDevice()
        {
            _packetOut.UniqueId = _commandUniqueId++;
            _packetOut.MessageCode = UsbPacket.UsbMessageCode.CmdRestart;
            _packetOut.MessageLength = UsbPacket.HeaderSize;

            try
            {
                SendMessage();
            }
            catch (ApiException)
            {
                // ignore error, as device immediately restarts
            }
        }

        public override UpdateFirmwareState GetUpdateFirmwareState()
        {
            UpdateFirmwareState result;
            _packetOut.UniqueId = _commandUniqueId++;
            _packetOut.MessageCode = UsbPacket.UsbMessageCode.CmdUpdateFirmwareState;
            _packetOut.MessageLength = UsbPacket.HeaderSize;
            try
            {
                SendMessage();
                result = new UpdateFirmwareState(_packetIn.GetUInt32Value());
            }
            catch (ApiException ex)
            {
                CommunicationLog.Instance.AddEntry("Error: " + ex.Message);
                result = UpdateFirmwareState.NoAnswer;

                // Fw (loader) doesn't know about this
                if (_packetIn.MessageCode == UsbPacket.UsbMessageCode.RspError &&
                    _packetIn.GetPayload(0) == (byte)UsbPacket.ErrorCode.ErrorVersionTooOld)
                {
                    result = UpdateFirmwareState.NotSupported;
                }
            }

            CommunicationLog.Instance.AddEntry("GetUpdateFirmwareState. Return value: ", result.ToString());
            return result;
        }

        public override ushort GetTimestamp()
        {
            // No request is sent: this is the timestamp of the last packet received.
            return _packetIn.Timestamp;
        }

        private void SendMessage()
        {
            // Stale input reports are flushed first, so the following read returns the reply to
            // this request. The write sends MessageLength + 1 bytes, and the read waits up to 1000
            // ms.
            ThidApi.FlushInputReportQueue(_deviceHandle);
            ThidApi.WriteHidReport(_deviceHandle, _packetOut.Buffer, _packetOut.MessageLength + 1u);
            ThidApi.ReadHidReport(_deviceHandle, _packetIn.Buffer, _packetIn.BufferSize, 1000);

            ValidateCommandResponse();
        }

        /// <summary>
        /// Checks run in a fixed order: unique ID, then error response (which must be 12 long),
        /// then message code. The first mismatch throws an ApiException.
        /// </summary>
        private void ValidateCommandResponse()
        {
            if (_packetIn.UniqueId != _packetOut.UniqueId)
            {
                throw new ApiException(THidApiStatus.FAILED,
                    string.Format("Unique ID mismatch, got {0}, exp {1}", _packetIn.UniqueId, _packetOut.UniqueId));
            }

            if (_packetIn.MessageCode == UsbPacket.UsbMessageCode.RspError)
            {
                if (_packetIn.MessageLength != 12)
                {
                    throw new ApiException(THidApiStatus.FAILED,
                        string.Format("Error response length mismatch, got {0}, exp {1}", _packetIn.MessageLength, 12));
                }
                throw new ApiException(THidApiStatus.FAILED, string.Format("Error response, errorCode 0x{0:X}", _packetIn.GetPayload(0)));
            }

            if (_packetIn.MessageCode != _packetOut.MessageCode)
            {
                throw new ApiException(THidApiStatus.FAILED,
                    string.Format("Message code ID mismatch, got 0x{0:X}, exp 0x{1:X}", _packetIn.MessageCode,
                        _packetOut.MessageCode));
            }
        }
    }
}

/*
 * Implements the transport over a serial port using line-based text: one line is written and one
 * line is read per command. The port is configured for 8 data bits, no parity, one stop bit and no
 * handshake, with one-second read and write timeouts. Requests that don't apply to serial
 * (restart, controller type, firmware update state, timestamp) return fixed values.
 */
using System;
using System.IO.Ports;
using QuavoVik.Communication.Modules;

namespace QuavoVik.Communication.Protocol
{
    /// <summary>
    /// Communicate via serial interface.
    /// </summary>
    internal class CommunicationSerial : CommunicationStrategy
    {
        private readonly SerialPort _serialPort;

        public CommunicationSerial(CommunicationSettings settings)
        {
            _serialPort = new SerialPort();
            _serialPort.PortName = settings.PortName;
            
            _serialPort.BaudRate = settings.BaudRate;
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.None;
            _serialPort.StopBits = StopBits.One;
            _serialPort.Handshake = Handshake.None;
            // WriteLine and ReadLine use this string as the terminator, so the device has to end
            // its replies with the same newline sequence.
            _serialPort.NewLine = Environment.NewLine;

            _serialPort.ReadTimeout = 1000;
            _serialPort.WriteTimeout = 1000;
        }

        public override void Connect(int index)
        {
            // Ignore device index parameter, as it is not used with serial communication

            try
            {
                // Calling Connect again on an open port does nothing. Access denied, for example
                // because another process holds the port, is turned into a DeviceException.
                if (!_serialPort.IsOpen)
                {
                    _serialPort.Open();
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new DeviceException("Access to the COM Port is denied.", ex);
            }
        }

        public override void Disconnect()
        {
            if (_serialPort.IsOpen)
            {
                _serialPort.Close();
            }
        }

        public override string ExecuteCommand(string command)
        {
            string buffer;
            try
            {
                // Each command waits for exactly one reply line. Only completed exchanges reach
                // the communication log; a timeout becomes a DeviceException instead.
                _serialPort.WriteLine(command);
                buffer = _serialPort.ReadLine();
                CommunicationLog.Instance.AddEntry(command, buffer);
            }
            catch (TimeoutException e)
            {
                throw new DeviceException("No Serial Device found", e);
            }

            return buffer;
        }

        /// <summary>
        /// Serial devices have no restart command, so this does nothing.
        /// </summary>
        public override void RestartDevice()
        {
        }

        public override ushort GetControllerType()
        {
            return 0;
        }
        public override UpdateFirmwareState GetUpdateFirmwareState()
        {
            return UpdateFirmwareState.NotSupported;
        }

        public override ushort GetTimestamp()
        {
            return 0;
        }
    }
}

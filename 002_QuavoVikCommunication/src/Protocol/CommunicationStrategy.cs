/*
 * Common contract for device transports. CommunicationProtocol calls these members, and the serial
 * and USB classes implement them with their own framing.
 */
using QuavoVik.Communication.Modules;

namespace QuavoVik.Communication.Protocol
{
    internal abstract class CommunicationStrategy
    {
        public abstract void Connect(int index);

        public abstract void Disconnect();

        public abstract string ExecuteCommand(string command);

        public abstract void RestartDevice();

        public abstract ushort GetControllerType();

        public abstract UpdateFirmwareState GetUpdateFirmwareState();

        public abstract ushort GetTimestamp();
    }
}

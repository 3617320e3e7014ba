/*
 * Builds the communication channel from application settings. Only the CommunicationType value
 * "RS232" is acted on, compared case-insensitively through ToUpper; it selects a serial link with
 * the configured port name and baud rate. Otherwise the type keeps the default of
 * CommunicationSettings. A Usb type gives a USB link, both link kinds are wrapped in
 * CommunicationProtocol, and any other type throws ArgumentException.
 */
using System;
using QuavoVik.Communication.Properties;
using QuavoVik.Communication.Protocol;

namespace QuavoVik.Communication.Interface
{
    class CommunicationFactory
    {

        public static ICommunication CreateInstance()
        {
            ICommunication result;

            var settings = new CommunicationSettings();
            if (Settings.Default.CommunicationType.ToUpper() == "RS232")
            {
                settings.Type = CommunicationType.Rs232;
                settings.PortName = Settings.Default.PortName;
                settings.BaudRate = Settings.Default.BaudRate;
            }

            switch (settings.Type)
            {
                case CommunicationType.Rs232:
                    var communicationSerial = new CommunicationSerial(settings);
                    result = new CommunicationProtocol(communicationSerial);
                    break;

                case CommunicationType.Usb:
                    var communicationUsb = new CommunicationUsb();
                    result = new CommunicationProtocol(communicationUsb);
                    break;

                default:
                    throw new ArgumentException("Unknown Communication Type");         
            }
            return result;
        }
    }
}

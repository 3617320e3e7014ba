/*
 * Terminal dialog model that sends the user's Command text to the device through ExecuteCommand,
 * using the chosen ValueFormat. Each command is logged with its outcome in a
 * TransmissionHistoryViewModel keyed by the device's serial number. The outcome is either the
 * reply or, when the call fails, the DeviceException message. The dialog owns that history and
 * disposes it in OnDispose.
 */
using System;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Presentation.Controls.TransmissionHistory;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.Terminal
{
    /// <summary>
    /// Sends commands typed by the user to the valve. Each command goes into the transmission
    /// history with its reply, or with the error when the valve could not answer.
    /// </summary>
    internal class TerminalViewModel : DialogViewModel
    {
        private readonly IDevice _device;
        private ICommand _sendCommand;
        private ICommand _showCommunicationLogCommand;

        public TerminalViewModel(IDevice device)
            : base("Terminal")
        {
            _device = device;
            TransmissionHistory = new TransmissionHistoryViewModel(device.GetSerialNumber());
            CanResize = true;
            MinWidth = 500;
            MinHeight = 400;
            AddHelpToolBarButton(HelpTopic.Terminal);
        }

        protected override void OnDispose()
        {
            TransmissionHistory.Dispose();
            base.OnDispose();
        }

        public TransmissionHistoryViewModel TransmissionHistory { get; private set; }

        public string Command { get; set; }

        public ValueFormat ValueFormat { get; set; }

        public ICommand SendCommand
        {
            // Created on first access and then reused. It can execute only while Command is
            // neither null nor empty.
            get { return _sendCommand ?? (_sendCommand = new BaseCommand(Send, canExecute => !string.IsNullOrEmpty(Command))); }
        }

        private void Send(object args)
        {
            string reply;
            try
            {
                // Only DeviceException is caught. Its message takes the reply's place, so a failed
                // command still enters the history. Any other exception propagates and nothing is
                // logged.
                reply = _device.ExecuteCommand(Command, ValueFormat);
            }
            catch (DeviceException ex)
            {
                reply = ex.Message;
            }
            // The timestamp is taken after the device call has returned or failed.
            TransmissionHistory.InsertCommand(DateTime.Now, Command, reply);
        }

        public ICommand ShowCommunicationLogCommand
        {
            // Created on first access. Executing it ignores its argument and asks the device to
            // show its communication log.
            get { return _showCommunicationLogCommand ?? (_showCommunicationLogCommand = new BaseCommand(args => _device.ShowCommunicationLog())); }
        }
    }
}

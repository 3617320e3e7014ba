/*
 * Keeps trying to connect to the device on a background worker until a connection succeeds or the
 * user chooses to start offline, and then calls the supplied action. The constructor starts the
 * worker at once. Each pass of the worker loop checks for cancellation, calls Connect, and then
 * waits up to one second on an event. StartOffline both cancels the worker and sets that event, so
 * the wait ends early and the next pass sees the cancellation. The completion handler always calls
 * the action, whether the device connected, hit a firmware error or was cancelled.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.Connect
{
    internal class ConnectViewModel : DialogViewModel
    {
        /// <summary>
        /// Used from the worker thread by Connect and Disconnect.
        /// </summary>
        private readonly IDevice _device;
        private readonly System.Action _connectedAction;
        /// <summary>
        /// Acts as the one-second pause between attempts and as the signal that ends it early.
        /// Because it is a manual-reset event and is never reset, every wait after StartOffline
        /// returns at once.
        /// </summary>
        private readonly ManualResetEvent _startOfflineEvent;

        private readonly BackgroundWorker _backgroundWorker;

        public ConnectViewModel(IDevice device, System.Action connectedAction)
            : base("CPA - Connect")
        {
            _device = device;
            _connectedAction = connectedAction;
            // Set through the field, so no change notification is raised during construction.
            _connectVisibility = Visibility.Visible;

            _startOfflineEvent = new ManualResetEvent(false);

            StatusText = "CPA is loading...";

            AddHelpToolBarButton(HelpTopic.MainNormal);

            _backgroundWorker = new BackgroundWorker();
            // CancelAsync in StartOffline throws InvalidOperationException unless this is enabled.
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += BackgroundWorker_OnConnect;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_OnCompleted;
            // Connecting starts as soon as the view model is built, before any view binds to it.
            _backgroundWorker.RunWorkerAsync();
        }

        #region Properties

        private string _statusText;

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged(() => StatusText);
            }
        }

        private Visibility _connectVisibility;

        public Visibility ConnectVisibility
        {
            get { return _connectVisibility; }
            set
            {
                _connectVisibility = value;
                OnPropertyChanged(() => ConnectVisibility);
            }
        }

        #endregion //Properties

        #region Background Worker

        /// <summary>
        /// Loops until Connect returns true or cancellation is pending. A cancelled run sets
        /// args.Cancel, but the completion handler does not look at it.
        /// </summary>
        void BackgroundWorker_OnConnect(object sender, DoWorkEventArgs args)
        {
            bool connected = false;

            while (!connected)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    args.Cancel = true;
                    return;
                }

                connected = Connect();

                // Waits one second between attempts. The wait ends early once StartOffline has set
                // the event.
                _startOfflineEvent.WaitOne(1000);
            }
        }

        /// <summary>
        /// Returns true after a successful connect and also after a firmware error. Returns false
        /// after any other exception, which makes the loop try again.
        /// </summary>
        bool Connect()
        {
            var result = true;

            try
            {
                _device.Connect(true);

                // After a successful connect, the worker pauses for three seconds before it
                // reports success.
                Thread.Sleep(3000);
            }
            catch (DeviceFirmwareException exception)
            {
                MessageBox.Show(exception.Message, "Firmware Error", MessageBoxButton.OK, MessageBoxImage.Error);
               // The firmware path leaves result true, so the loop ends, and StartOffline also
               // marks the worker cancelled.
               StartOffline(null);
            }
            catch (System.Exception)
            {
                // Set from the worker thread, so the message can change on every failed attempt.
                StatusText = "No valve connected. Please make sure that the USB cable is connected correctly.";

                _device.Disconnect();
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Runs for every way the loop can end; args is not inspected.
        /// </summary>
        void BackgroundWorker_OnCompleted(object sender, AsyncCompletedEventArgs args)
        {
            _connectedAction.Invoke();
        }

        #endregion

        #region StartOffline

        #region StartOfflineCommand

        private ICommand _startOfflineCommand;

        /// <summary>
        /// Returns the StartOffline Command.
        /// </summary>
        public ICommand StartOfflineCommand
        {
            get
            {
                if (_startOfflineCommand == null)
                {
                    _startOfflineCommand = new BaseCommand(
                        StartOffline,
                        (canExecute) => { return true; });
                }
                return _startOfflineCommand;
            }
        }

        /// <summary>
        /// Both steps are needed: the cancel flag alone would only be seen after the current
        /// one-second wait ends.
        /// </summary>
        private void StartOffline(object args)
        {
            _backgroundWorker.CancelAsync();
            _startOfflineEvent.Set();
        }

        #endregion //StartOfflineCommand

        #endregion //StartOffline
    }
}

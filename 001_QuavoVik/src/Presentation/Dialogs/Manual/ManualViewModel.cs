namespace QuavoVik.Presentation.Dialogs.Manual
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Windows;
    using System.Windows.Input;
    using QuavoVik.Presentation.Helpers;
    using QuavoVik.Data;

    /// <summary>
    /// Manual downloader
    /// </summary>
    internal class ManualViewModel : DialogViewModel
    {
        /// <summary>
        /// the service for dealing with the Manual
        /// </summary>
        private readonly ManualService _manualService;

        /// <summary>
        /// the progress in percentage
        /// </summary>
        private int _progressPercentage;

        /// <summary>
        /// the online update command
        /// </summary>
        private ICommand _onlineUpdateCommand;

        /// <summary>
        /// the load from file command
        /// </summary>
        private ICommand _loadFromFileCommand;

        /// <summary>
        /// Gets the visibility of the no internet message
        /// </summary>
        public Visibility NoInternetVisibility { get; private set; }

        /// <summary>
        /// Gets the visibility of the update available message
        /// </summary>
        public Visibility UpdateAvailableVisibility { get; private set; }

        /// <summary>
        /// Gets the visibility of the no update available message
        /// </summary>
        public Visibility NoUpdateAvailableVisibility { get; private set; }

        /// <summary>
        /// Gets the version of the installed manual
        /// </summary>
        public string InstalledVersion { get; private set; }

        /// <summary>
        /// Gets the version of the online manual
        /// </summary>
        public string OnlineVersion { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualViewModel"/> class
        /// </summary>
        public ManualViewModel()
            : base("CPA Manual")
        {
            _manualService = new ManualService();
            _manualService.DownloadProgressChanged += OnProgressChanged;
            _manualService.DownloadCompleted += OnDownloadCompleted;

            NoInternetVisibility = Visibility.Collapsed;
            UpdateAvailableVisibility = Visibility.Collapsed;
            NoUpdateAvailableVisibility = Visibility.Collapsed;

            // get the installed manual version
            Version installedVersion = _manualService.GetInstalledVersion();
            // Shown as "v" plus Version.ToString(), e.g. "v4.13".
            InstalledVersion = installedVersion == null ? "Not available" : "v" + installedVersion.ToString();

            try
            {
                // Runs a network request in the constructor, which blocks the dialog from opening
                // until the server answers.
                string fileName = _manualService.GetFileNameFromWebServer();

                Version onlineVersion = _manualService.GetVersion(Path.GetFileNameWithoutExtension(fileName));

                if (onlineVersion == null)
                {
                    MessageBox.Show(
                        string.Format("File '{0}' has an invalid version", fileName),
                        "CPA",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    // An unparsable online version falls back to 0.0, so no update is offered.
                    onlineVersion = new Version(0, 0);
                }

                OnlineVersion = onlineVersion != null ? onlineVersion.ToString() : "Not available";

                // Any non-null version compares greater than null, so with nothing installed an
                // update is always offered.
                if (onlineVersion.CompareTo(installedVersion) > 0)
                {
                    UpdateAvailableVisibility = Visibility.Visible;
                }
                else
                {
                    NoUpdateAvailableVisibility = Visibility.Visible;
                }
            }
            catch (WebException)
            {
                // Any web failure is shown only as the no-internet message; both update messages
                // stay collapsed.
                NoInternetVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Called when closing the dialog.
        /// </summary>
        /// <param name="args">
        /// The event arguments
        /// </param>
        public override void OnClosing(CancelEventArgs args)
        {
            // Stops a running download when the dialog closes; the completion handler then skips
            // extraction because the download was cancelled.
            _manualService.Cancel();
        }

        /// <summary>
        /// Gets the online update command.
        /// </summary>
        public ICommand OnlineUpdateCommand
        {
            get
            {
                if (_onlineUpdateCommand == null)
                {
                    _onlineUpdateCommand = new BaseCommand(
                        OnlineUpdate,
                        canExecute => { return UpdateAvailableVisibility == Visibility.Visible; });
                }

                return _onlineUpdateCommand;
            }
        }

        /// <summary>
        /// Called when [online update].
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnlineUpdate(object args)
        {
            try
            {
                _manualService.DownloadLatestManualAsync();
            }
            catch (WebException exception)
            {
                MessageBox.Show(exception.Message, "CPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Gets the load from file command.
        /// </summary>
        public ICommand LoadFromFileCommand
        {
            get
            {
                if (_loadFromFileCommand == null)
                {
                    _loadFromFileCommand = new BaseCommand(
                        LoadFromFile,
                        canExecute => { return true; });
                }

                return _loadFromFileCommand;
            }
        }

        /// <summary>
        /// Loads from file.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void LoadFromFile(object args)
        {
            string filePath = FileDialog.LoadFile(FileDialogType.Manual);

            if (filePath != null)
            {
                // Runs synchronously on the UI thread; a corrupt archive or one containing an entry
                // outside the help folder is reported and leaves the dialog open.
                try
                {
                    _manualService.Extract(filePath);

                    // close the dialog
                    Close(true);
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error loading the manual: " + exception.Message, "CPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Handles the completion of the file download.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnDownloadCompleted(object sender, EventArgs args)
        {
            // Raised after extraction succeeded, or with the error of a failed download, which
            // leaves the dialog open.
            Exception error = ((AsyncCompletedEventArgs)args).Error;
            if (error != null)
            {
                MessageBox.Show(error.Message, "CPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                Close(true);
            }
        }

        /// <summary>
        /// Called when [progress changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DownloadProgressChangedEventArgs"/> instance containing the event data.</param>
        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            ProgressPercentage = args.ProgressPercentage;
        }

        /// <summary>
        /// Gets or sets the progress in percentage.
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                return _progressPercentage;
            }

            set
            {
                _progressPercentage = value;
                OnPropertyChanged(() => ProgressPercentage);
            }
        }
    }
}

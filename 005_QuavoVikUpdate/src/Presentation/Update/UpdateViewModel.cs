/*
 * Drives the update window. The user loads update files, either directly or from zip archives, and
 * each file is assigned to one entry of a fixed table of file types by its extension. Start hands
 * the loaded entries to an UpdateService on a freshly created device. While a run is active,
 * _updateService is non-null; this one field disables Load, Start and Delete, enables Stop and
 * blocks closing. The service reports back through the IProgressService members. Completed moves
 * the end of the run to the UI thread, where the device is released and the device list refreshed.
 * In command-line mode, dialogs are skipped and the result is returned in ExitCode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Update.Business;
using QuavoVik.Update.Business.Report;
using QuavoVik.Update.Business.Zip;
using QuavoVik.Update.Presentation.AxisSelection;
using QuavoVik.Update.Presentation.Summary;
using QuavoVik.Update.Presentation.ToolBarButton;

namespace QuavoVik.Update.Presentation.Update
{
    public class UpdateViewModel : BaseViewModel, IProgressService
    {
        private IDevice _device;
        
        private readonly List<FileType> _files;
        private readonly IReportService _reportService;
        private readonly IZipFileService _zipFileService;
        private UpdateService _updateService;
        private readonly bool _commandLineMode;
        private string _statusText;
        private bool _progressIndeterminate;
        private int _progressValue;
        private Visibility _progressVisible;
        private readonly IUsbDeviceService _usbDeviceService;
        /// <summary>
        /// These exit codes are separate from the per-file error codes 1 to 18 in the file type
        /// table. ExitCode stays 0 until a run ends or fails to start.
        /// </summary>
        private const int ExitCodeException = 32;
        private const int ExitCodeErrorWritingReport = 33;

        public int ExitCode { get; private set; }
        
        private bool _stopPressed;
        /// <summary>
        /// Device info captured at construction. OnCompleted passes it to GetDevicesAfterUpdate.
        /// </summary>
        private DeviceInfo _lockedDeviceInfo;
        private ICommand _loadCommand;
        private ICommand _startCommand;
        private ICommand _stopCommand;
        private ICommand _deleteCommand;

        public bool RestartOnClose { get; private set; }

        public string InitialDirectory { get; set; }

        public string ReportFileName { get; set; }

        public Window ParentWindow { get; set; }

        public DeviceListViewModel DeviceList { get; private set; }

        public ToolBarButtonViewModel ToolBarButtonLoad { get; private set; }

        public ToolBarButtonViewModel ToolBarButtonHelp { get; private set; }

        public ICommand HelpCommand { get; private set; }
        

        public UpdateViewModel(IDevice device, bool commandLineMode, Action showHelpAction)
        {
            _device = device;
            // Captured before any run, while _device is still the device passed in. Start later
            // replaces _device.
            _lockedDeviceInfo = _device.GetDeviceInfo();
            _usbDeviceService = UsbDeviceService.Instance;
            // This handler keeps the view model alive in the singleton until Dispose removes it.
            _usbDeviceService.DeviceListChanged += OnDeviceListChanged;
            _commandLineMode = commandLineMode;

            ToolBarButtonLoad = new ToolBarButtonViewModel("Load", LoadCommand, ToolbarButtonImage.Load);

            if (showHelpAction != null)
            {
                HelpCommand = new BaseCommand((_ => { showHelpAction(); }), (_ => true));
                ToolBarButtonHelp = new ToolBarButtonViewModel(string.Empty, HelpCommand, ToolbarButtonImage.Help);
            }
            
            _files = new List<FileType>();
            // Order matters. GetFileTypes takes the first entry whose extension list contains the
            // file's extension. The ".mc" case is handled separately, because it would otherwise
            // match axis 1. The last argument is the ErrorCode returned as the exit code when that
            // entry fails.
            _files.Add(new FileType("Valve firmware", ".drasatia;*.bin", 0, 1));
            _files.Add(new FileType("Interface firmware", ".net", 2, 3));
            _files.Add(new FileType("Motion controller firmware axis 1", ".mc;.mc1", 3, 4));
            _files.Add(new FileType("Motion controller firmware axis 2", ".mc;.mc2", 4, 5));
            _files.Add(new FileType("Motion controller firmware axis 3", ".mc;.mc3", 5, 6));
            _files.Add(new FileType("Motion controller firmware sync", ".mc4", 6, 7));
            _files.Add(new FileType("Drive parameter file", ".drive", -1, 16));
            _files.Add(new FileType("Configuration parameter file", ".config", -1, 17));
            _files.Add(new FileType("CPA service software", ".cpa", 1, 2));
            _files.Add(new FileType("Sequencer file", ".seq", -1, 18));

            DeviceList = new DeviceListViewModel();
            DeviceList.UpdateDeviceList(_device, _usbDeviceService.GetDevices());

            _reportService = new ReportService();
            _zipFileService = new ZipFileService();
            _progressVisible = Visibility.Hidden;
        }
        
        public void Dispose()
        {
            _usbDeviceService.DeviceListChanged -= OnDeviceListChanged;
        }

        public IEnumerable<FileType> Files
        {
            // Only entries with a file assigned are listed. Clearing FilePath removes an entry
            // from the view.
            get { return _files.Where(item => !string.IsNullOrEmpty(item.FilePath)); }
        }

        public string Version
        {
            get { return "Version " + VersionStrings.UpdateToolVersion; }
        }
        

        public ICommand LoadCommand
        {
            get
            {
                if (_loadCommand == null)
                {
                    _loadCommand = new BaseCommand(Load, (canExecute => _updateService == null));
                }
                return _loadCommand;
            }
        }

        private void Load(object args)
        {
            var filter = GetFileDialogFilter();
            var openFileDlg = new OpenFileDialog();
            openFileDlg.CheckFileExists = true;
            openFileDlg.Multiselect = true;
            openFileDlg.Filter = filter;

            if (InitialDirectory != null)
            {
                openFileDlg.InitialDirectory = InitialDirectory;
            }


            if (openFileDlg.ShowDialog() == true)
            {
                // The directory of the first selected file is remembered as the start folder for
                // the next dialog.
                InitialDirectory = Path.GetDirectoryName(openFileDlg.FileName);

                foreach (string file in openFileDlg.FileNames)
                {
                    Load(file);
                }
            }
        }

        private string GetFileDialogFilter()
        {
            var builder = new StringBuilder();
            builder.Append("All update files|*.drasatia;*.net;*.mc;*.mc1;*.mc2;*.mc3;*.mc4;*.drive;*.config;*.cpa;*.seq;*.zip");
            builder.Append("|Valve firmware files (*.drasatia)|*.drasatia");
            builder.Append("|Interface firmware files (*.net)|*.net");
            builder.Append("|Motion controller firmware axis 1 files (*.mc;*.mc1)|*.mc;*.mc1");
            builder.Append("|Motion controller firmware axis 2 files (*.mc;*.mc2)|*.mc;*.mc2");
            builder.Append("|Motion controller firmware axis 3 files (*.mc;*.mc3)|*.mc;*.mc3");
            builder.Append("|Motion controller firmware sync files (*.mc4)|*.mc4");
            builder.Append("|Drive parameter files (*.drive)|*.drive");
            builder.Append("|Configuration parameter files (*.config)|*.config");
            builder.Append("|CPA service software files (*.cpa)|*.cpa");
            builder.Append("|Sequencer files (*.seq)|*.seq");
            builder.Append("|Zip files (*.zip)|*.zip");
            return builder.ToString();
        }

        public void Load(string filePath)
        {
            // Each entry of an archive is loaded as if picked on its own, with the archive path
            // recorded on its file type.
            if (_zipFileService.IsZipFile(filePath))
            {
                LoadZipFile(filePath);
                return;
            }
            
            Load(filePath, string.Empty);
        }

        private void LoadZipFile(string filePath)
        {
            foreach (var file in _zipFileService.GetEntries(filePath))
            {
                Load(file, filePath);
            }
        }

        private void Load(string file, string zipFilePath)
        {
            foreach (var fileType in GetFileTypes(file))
            {
                bool replaceFile = true;

                // An entry that already has a file is replaced only after the user confirms.
                if (!string.IsNullOrEmpty(fileType.FilePath))
                {
                    replaceFile = MessageBox.Show("Do you want to replace the existing file?","Update Tool",MessageBoxButton.YesNo) ==
                                  MessageBoxResult.Yes;
                }

                if (replaceFile)
                {
                    UpdateItem(fileType, file);
                    // Set after the path, so a plain file resets ZipFilePath to empty on an entry
                    // that came from an archive before.
                    fileType.ZipFilePath = zipFilePath;
                }
            }
        }
        
        private FileType[] GetFileTypes(string filePath)
        {
            // A file with no extension yields an empty array, so nothing loads and no message is
            // shown.
            var fileTypes = new FileType[]{};
            
            var extension = Path.GetExtension(filePath);
            

            if (!string.IsNullOrEmpty(extension))
            {
                extension = extension.ToLowerInvariant();
                if (extension == ".mc")
                {
                    fileTypes = ShowAxisSelectionDialog();
                }
                else
                {
                    // Substring match. For example, ".bin" finds the valve firmware entry, because
                    // its list ".drasatia;*.bin" contains ".bin". ".mc2" finds the axis 2 entry.
                    // Other extensions that match nothing show the unsupported-type message.
                    var fileType = _files.FirstOrDefault(item => item.Extension.Contains(extension));

                    if (fileType != null)
                    {
                        fileTypes = new[] {fileType};
                    }
                    else
                    {
                        MessageBox.Show("Unsupported file type: " + filePath, "Update Tool");
                    }
                }
            }
            return fileTypes;
        }


        private FileType[] ShowAxisSelectionDialog()
        {
            var result = new List<FileType>();
            var window = new AxisSelectionView();
            var viewModel = new AxisSelectionViewModel();
            window.Owner = Application.Current.MainWindow;
            window.DataContext = viewModel;
            // Blocks until the dialog closes. Each ticked axis then adds its own entry, so one
            // ".mc" file can fill up to three entries.
            window.ShowDialog();

            if (viewModel.Axis1Selected)
            {
                result.Add(_files.First(item => item.Extension.Contains("mc1")));
            }
            if (viewModel.Axis2Selected)
            {
                result.Add(_files.First(item => item.Extension.Contains("mc2")));
            }
            if (viewModel.Axis3Selected)
            {
                result.Add(_files.First(item => item.Extension.Contains("mc3")));
            }
            return result.ToArray();
        }

        public ICommand StartCommand
        {
            get
            {
                if (_startCommand == null)
                {
                    _startCommand = new BaseCommand(Start, CanStart);
                }
                return _startCommand;
            }
        }

        private void Start(object args)
        {
            // Set as soon as Start is pressed, even if the access check then stops the update.
            RestartOnClose = true;

            if (_device.IsConnected())
            {
                _device.Disconnect();
            }

            // Any previous connection is closed first, because the device object is replaced by
            // one built for the selected device, or by the default one when nothing is selected.
            _device = DeviceList.SelectedDevice != null ? DeviceFactory.CreateInstance(DeviceList.SelectedDevice) : DeviceFactory.CreateInstance();

            // If the check fails, _updateService stays null, so Start and Load remain enabled.
            if (CheckAccessMode())
            {
                _updateService = new UpdateService(_device, DeviceList.SelectedDevice?.SerialNumber, _reportService, _zipFileService, this);
                StartUpdate();
            }
        }

        private void StartUpdate()
        {
            // Pausing device list updates and locking the device keep the list steady while the
            // device may reconnect during the update.
            _usbDeviceService.Enabled = false;
            _usbDeviceService.LockDevice(_device.GetDeviceInfo());

            foreach (var file in _files)
            {
                // Status icons from the previous run are cleared on every entry, including entries
                // with no file.
                file.UpdateState = UpdateState.None;
            }

            // A lazy query over the entries that have a file. UpdateService enumerates it.
            var files = _files.Where(file => !string.IsNullOrEmpty(file.FilePath));

            try
            {
                ProgressVisible = Visibility.Visible;
                _updateService.Start(files);
                // Reset only after Start returns, so Stop becomes available for the new run.
                _stopPressed = false;
            }
            catch (Exception)
            {
                // The run did not start, so the commands, closing, the device list refresh and the
                // device are released again.
                ProgressVisible = Visibility.Hidden;
                _updateService = null;
                _usbDeviceService.Enabled = true;
                _usbDeviceService.UnlockDevice(_device.GetDeviceInfo());

                if (_commandLineMode)
                {
                    ExitCode = ExitCodeException;
                    Application.Current.MainWindow.Close();
                }
                else
                {
                    // In the UI, the exception goes on to the caller after the state is restored.
                    // In command-line mode, it becomes exit code 32 and the window closes.
                    throw;
                }
            }
        }

        private bool CanStart(object args)
        {
            // A run needs at least one loaded file and no run already active.
            return _updateService == null && _files.Any(item => !string.IsNullOrEmpty(item.FilePath));
        }
        
        private bool CheckAccessMode()
        {
            bool result = true;
            
            // Command-line runs skip the check and always proceed.
            if (!_commandLineMode)
            {
                try
                {
                    if (!_device.IsConnected())
                    {
                        // Connects only for the check and disconnects afterwards.
                        _device.Connect(true);
                    }

                    // LocalLocked asks to switch to Local mode. Locked refuses. Any other mode
                    // proceeds.
                    switch (_device.GetAccessMode())
                    {
                        case AccessMode.LocalLocked:
                            result = AskChangeAccessMode();
                            break;
                        
                        case AccessMode.Locked:
                            ShowLockedAccessModeMessage();
                            result = false;
                            break;
                    }

                    _device.Disconnect();
                }
                catch (DeviceException)
                {
                }
            }
            return result;
        }

        private bool AskChangeAccessMode()
        {
            bool result = MessageBox.Show("Wrong access mode." + Environment.NewLine + "Do you want to change to Local mode?",
                    "Update Tool",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Hand)
                == MessageBoxResult.Yes;

            if (result)
            {
                // The mode is switched only when the user agrees. A refusal cancels the start.
                _device.SetAccessMode(AccessMode.Local);
            }

            return result;
        }

        private void ShowLockedAccessModeMessage()
        {
            MessageBox.Show("Wrong access mode." + Environment.NewLine + "Updates are not possible when the mode is 'Remote Locked'", "Update Tool",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
        }

        public ICommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    // Enabled once per run: after Stop is pressed, it stays disabled until the
                    // next run starts.
                    _stopCommand = new BaseCommand(Stop, (canExecute => _updateService != null && !_stopPressed));
                }
                return _stopCommand;
            }
        }

        private void Stop(object args)
        {
            _updateService.Stop();
            _stopPressed = true;
        }

        public void OnClosing(CancelEventArgs args)
        {
            // A non-null _updateService means a run is still active, so the window stays open.
            if (_updateService != null)
            {
                MessageBox.Show("You can not close the application while a firmware update is in progress.",
                    "Update Tool");
                args.Cancel = true;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new BaseCommand(Delete, (canExecute => _updateService == null));
                }
                return _deleteCommand;
            }
        }

        public Func<IEnumerable<FileType>> RequestSelectedItems { get; set; }

        private void Delete(object args)
        {
            if (RequestSelectedItems != null)
            {
                foreach (var file in RequestSelectedItems())
                {
                    // Clearing the path removes the entry from Files. Its file type stays in the
                    // table for later loads.
                    UpdateItem(file, string.Empty);
                }
            }
        }
        
        private void UpdateItem(FileType fileType, string filePath)
        {
            fileType.FilePath = filePath;
            // Files is a filtered query, so the view is told to read it again whenever any path
            // changes.
            OnPropertyChanged(() => Files);
        }

        public void SetText(string text)
        {
            StatusText = text;
        }

        public void SetProgress(int progressPercent)
        {
            // -1 is the signal for an unknown amount of progress, as SequencerService uses. Any
            // other value is shown as a percentage.
            if (progressPercent == -1)
            {
                ProgressIndeterminate = true;
            }
            else
            {
                ProgressIndeterminate = false;
                ProgressValue = progressPercent;
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged(() => StatusText);
            }
        }

        public bool ProgressIndeterminate
        {
            get { return _progressIndeterminate; }
            set
            {
                _progressIndeterminate = value;
                OnPropertyChanged(() => ProgressIndeterminate);
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged(() => ProgressValue);
            }
        }

        public Visibility ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                OnPropertyChanged(() => ProgressVisible);
            }
        }

        public void Completed(FileType lastFileType)
        {
            // The update service may call this from another thread. The rest of the work is queued
            // on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => OnCompleted(lastFileType)));
        }

        public void OnCompleted(FileType lastFileType)
        {
            ProgressVisible = Visibility.Hidden;
            // Must be cleared before the window is closed below. Otherwise OnClosing would see an
            // active run and cancel the close.
            _updateService = null;
            

            if (_commandLineMode)
            {
                SetExitCode(lastFileType);

                if (!string.IsNullOrEmpty(ReportFileName))
                {
                    try
                    {
                        // A failure to write the report overrides the update's exit code with 33.
                        _reportService.CreateReport(ReportFileName);
                    }
                    catch (Exception)
                    {
                        ExitCode = ExitCodeErrorWritingReport;
                    }
                }
                Application.Current.MainWindow.Close();
            }
            else
            {
                ShowSummaryDialog(lastFileType);
            }

            // Device info is read before disconnecting, so GetDevicesAfterUpdate can match the
            // updated device against the one captured at construction.
            var deviceInfo = _device.GetDeviceInfo();

            _device.Disconnect();

            var deviceList = _usbDeviceService.GetDevicesAfterUpdate(deviceInfo, _lockedDeviceInfo);
            // No current device is passed, so the list is rebuilt from the devices found after the
            // update.
            DeviceList.UpdateDeviceList(null, deviceList);

            _usbDeviceService.Enabled = true;
            // Reverses the disable and lock done in StartUpdate.
            _usbDeviceService.UnlockDevice(deviceInfo);
        }

        private void ShowSummaryDialog(FileType lastFileType)
        {
            var success = lastFileType.UpdateState == UpdateState.Success;
            // On failure, the title names the file type that was being updated last.
            var title = success ? "Update was successful." : $"Failure updating '{lastFileType.Name}'.";
            var window = new SummaryView();
            var viewModel = new SummaryViewModel(_reportService, success, title);
            window.Owner = ParentWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.DataContext = viewModel;
            window.ShowDialog();
        }

        private void SetExitCode(FileType lastFileType)
        {
            // Success gives 0. Otherwise the failing entry's code is used; for example, a failed
            // interface firmware update gives 3.
            ExitCode = lastFileType.UpdateState == UpdateState.Success ? 0 : lastFileType.ErrorCode;
        }
        
        private void OnDeviceListChanged(object sender, EventArgs args)
        {
            // The device list is read on the thread that raised the event. Only the view update
            // runs on the UI thread.
            var devices = _usbDeviceService.GetDevices();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() => { DeviceList.UpdateDeviceList(_device, devices); }));
        }
    }
}

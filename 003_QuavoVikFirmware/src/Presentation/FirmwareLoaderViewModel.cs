/*
 * Drives one firmware update from the view: the user picks a file and, optionally, a specific
 * target; StartUpdate checks the file, stores its path in the config, probes the device, then
 * disconnects it and hands the work to a background worker. The worker's progress events feed
 * StatusText and the progress properties, and its completion event re-enables the UI, sets
 * ExitCode, restarts the device after a failure and raises Completed. Every property setter raises
 * PropertyChanged so the view stays in sync. CommandLineMode suppresses message boxes and the
 * controller type check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using QuavoVik.Communication.Interface;
using QuavoVik.Firmware.Business;

namespace QuavoVik.Firmware.Presentation
{
    public class FirmwareLoaderViewModel : BaseViewModel
    {
        #region "Fields"

        string _imageFilePath;
        bool _isUpdateEnabled;
        string _statusText;
        bool _isProgressIndeterminate;
        int _progressValue;


        bool _isOtherTargetChecked;
        readonly List<TargetItem> _targetItems;
        TargetItem _selectedTargetItem;

        readonly FirmwareLoaderBackgroundWorker _firmwareLoader;
        readonly IDevice _device;
        readonly FirmwareLoaderConfig _firmwareLoaderConfig;
        #endregion

        #region "Constructors"

        public FirmwareLoaderViewModel(IDevice device, FirmwareLoaderConfig firmwareLoaderConfig)
        {
            // defaults
            _device = device;
            
            // Handlers are attached once here, and the same worker is reused for every update.
            _firmwareLoader = new FirmwareLoaderBackgroundWorker(device);
            _firmwareLoader.ProgressChanged += FirmwareLoader_OnProgressChanged;
            _firmwareLoader.RunWorkerCompleted += FirmwareLoader_OnCompleted;

            _isUpdateEnabled = true;

           

            // List order matters: index 0, the valve target, is the default selection and the item
            // ResetSelectedTarget returns to.
            _targetItems = new List<TargetItem>();
            _targetItems.Add(new TargetItem((int)Target.ValvePic, "Valve Firmware"));
            _targetItems.Add(new TargetItem((int)Target.Cpa, "CPA"));
            _targetItems.Add(new TargetItem((int)Target.Interface, "Interface"));
            _targetItems.Add(new TargetItem((int)Target.MotionControllerAxis1, "Motion Controller Axis 1"));
            _targetItems.Add(new TargetItem((int)Target.MotionControllerAxis2, "Motion Controller Axis 2"));
            _targetItems.Add(new TargetItem((int)Target.MotionControllerAxis3, "Motion Controller Axis 3"));
            _targetItems.Add(new TargetItem((int)Target.MotionControllerSync, "Motion Controller Sync"));
            _selectedTargetItem = _targetItems[0];

            _firmwareLoaderConfig = firmwareLoaderConfig;

            // Goes through the property so the view is notified of the path stored for the valve
            // target.
            ImageFilePath = _firmwareLoaderConfig.GetImageFilePath((int)Target.ValvePic);
            // ExitCode stays 1 until an update completes: it becomes 0 on success, or the loader
            // exception's ErrorCode on a known failure.
            ExitCode = 1;
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// True once an update has completed, either successfully or with a loader exception.
        /// </summary>
        public bool RestartOnClose { get; private set; }

        public bool CommandLineMode { get; set; }

        public int ExitCode { get; private set; }

        public string ImageFilePath
        {
            get
            {
                return _imageFilePath;
            }
            set
            {
                _imageFilePath = value;
                OnPropertyChanged(() => ImageFilePath);
            }
        }

        public bool IsUpdateEnabled
        {
            get
            {
                return _isUpdateEnabled;
            }
            set
            {
                _isUpdateEnabled = value;
                OnPropertyChanged(() => IsUpdateEnabled);
            }
        }

        public string StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                _statusText = value;
                OnPropertyChanged(() => StatusText);
            }
        }

        public bool IsProgressIndeterminate
        {
            get
            {
                return _isProgressIndeterminate;
            }
            set
            {
                _isProgressIndeterminate = value;
                OnPropertyChanged(() => IsProgressIndeterminate);
            }
        }

        public int ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                _progressValue = value;
                OnPropertyChanged(() => ProgressValue);
            }
        }

        public bool IsOtherTargetChecked
        {
            get
            {
                return _isOtherTargetChecked;
            }
            set
            {
                _isOtherTargetChecked = value;
                OnPropertyChanged(() => IsOtherTargetChecked);
                // TargetSelectionVisibility derives from the same field, so it is announced here
                // too.
                OnPropertyChanged(() => TargetSelectionVisibility);

                ResetSelectedTarget(value);
            }
        }

        /// <summary>
        /// Unchecking returns the selection to the first item, which also reloads that target's
        /// stored path; checking leaves both unchanged, and a list of one item is left alone.
        /// </summary>
        private void ResetSelectedTarget(bool isOtherTargetChecked)
        {
            if (isOtherTargetChecked)
                return;

            if (_targetItems == null || _targetItems.Count <= 1)
                return;

            SelectedTarget = _targetItems[0];
        }

        public Visibility TargetSelectionVisibility
        {
            get
            {
                return _isOtherTargetChecked ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public IEnumerable<TargetItem> TargetItems
        {
            get
            {
                return _targetItems;
            }
        }

        public TargetItem SelectedTarget
        {
            get
            {
                return _selectedTargetItem;
            }
            set
            {
                _selectedTargetItem = value;
                OnPropertyChanged(() => SelectedTarget);

                // Changing the target replaces the current path with the one stored for it; value
                // must not be null because its Target is read here.
                ImageFilePath = _firmwareLoaderConfig.GetImageFilePath(value.Target);
            }
        }

        #endregion

        #region "Commands"

        private ICommand _browseCommand;
        public ICommand BrowseCommand
        {
            get
            {
                if (_browseCommand == null)
                {
                    // Created lazily and cached, so each read returns the same instance; the
                    // predicate allows it at any time.
                    _browseCommand = new BaseCommand(Browse, canExecute => true);
                }

                return _browseCommand;
            }
        }

        private void Browse(object args)
        {
            var openFileDialog = new OpenFileDialog();

            openFileDialog.CheckFileExists = true;
            // The filter follows the selected item even when the other-target option is off.
            openFileDialog.Filter = GetFileDialogFilter(SelectedTarget.Target);
            openFileDialog.FilterIndex = 1;
            // ShowDialog returns a nullable bool, so only an explicit true, meaning a file was
            // chosen, changes the path.
            if (openFileDialog.ShowDialog() == true)
            {
                ImageFilePath = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Maps a target to an Open dialog filter string of description|pattern pairs; targets
        /// without a case, such as axis 3, sync and Default, get the *.fw filter.
        /// </summary>
        private string GetFileDialogFilter(int target)
        {
            switch (target)
            {
                case (int)Target.ValvePic: return "Valve files (*.drasatia)|*.drasatia|All files (*.*)|*.*";
                case (int)Target.Cpa: return "CPA files (*.cpa)|*.cpa|All files (*.*)|*.*";
                case (int)Target.Interface: return "Interface files (*.net)|*.net|All files (*.*)|*.*";
                case (int)Target.MotionControllerAxis1: return "Motion Controller Axis 1 files (*.mc1, *.mc)|*.mc1; *.mc|All files (*.*)|*.*";
                case (int)Target.MotionControllerAxis2: return "Motion Controller Axis 2 files (*.mc2, *.mc)|*.mc2; *.mc|All files (*.*)|*.*";
                default: return "Fw files (*.fw)|*.fw|All files (*.*)|*.*";
            }
        }

        private ICommand _startCommand;
        public ICommand StartCommand
        {
            get
            {
                if (_startCommand == null)
                {
                    _startCommand = new BaseCommand(StartUpdate, canExecute => true);
                }

                return _startCommand;
            }
        }

        private void StartUpdate(object args)
        {
            // Target.Default is used unless the other-target option is checked, whichever item is
            // selected.
            int target = (int)Target.Default;

            if (string.IsNullOrEmpty(ImageFilePath))
            {
                ShowMessage("Missing filename for firmware image file that should be downloaded. Please give a valid filename.", "USB Firmware Loader");
                return;
            }

            if (!File.Exists(ImageFilePath))
            {
                ShowMessage("File not found. Please give a valid filename.", "USB Firmware Loader");
                return;
            }

            if (IsOtherTargetChecked)
            {
                target = SelectedTarget.Target;
            }

            // The path is saved under the chosen target before any device access, so it is kept
            // even if the update is cancelled later.
            _firmwareLoaderConfig.SetImageFilePath(target, ImageFilePath);

            // Any DeviceException raised in this block is ignored, and the update still goes on to
            // the worker.
            try
            {
                if (!_device.IsConnected())
                {
                    _device.Connect(false);
                }

                // The controller type check and its confirmation dialog run only interactively;
                // command-line runs skip straight on.
                if (!CommandLineMode)
                {
                    var deviceControllerType = _device.GetControllerType();
                    if (!_firmwareLoader.IsControllerTypeCorrect(deviceControllerType, ImageFilePath, target))
                    {
                        if (MessageBox.Show("Firmware is not compatible with current hardware." + Environment.NewLine + "Do you want to proceed?", 
                            "USB Firmware Loader", 
                            MessageBoxButton.YesNo) == MessageBoxResult.No)
                        {
                            // Answering No leaves the device connected and the UI enabled, since
                            // nothing has been started yet.
                            return;
                        }
                    }
                }

                _device.GetUpdateFirmwareState();
            }
            catch (Communication.DeviceException)
            {
                // ignore exception                
            }

            // IsUpdateEnabled goes false before the worker starts, and FirmwareLoader_OnCompleted
            // sets it back.
            StatusText = "Starting...";
            IsUpdateEnabled = false;

            // disconnect in order to avoid message DdsMessageText.WriteTimeout (while download firmware)
            _device.Disconnect();

            // Results come back through the progress and completion handlers attached in the
            // constructor.
            _firmwareLoader.StartUpdate(ImageFilePath, target, null);
        }

        #endregion

        #region "Events"

        void FirmwareLoader_OnProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            // UserState is applied only when it is a string, so other state objects leave the
            // status text as it was.
            var stateInfo = args.UserState as string;
            if (stateInfo != null)
            {
                StatusText = stateInfo;
            }

            // A percentage of -1 switches the bar to indeterminate and keeps the last
            // ProgressValue; any other value sets the bar directly, so 40 shows 40.
            if (args.ProgressPercentage == -1)
            {
                IsProgressIndeterminate = true;
                return;
            }

            IsProgressIndeterminate = false;
            ProgressValue = args.ProgressPercentage;
        }

        void FirmwareLoader_OnCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // The UI is reset before the result is inspected, so it is usable again even when an
            // error is rethrown below.
            IsUpdateEnabled = true;
            IsProgressIndeterminate = false;
            ProgressValue = 0;

            bool unknownException = false;
            if (args.Error != null)
            {
                StatusText = "Firmware update failed. Click 'Start' button to try again.";

                var firmwareLoaderException = args.Error as FirmwareLoaderException;

                if (firmwareLoaderException != null)
                {
                    // With an inner exception, its message becomes the text and the loader's
                    // message becomes the title.
                    if (firmwareLoaderException.InnerException != null)
                    {
                        ShowMessage(firmwareLoaderException.InnerException.Message, firmwareLoaderException.Message);
                    }
                    else
                    {
                        ShowMessage(firmwareLoaderException.Message, "USB Firmware Loader");
                    }
                    ExitCode = firmwareLoaderException.ErrorCode;
                }
                else
                {
                    // Other error types are rethrown only after the restart attempt, so for them
                    // RestartOnClose stays unchanged and Completed is not raised.
                    unknownException = true;
                }
                // if firmware is corrupt, we cannot execute a RestartDevice command anymore
                try
                {
                    // A restart is attempted after every failed update, and its DeviceException is
                    // ignored.
                    _device.RestartDevice();
                }
                catch (Communication.DeviceException)
                {
                    // ignore exception                
                }

                if (unknownException)
                {
                    throw args.Error;
                }
            }
            else
            {
                ExitCode = 0;
            }

            RestartOnClose = true;

            OnCompleted();
        }

        /// <summary>
        /// All user messages go through here so command-line mode shows none of them; the
        /// compatibility prompt in StartUpdate is guarded separately.
        /// </summary>
        private void ShowMessage(string message, string title)
        {
            if (!CommandLineMode)
            {
                MessageBox.Show(message, title);
            }
        }

        #endregion

        #region "OnEvents"

        public event EventHandler Completed;

        void OnCompleted()
        {
            // The local copy guards against a subscriber leaving between the null check and the
            // call.
            var completed = Completed;
            if (completed != null)
                completed(this, EventArgs.Empty);
        }

        #endregion


    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Firmware.Business;
using QuavoVik.Update.Business.Report;
using QuavoVik.Update.Business.Zip;
using System.ComponentModel;

namespace QuavoVik.Update.Business
{
    /// <summary>
    /// Service which updates different types.
    /// </summary>
    internal class UpdateService
    {
        /// <summary>
        /// The device is shared with the firmware loader and the sequencer, so connection state set
        /// here also affects them.
        /// </summary>
        private readonly IDevice _device;
        private readonly string _serialNumber;
        private readonly IReportService _reportService;
        private readonly IZipFileService _zipFileService;
        private readonly IProgressService _progressService;
        private readonly FirmwareLoaderBackgroundWorker _firmwareLoader;
        private readonly SequencerService _sequencerService;
        /// <summary>
        /// Items are processed one at a time; each completion handler dequeues the next item
        /// through CheckForPendingUpdates.
        /// </summary>
        private readonly Queue<FileType> _updateQueue;
        /// <summary>
        /// Set when an item is dequeued and cleared once the queue is empty. The completion
        /// handlers rely on it being non-null.
        /// </summary>
        private FileType _activeUpdate;


        /// <summary>
        /// Creates and initializes a new instance of the UpdateService class that provides the specified valve device.
        /// </summary>
        /// <param name="device">The device.</param>
        public UpdateService(IDevice device, string serialNumber, IReportService reportService, IZipFileService zipFileService, IProgressService progressService)
        {
            _device = device;
            _serialNumber = serialNumber;
            _reportService = reportService;
            _zipFileService = zipFileService;
            _progressService = progressService;

            _firmwareLoader = new FirmwareLoaderBackgroundWorker(_device);
            _firmwareLoader.ProgressChanged += FirmwareLoader_OnProgressChanged;
            _firmwareLoader.RunWorkerCompleted += FirmwareLoader_OnCompleted;
            _sequencerService = new SequencerService(_device, reportService, _progressService);
            _sequencerService.Completed += Sequencer_OnCompleted;
            
            _updateQueue = new Queue<FileType>();
        }


        /// <summary>
        /// Method that starts the update process 
        /// with the specified update types.
        /// </summary>
        public void Start(IEnumerable<FileType> updates)
        {
            // The report is reset at the start of every run, so lines from an earlier run are
            // discarded.
            _reportService.Init();

            // The device is reconnected so that the device information in the report is current.
            if (_device.IsConnected())
            {
                _device.Disconnect();
            }

            // If the connection fails, the device information is left out of the report, but the
            // queued updates still run.
            try
            {
                _device.Connect(true);
                _reportService.AddDeviceInformation(_device);
            }
            catch (DeviceException)
            {
            }

            foreach (FileType updateType in updates)
            {
                _updateQueue.Enqueue(updateType);
            }

            // This only starts the first item. Later items are started from the completion
            // handlers.
            CheckForPendingUpdates();
        }


        /// <summary>
        /// Method that stops the update process.
        /// </summary>
        public void Stop()
        {
            // Clearing the queue makes the next CheckForPendingUpdates call take the finish
            // branch. An item already running is not interrupted.
            _updateQueue.Clear();
        }


        /// <summary>
        /// Method that checks for pending updates. In case there is an additional update, 
        /// this update is performed. Otherwise the update process is finished.
        /// </summary>
        private void CheckForPendingUpdates()
        {
            if (_updateQueue.Any())
            {
                // The state is set to Running before the file is extracted, so an item whose
                // extraction fails still shows as Running.
                _activeUpdate = _updateQueue.Dequeue();
                _activeUpdate.UpdateState = UpdateState.Running;
                string filePath;
                
                string text = string.Format("Updating '{0}' from '{1}'", _activeUpdate.Name, _activeUpdate.FilePath);
                _reportService.AddReportLine(text);

                // Items from a zip archive are extracted to the temp folder first. Their FilePath
                // holds the entry name inside the archive.
                if (!string.IsNullOrEmpty(_activeUpdate.ZipFilePath))
                {
                    filePath = _zipFileService.Extract(_activeUpdate.ZipFilePath, _activeUpdate.FilePath);
                }
                else
                {
                    filePath = _activeUpdate.FilePath;
                }

                // Firmware
                if (_activeUpdate.Target >= 0)
                {
                    // When validation fails, ValidateFirmware has already called
                    // OnItemCompleted(false). No loader is started here, to avoid completing the
                    // item twice.
                    if (ValidateFirmware(filePath, _activeUpdate.Target))
                    {
                        _firmwareLoader.StartUpdate(filePath, _activeUpdate.Target, _serialNumber);
                    }
                }
                // Configuration/Recipe
                else
                {
                    _sequencerService.StartUpdate(filePath);
                }
            }
            // Terminate update process,
            // because there are no additional files to update
            else
            {
                // The last item is passed to Completed so the progress service can report the
                // final result.
                FileType lastFileType = _activeUpdate;
                _activeUpdate = null;
                _progressService.SetText(string.Empty);
                _progressService.SetProgress(0);
                // This makes WPF re-evaluate command CanExecute, so buttons disabled during the
                // update become available again.
                CommandManager.InvalidateRequerySuggested();
                _progressService.Completed(lastFileType);
            }
        }


        private void FirmwareLoader_OnCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            bool success = true;

            // On error the device is restarted to bring it out of a failed load. A failed restart
            // is ignored, so the failure is still reported.
            if (args.Error != null)
            {
                success = false;
                _reportService.AddReportLine("Error: " + args.Error.Message);
                try
                {
                    _device.RestartDevice();
                }
                catch (DeviceException)
                {
                }
            }

            OnItemCompleted(success);
        }


        private void Sequencer_OnCompleted(object sender, System.EventArgs args)
        {
            OnItemCompleted(_sequencerService.Success);
        }


        private void OnItemCompleted(bool success)
        {
            if (!success)
            {
                _activeUpdate.UpdateState = UpdateState.Failure;
                _reportService.AddReportLine("Update failed");
                Stop();
            }
            else
            {
                _activeUpdate.UpdateState = UpdateState.Success;
                _reportService.AddReportLine("Update success");

                // In case there are additional updates, wait for 1 second.
                if (_updateQueue.Any())
                {
                    // This blocks the calling thread for one second before the next item starts.
                    Thread.Sleep(1000);
                }
            }
            _reportService.AddReportLine(string.Empty);

            // The temp copy is removed using the entry name. DeleteTempFile strips the folder
            // part, so it matches the file that Extract wrote.
            if (!string.IsNullOrEmpty(_activeUpdate.ZipFilePath))
            {
                _zipFileService.DeleteTempFile(_activeUpdate.FilePath);
            }

            // This recursion drives the queue. It runs after failures too, where Stop has emptied
            // the queue, so the run finishes.
            CheckForPendingUpdates();
        }


        /// <summary>
        /// Method that is called on background worker report progress.
        /// </summary>
        private void FirmwareLoader_OnProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            string text = args.UserState as string;
            if (text != null)
            {
                _progressService.SetText(text);
            }
            // UserState may carry a status text. The percentage is always forwarded, even without
            // text.
            _progressService.SetProgress(args.ProgressPercentage);
        }


        /// <summary>
        /// Method that checks whether the current firmware versions on the device match
        /// with the .xc4 file to be updated. Further compatibility checks are carried out.   
        /// Return true if the update process can be started; otherwise false.
        /// </summary>
        private bool CheckFirmwareCompatible(string filePath, int target)
        {
            bool start = true;

            ushort controllerType = _device.GetControllerType();

            // If the controller type does not match, the user can still choose to proceed. Only an
            // explicit No blocks the update.
            if (!_firmwareLoader.IsControllerTypeCorrect(controllerType, filePath, target))
            {
                var result = MessageBox.Show("Firmware is not compatible with current hardware." +
                                     Environment.NewLine + "Do you want to proceed?", "Update Tool",
                                     MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                if (result == MessageBoxResult.No)
                {
                    start = false;
                }
            }

            return start;
        }


        /// <summary>
        /// Method that checks whether different firmware versions are loaded on multiple devices.  
        /// Returns false and informs the user in case the update is not supported.
        /// </summary>
        private bool CheckFirmwareVersions()
        {
            // Disconnect and perform an update scan
            if (_device.IsConnected())
            {
                // The device must be disconnected before DeviceManager scans for devices.
                _device.Disconnect();
            }
            var deviceManager = new DeviceManager();
            deviceManager.BuildDeviceList();
            bool supportsUpdate = deviceManager.SupportsUpdate();
            if (!supportsUpdate)
            {
                MessageBox.Show("Older firmware version is loaded, which does not support multivalve updates."
                                + " Please disconnect other valves to finish the update procedure.", "Update Tool",
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            return supportsUpdate;
        }


        /// <summary>
        /// Method that validated the selected firmware file and its compatibility with device.
        /// </summary>
        /// <param name="filePath">File path of firmware file</param>
        /// <param name="target">Update target type</param>

        private bool ValidateFirmware(string filePath, int target)
        {
            // An exception from the checks is reported and fails the item like a failed check.
            try
            {
                // Older firmware does not support multivalve mode
                if (!CheckFirmwareVersions())
                {
                    _reportService.AddReportLine("Error: Older firmware version is loaded, which does not support multivalve updates.");
                    OnItemCompleted(false);
                    return false;
                }

                if (!_device.IsConnected())
                {
                    // CheckFirmwareVersions left the device disconnected, so the device is
                    // reconnected for the file and controller-type checks.
                    _device.Connect(false);
                }

                // Verify that file exists
                if (!System.IO.File.Exists(filePath))
                {
                    _reportService.AddReportLine("Error: File not found.");
                    OnItemCompleted(false);
                    return false;
                }

                // Verify that firmware file fits to current device
                if (!CheckFirmwareCompatible(filePath, target))
                {
                    _reportService.AddReportLine("Error: Firmware not compatible.");
                    OnItemCompleted(false);
                    return false;
                }

                _device.GetUpdateFirmwareState();
            }
            catch (Exception ex)
            {
                _reportService.AddReportLine("Error: " + ex.Message);
                OnItemCompleted(false);
                return false;
            }
            // The device is disconnected again so the firmware loader can take over the
            // connection.
            _device.Disconnect();
            return true;
        }
    }
}

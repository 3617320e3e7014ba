/*
 * Wraps another IDevice and forwards almost every call to it unchanged, adding user-facing
 * handling of communication failures. When Write, WriteVolatile or WriteLearnData throws a
 * CommunicationException, a message box is shown; for the wrong-access-mode code the user may
 * switch to Local mode, and the write is then tried once more. Start builds an UpdateThread driven
 * through this wrapper, builds a DataManager on top of it, and listens for the thread's
 * communication errors. Disconnect releases both before disconnecting the inner device. On a
 * communication error the wrapper retries the connection for a while and, if that fails, moves to
 * the dispatcher captured at construction to save data, disconnect and show a reconnect dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Sequencer.Business;

namespace QuavoVik.Business
{
    class ErrorHandlingDevice : IDevice
    {
        #region Private Data Members

        private readonly IDevice _device;
        /// <summary>
        /// Communication errors are marshalled back onto this dispatcher so that windows are shown
        /// on the thread that built the wrapper.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Set by Start and cleared by Disconnect, so it is null before the first Start and after
        /// each Disconnect.
        /// </summary>
        private UpdateThread _updateThread;
        /// <summary>
        /// Same lifetime as the update thread; the DataManager property returns this field and is
        /// therefore null outside Start/Disconnect.
        /// </summary>
        private DataManager _dataManager;

        /// <summary>
        /// CommunicationException error code that triggers a Yes/No prompt to switch to Local
        /// access mode and retry the write.
        /// </summary>
        private const int ErrorWrongAccessMode = 80;

        #endregion

        #region Constructor

        public ErrorHandlingDevice(IDevice device)
        {
            _device = device;
            // Dispatcher.CurrentDispatcher belongs to the constructing thread and is created if
            // that thread had none, so the error window later runs on whichever thread built this
            // object.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region IDevice Interface

        public void Connect(bool readParameters)
        {
            _device.Connect(readParameters);
        }

        public void Start()
        {
            // The update thread receives this wrapper, not the inner device, so any calls it makes
            // go through the same forwarding and write handling.
            _updateThread = new UpdateThread(this);
            _updateThread.CommunicationError += OnCommunicationError;

            // DataManager subscribes to the update thread's data events, so the thread has to
            // exist before it is built.
            _dataManager = new DataManager(this, _updateThread);
        }

        public void Disconnect()
        {
            // Unsubscribing before Stop means an error raised while the thread winds down is not
            // handled here.
            if (_updateThread != null)
            {
                _updateThread.CommunicationError -= OnCommunicationError;
                _updateThread.Stop();
                _updateThread = null;
            }

            if (_dataManager != null)
            {
                _dataManager.Dispose();
                _dataManager = null;
            }

            // The inner device is disconnected last, after the update thread and data manager have
            // been released.
            _device.Disconnect();
        }

        public bool IsConnected()
        {
            return _device.IsConnected();
        }

        public ParameterValue Read(IParameter parameterRead)
        {
            return _device.Read(parameterRead);
        }

        /// <summary>
        /// Returns the inner result. After a CommunicationException it returns false, unless the
        /// user accepts the switch to Local mode; the write is then repeated once, and a second
        /// exception reaches the caller.
        /// </summary>
        public bool Write(IParameter parameterWrite, ParameterValue newValue)
        {
            var isWritten = false;
            try
            {
                isWritten = _device.Write(parameterWrite, newValue);
            }
            catch (CommunicationException ex)
            {
                // The parameter name only goes into the error text.
                if (HandleCommunicationException(ex, parameterWrite.Name))
                {
                    isWritten = _device.Write(parameterWrite, newValue);
                }
            }
            return isWritten;
        }

        public void SetAccessMode(AccessMode mode)
        {
            _device.SetAccessMode(mode);
        }

        public AccessMode GetAccessMode()
        {
            return _device.GetAccessMode();
        }

        public IParameterTree GetParameterTree()
        {
            return _device.GetParameterTree();
        }

        public IEnumerable<IParameterTreeItem> GetTreeParameters(IParameterTreeItem treeItem)
        {
            return _device.GetTreeParameters(treeItem);
        }

        public IDisplayElement GetDisplayElement(DisplayElementType type)
        {
            return _device.GetDisplayElement(type);
        }

        public int UpdateDisplayElement(DisplayElementType elementType)
        {
            return _device.UpdateDisplayElement(elementType);
        }

        public void RefreshDisplayElements()
        {
            _device.RefreshDisplayElements();
        }

        public void WriteMemberIdValues(DisplayElementType type, IEnumerable<IParameter> parameterValues)
        {
            _device.WriteMemberIdValues(type, parameterValues);
        }

        public void WriteButtonValues(DisplayElementType type, IEnumerable<float> buttonValues)
        {
            _device.WriteButtonValues(type, buttonValues);
        }

        public void CheckForParameterStatusUpdates()
        {
            _device.CheckForParameterStatusUpdates();
        }

        public string ExecuteCommand(string command, ValueFormat valueFormat)
        {
            return _device.ExecuteCommand(command, valueFormat);
        }

        public void ShowCommunicationLog()
        {
            _device.ShowCommunicationLog();
        }

        public IScaleParameters GetScaleParameters(int index)
        {
            return _device.GetScaleParameters(index);
        }

        public ITraceLogParameters GetTraceLogParameters()
        {
            return _device.GetTraceLogParameters();
        }

        public IEnumerable<IParameter> GetParameterList(ParameterListType listType)
        {
            return _device.GetParameterList(listType);
        }

        public void RestartDevice()
        {
            _device.RestartDevice();
        }

        public ushort GetControllerType()
        {
            return _device.GetControllerType();
        }

        public UpdateFirmwareState GetUpdateFirmwareState()
        {
            return _device.GetUpdateFirmwareState();
        }

        public string GetSerialNumber()
        {
            return _device.GetSerialNumber();
        }

        public void InitStringFormatParameters()
        {
            _device.InitStringFormatParameters();
        }

        public LearnData ReadLearnData()
        {
            return _device.ReadLearnData();
        }

        /// <summary>
        /// Same retry-once pattern as Write, with "Data" as the name shown in the error text.
        /// </summary>
        public void WriteLearnData(int bank, ParameterValue value)
        {
            try
            {
                _device.WriteLearnData(bank, value);
            }
            catch (CommunicationException ex)
            {
                if (HandleCommunicationException(ex, "Data"))
                {
                    _device.WriteLearnData(bank, value);
                }
            }
        }

        public IDeviceTime GetDeviceTime()
        {
            return _device.GetDeviceTime();
        }

        public IPressureSensorParameters GetPressureSensorParameters()
        {
            return _device.GetPressureSensorParameters();
        }

        public IPressureControllerParameters GetPressureControllerParameters()
        {
            return _device.GetPressureControllerParameters();
        }

        public IAdaptiveLearnParameters GetAdaptiveLearnParameters()
        {
            return _device.GetAdaptiveLearnParameters();
        }

        /// <summary>
        /// Handlers are attached straight to the inner device, so subscribers see whatever sender
        /// the inner device passes.
        /// </summary>
        public event EventHandler AccessModeChanged
        {
            add
            {
                _device.AccessModeChanged += value;
            }
            remove
            {
                _device.AccessModeChanged -= value;
            }
        }

        public event EventHandler ControlModeChanged
        {
            add
            {
                _device.ControlModeChanged += value;
            }
            remove
            {
                _device.ControlModeChanged -= value;
            }
        }

        public event EventHandler<ParameterChangedEventArgs> ParameterChanged
        {
            add
            {
                _device.ParameterChanged += value;
            }
            remove
            {
                _device.ParameterChanged -= value;
            }
        }

        public event EventHandler PressureUnitChanged
        {
            add
            {
                _device.PressureUnitChanged += value;
            }
            remove
            {
                _device.PressureUnitChanged -= value;
            }
        }

        #endregion

        #region Error Handling

        /// <summary>
        /// Returns true only when the user agreed to switch to Local mode, and callers use that
        /// result to decide on a retry. Codes up to 128 give an Error box that names the parameter.
        /// Higher codes give a Warning box with just the exception message. The box is shown on the
        /// thread that made the failing write.
        /// </summary>
        private bool HandleCommunicationException(CommunicationException ex, string parameterName)
        {
            string caption;
            string messageString;
            MessageBoxImage messageBoxImage;

            var hasChanged = false;

            if (ex.ErrorCode <= 128)
            {
                caption = "Error";
                messageString = string.Format("Error setting Parameter '{0}'\r\n{1}", parameterName, ex.Message);
                messageBoxImage = MessageBoxImage.Error;
            }
            else
            {
                caption = "Warning";
                messageString = ex.Message;
                messageBoxImage = MessageBoxImage.Warning;
            }

            // Code 80 lies in the error range, so the prompt keeps the Error caption and icon, but
            // its text is replaced with a Yes/No question.
            if (ex.ErrorCode == ErrorWrongAccessMode)
            {
                messageString = "Wrong access mode." + Environment.NewLine + "Do you want to change to Local mode?";
                if (MessageBox.Show(messageString, caption, MessageBoxButton.YesNo, messageBoxImage) ==
                    MessageBoxResult.Yes)
                {
                    // Goes through this wrapper's SetAccessMode, which forwards to the inner
                    // device.
                    SetAccessMode(AccessMode.Local);
                    hasChanged = true;
                }
            }
            else
            {
                MessageBox.Show(messageString, caption, MessageBoxButton.OK, messageBoxImage);
            }

            return hasChanged;
        }

        /// <summary>
        /// Runs on whichever thread raises the update thread's CommunicationError.
        /// </summary>
        private void OnCommunicationError(object sender, EventArgs args)
        {
            // A recording or running trace log gets 20 s of reconnect attempts; otherwise 1 s,
            // which, given the 1 s sleep in TryDeviceConnect, allows about one attempt.
            var timeout = _dataManager.IsRecording || _dataManager.IsTraceLogRunning
                ? TimeSpan.FromSeconds(20)
                : TimeSpan.FromSeconds(1);

            if (!TryDeviceConnect(timeout))
            {
                // Dispatcher.Invoke blocks this thread until the error window loop has finished.
                _dispatcher.Invoke(new Action(ShowCommunicationErrorWindow));
            }
            else
            {
                // After a successful reconnect only the trace log is told; recording carries on.
                if (_dataManager.IsTraceLogRunning)
                {
                    _dataManager.TraceLog.OnValveCommunicationError();
                }
            }
        }

        /// <summary>
        /// Device info is read before Disconnect, so it is still available for the dialog and for
        /// App.Restart.
        /// </summary>
        private void ShowCommunicationErrorWindow()
        {
            var isSequenceRunning = SequenceWorker.IsRunning();
            var deviceInfo = GetDeviceInfo();

            // While a sequence runs, data is not saved, the connection is not torn down, and a
            // later retry only reconnects instead of restarting the application.
            if (!isSequenceRunning)
            {
                if (_dataManager.IsRecording)
                {
                    _dataManager.IsRecording = false;
                    // Recording is stopped first, then the record dialog opens flagged as a
                    // communication error, with analysis not offered.
                    _dataManager.ShowRecordDialog(true, false);
                }

                if (_dataManager.IsTraceLogRunning)
                {
                    _dataManager.SaveTraceLogData();
                }

                // Disconnect stops the update thread and disposes the data manager, which is not
                // used after this point.
                Disconnect();
            }

            var closed = false;
            // Loops until the user cancels, which shuts the application down, or until a reconnect
            // succeeds. An exception from the reconnect is swallowed and the dialog is shown
            // again. deviceInfo is passed by ref, so a change made in the dialog is what
            // App.Restart receives.
            while (!closed)
            {
                if (!DialogFactory.Instance.CreateCommunicationErrorWindow(_device, ref deviceInfo))
                {
                    Application.Current.Shutdown();

                    closed = true;
                }
                else
                {
                    try
                    {
                        var app = (App)Application.Current;
                        if (isSequenceRunning)
                        {
                            app.ConnectToDevice(false);
                        }
                        else
                        {
                            app.Restart(deviceInfo);
                        }

                        closed = true;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Each attempt waits 1 s, reconnects the inner device without reading parameters, and
        /// compares serial numbers. It succeeds only when the stored info reports HasNewFirmware
        /// and the serial number is unchanged. A DeviceException ends just that attempt; other
        /// exceptions propagate. The deadline is checked before each attempt, so 20 s allows up to
        /// about 20 tries.
        /// </summary>
        public bool TryDeviceConnect(TimeSpan timeout)
        {
            var connected = false;
            var oldDeviceInfo = _device.GetDeviceInfo();
            var endTime = DateTime.Now.Add(timeout);

            while (!connected && DateTime.Now < endTime)
            {
                try
                {
                    Thread.Sleep(1000);
                    _device.Disconnect();
                    _device.Connect(false);
                    var serialNumber = _device.GetSerialNumber();
                    if (oldDeviceInfo.HasNewFirmware && oldDeviceInfo.SerialNumber == serialNumber)
                    {
                        connected = true;
                    }
                }
                catch (DeviceException)
                {
                }
            }
            return connected;
        }
        #endregion

        #region IDevice Interface

        /// <summary>
        /// Null before Start and after Disconnect.
        /// </summary>
        public IDataManager DataManager
        {
            get { return _dataManager; }
        }

        public IParameter GetParameterFromId(uint id)
        {
            return _device.GetParameterFromId(id);
        }

        public uint GetStartUpCounter()
        {
            return _device.GetStartUpCounter();
        }

        public void WaitForRestart(uint startUpCounter)
        {
            _device.WaitForRestart(startUpCounter);
        }

        public DeviceFunctions GetDeviceFunctions()
        {
            return _device.GetDeviceFunctions();
        }

        public bool IsInternalServiceActive()
        {
            return _device.IsInternalServiceActive();
        }

        public bool IsErrorControlMode()
        {
            return _device.IsErrorControlMode();
        }

        public IEnumerable<uint> GetErrorModeParameterIds()
        {
            return _device.GetErrorModeParameterIds();
        }

        public DeviceInfo GetDeviceInfo()
        {
            return _device.GetDeviceInfo();
        }

        public uint GetRestartParameterId()
        {
            return _device.GetRestartParameterId();
        }

        public IGateAdjustmentParameters GetGateAdjustmentParameters()
        {
            return _device.GetGateAdjustmentParameters();
        }

        /// <summary>
        /// Unlike Write, exceptions from the inner device pass straight through.
        /// </summary>
        public void WriteWithoutScale(IParameter parameterWrite, ParameterValue newValue)
        {
            _device.WriteWithoutScale(parameterWrite, newValue);
        }

        /// <summary>
        /// Same retry-once handling as Write.
        /// </summary>
        public bool WriteVolatile(IParameter parameterWrite, ParameterValue newValue)
        {
            var isWritten = false;
            try
            {
                isWritten = _device.WriteVolatile(parameterWrite, newValue);
            }
            catch (CommunicationException ex)
            {
                if (HandleCommunicationException(ex, parameterWrite.Name))
                {
                    isWritten = _device.WriteVolatile(parameterWrite, newValue);
                }
            }
            return isWritten;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication
{
    /// <summary>
    /// Provides thread-safe access to IDevice methods by synchronizing all calls to the underlying device.
    /// </summary>
    internal class ThreadSafeDevice : IDevice
    {
        private readonly IDevice _device;
        private readonly object _lockObject;

        /// <summary>
        /// Creates a new instance of ThreadSafeDevice.
        /// </summary>
        /// <param name="device">The device to wrap with thread-safe access.</param>
        public ThreadSafeDevice(IDevice device)
        {
            // The wrapped device is held but not checked for null here; a null device only fails
            // at the first call or event subscription.
            _device = device;
            // A private lock object, never exposed, so outside code cannot lock on it and deadlock
            // with the wrapper; every device call in this class serializes on it.
            _lockObject = new object();
        }

        #region Connection Methods

        /// <summary>
        /// Connects to the device by searching for it in all available interfaces.
        /// </summary>
        /// <param name="readParameters">If true reads all parameters after the connection.</param>
        public void Connect(bool readParameters)
        {
            // Each method takes the same lock for exactly one wrapped call, so a sequence such as
            // reading then writing is not atomic: another thread can run between the two calls.
            lock (_lockObject)
            {
                // Connecting with readParameters set to true reads all parameters inside this
                // lock, so other threads wait for the full read before any call of theirs runs.
                _device.Connect(readParameters);
            }
        }

        /// <summary>
        /// Disconnects the device.
        /// </summary>
        public void Disconnect()
        {
            lock (_lockObject)
            {
                _device.Disconnect();
            }
        }

        /// <summary>
        /// Indicates if the device is connected.
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            // The result can be stale as soon as the lock is released, since another thread may
            // disconnect straight afterwards.
            lock (_lockObject)
            {
                return _device.IsConnected();
            }
        }

        #endregion

        #region Parameter Access

        /// <summary>
        /// Gets the value for a given parameter from the device.
        /// </summary>
        /// <param name="parameterRead">Parameter to read.</param>
        /// <returns>Value of the parameter from the device.</returns>
        public ParameterValue Read(IParameter parameterRead)
        {
            lock (_lockObject)
            {
                return _device.Read(parameterRead);
            }
        }

        /// <summary>
        /// Writes a new value to a given parameter on the device.
        /// </summary>
        /// <param name="parameterWrite">Parameter to change.</param>
        /// <param name="newValue">New value for the parameter.</param>
        /// <returns>True if the parameter changed without errors. False otherwise. (For Mono8/16/32 parameters the result is always true)</returns>
        public bool Write(IParameter parameterWrite, ParameterValue newValue)
        {
            lock (_lockObject)
            {
                // Write and WriteVolatile share the lock with every other call, so a write never
                // overlaps a read, display update or command on the same connection.
                return _device.Write(parameterWrite, newValue);
            }
        }

        #endregion

        #region AccessMode Methods

        /// <summary>
        /// Sets a new AccessMode for device operations.
        /// </summary>
        /// <param name="mode">The new AccessMode</param>
        public void SetAccessMode(AccessMode mode)
        {
            lock (_lockObject)
            {
                // Setting the access mode under the lock keeps a concurrent read or write from
                // running between the mode change and the next operation's start; the
                // AccessModeChanged handlers run from the wrapped call.
                _device.SetAccessMode(mode);
            }
        }

        /// <summary>
        /// Gets the current AccessMode for device operations.
        /// </summary>
        /// <returns>The current AccessMode</returns>
        public AccessMode GetAccessMode()
        {
            lock (_lockObject)
            {
                return _device.GetAccessMode();
            }
        }

        #endregion

        #region ParameterTree Methods

        /// <summary>
        /// Gets the parameter tree from the device.
        /// </summary>
        /// <returns></returns>
        public IParameterTree GetParameterTree()
        {
            lock (_lockObject)
            {
                // The returned tree object is used outside the lock; calls made on it directly do
                // not pass through this wrapper and are not serialized with the other device
                // operations.
                return _device.GetParameterTree();
            }
        }

        /// <summary>
        /// Gets all parameters from a given tree item defined in the parameter tree file.
        /// </summary>
        /// <param name="treeItem">The tree item to get the parameters from.</param>
        /// <returns></returns>
        public IEnumerable<IParameterTreeItem> GetTreeParameters(IParameterTreeItem treeItem)
        {
            lock (_lockObject)
            {
                // The lock covers only the call that returns the sequence; if the device hands
                // back a lazily evaluated enumerable, enumerating it later runs outside the lock.
                return _device.GetTreeParameters(treeItem);
            }
        }

        #endregion

        #region DisplayElement Methods

        /// <summary>
        /// Gets a DisplayElement from the device.
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        public IDisplayElement GetDisplayElement(DisplayElementType elementType)
        {
            lock (_lockObject)
            {
                return _device.GetDisplayElement(elementType);
            }
        }

        /// <summary>
        /// Updates the given display element from the device.
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        public int UpdateDisplayElement(DisplayElementType elementType)
        {
            lock (_lockObject)
            {
                return _device.UpdateDisplayElement(elementType);
            }
        }

        /// <summary>
        /// Refreshes all parameters from all display elements of the device.
        /// </summary>
        public void RefreshDisplayElements()
        {
            lock (_lockObject)
            {
                _device.RefreshDisplayElements();
            }
        }

        /// <summary>
        /// Writes all member IDs to a given display element.
        /// </summary>
        /// <param name="type">The display element.</param>
        /// <param name="parameterValues">The ids and values.</param>
        public void WriteMemberIdValues(DisplayElementType type, IEnumerable<IParameter> parameterValues)
        {
            lock (_lockObject)
            {
                _device.WriteMemberIdValues(type, parameterValues);
            }
        }

        /// <summary>
        /// Writes a list of values to the button fields of a display element.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="buttonValues"></param>
        public void WriteButtonValues(DisplayElementType type, IEnumerable<float> buttonValues)
        {
            lock (_lockObject)
            {
                _device.WriteButtonValues(type, buttonValues);
            }
        }

        #endregion

        #region Miscellaneous Methods

        /// <summary>
        /// Explicitly checks for parameter value changes by the user.
        /// This method needs to be preiodically called if control of event triggering is required over a time period.
        /// </summary>
        public void CheckForParameterStatusUpdates()
        {
            lock (_lockObject)
            {
                // Called periodically from a polling thread, this competes with the other threads
                // for the lock; parameter change events raised during it come from the wrapped
                // device while the lock is held.
                _device.CheckForParameterStatusUpdates();
            }
        }

        /// <summary>
        /// Executes a simple text command.
        /// </summary>
        /// <param name="command">The command to send</param>
        /// <param name="valueFormat">Determines decimal or hex format for response.</param>
        /// <returns></returns>
        public string ExecuteCommand(string command, ValueFormat valueFormat)
        {
            lock (_lockObject)
            {
                // Raw text commands go over the same serialized connection, so a command cannot
                // interleave with parameter traffic from other threads.
                return _device.ExecuteCommand(command, valueFormat);
            }
        }

        /// <summary>
        /// Shows the GUI to send commands and receive the responses via log.
        /// </summary>
        public void ShowCommunicationLog()
        {
            lock (_lockObject)
            {
                // The lock is held for as long as the wrapped call takes to return; if it stays
                // open until the log window is closed, every other thread's device access waits
                // until then.
                _device.ShowCommunicationLog();
            }
        }

        /// <summary>
        /// Gets the scaling parameters for the SETPOINT/FEEBACK values of the device.
        /// </summary>
        /// <param name="index">Index of the scale.</param>
        /// <returns></returns>
        public IScaleParameters GetScaleParameters(int index)
        {
            lock (_lockObject)
            {
                // The returned scale parameter object is used outside the lock, so access through
                // it is not covered by this wrapper's synchronization.
                return _device.GetScaleParameters(index);
            }
        }

        /// <summary>
        /// Gets the <see cref="ITraceLogParameters"/> for trace log related parameters of the device.
        /// </summary>
        /// <returns></returns>
        public ITraceLogParameters GetTraceLogParameters()
        {
            lock (_lockObject)
            {
                return _device.GetTraceLogParameters();
            }
        }

        /// <summary>
        /// Gets the parameter list according to the given list type from the device.
        /// </summary>
        /// <param name="listType"></param>
        /// <returns></returns>
        public IEnumerable<IParameter> GetParameterList(ParameterListType listType)
        {
            lock (_lockObject)
            {
                // As with the tree parameters, the returned sequence is used by the caller after
                // the lock is released, so any later enumeration is not serialized with other
                // device calls.
                return _device.GetParameterList(listType);
            }
        }

        /// <summary>
        /// Restarts the device.
        /// </summary>
        public void RestartDevice()
        {
            lock (_lockObject)
            {
                // Restarting under the lock keeps other threads from starting a read or write on
                // the connection partway through the restart request.
                _device.RestartDevice();
            }
        }

        /// <summary>
        /// Reads the controller type from the device.
        /// </summary>
        /// <returns></returns>
        public ushort GetControllerType()
        {
            lock (_lockObject)
            {
                return _device.GetControllerType();
            }
        }

        /// <summary>
        /// Gets the UpdateFirmwareState from the device.
        /// </summary>
        /// <returns></returns>
        public UpdateFirmwareState GetUpdateFirmwareState()
        {
            lock (_lockObject)
            {
                return _device.GetUpdateFirmwareState();
            }
        }

        /// <summary>
        /// Gets the serial number from the device.
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            lock (_lockObject)
            {
                return _device.GetSerialNumber();
            }
        }

        /// <summary>
        /// Creates all parameter objects for parameters that have a unit scaling and need a StringFormat to convert the value to a text for display.
        /// </summary>
        public void InitStringFormatParameters()
        {
            lock (_lockObject)
            {
                _device.InitStringFormatParameters();
            }
        }

        /// <summary>
        /// Reads all learn data from the device.
        /// </summary>
        /// <returns></returns>
        public LearnData ReadLearnData()
        {
            lock (_lockObject)
            {
                return _device.ReadLearnData();
            }
        }

        /// <summary>
        /// Writes a learn value for a given learn bank.
        /// <remarks>Writing this parameter invokes a controlled learn cycle. This will take some time.</remarks>
        /// </summary>
        /// <param name="bank">The learn bank.</param>
        /// <param name="value">New value.</param>
        public void WriteLearnData(int bank, ParameterValue value)
        {
            lock (_lockObject)
            {
                // The learn cycle runs while the lock is held, so all other device calls from any
                // thread wait until it finishes.
                _device.WriteLearnData(bank, value);
            }
        }

        /// <summary>
        /// Gets the <see cref="IDeviceTime"/> for the device time related parameters .
        /// </summary>
        /// <returns></returns>
        public IDeviceTime GetDeviceTime()
        {
            lock (_lockObject)
            {
                return _device.GetDeviceTime();
            }
        }

        /// <summary>
        /// Gets the <see cref="IPressureSensorParameters"/> for the pressure parameters.
        /// </summary>
        /// <returns></returns>
        public IPressureSensorParameters GetPressureSensorParameters()
        {
            lock (_lockObject)
            {
                return _device.GetPressureSensorParameters();
            }
        }

        /// <summary>
        /// Gets the <see cref="IPressureControllerParameters"/> for the PRAC parameters.
        /// </summary>
        /// <returns></returns>
        public IPressureControllerParameters GetPressureControllerParameters()
        {
            lock (_lockObject)
            {
                return _device.GetPressureControllerParameters();
            }
        }

        /// <summary>
        /// Gets the parameter list for adaptive learn mode parameter set.
        /// </summary>
        /// <returns></returns>
        public IAdaptiveLearnParameters GetAdaptiveLearnParameters()
        {
            lock (_lockObject)
            {
                return _device.GetAdaptiveLearnParameters();
            }
        }

        /// <summary>
        /// Gets a parameter from a given ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IParameter GetParameterFromId(uint id)
        {
            lock (_lockObject)
            {
                return _device.GetParameterFromId(id);
            }
        }

        /// <summary>
        /// Gets the start up counter.
        /// It is incremented at each restart of the controller.
        /// </summary>
        /// <returns></returns>
        public uint GetStartUpCounter()
        {
            lock (_lockObject)
            {
                return _device.GetStartUpCounter();
            }
        }

        /// <summary>
        /// Waits until the controller has restarted.
        /// </summary>
        /// <param name="startUpCounter">Start up counter before restart.</param>
        public void WaitForRestart(uint startUpCounter)
        {
            // Read the start up counter with GetStartUpCounter before triggering the restart and
            // pass that value here; reading it afterwards can give the already incremented value.
            lock (_lockObject)
            {
                // This holds the lock for the whole wait, so every other thread calling into the
                // wrapper blocks until the restart is detected or the wrapped call gives up.
                _device.WaitForRestart(startUpCounter);
            }
        }

        /// <summary>
        /// Gets the <see cref="DeviceFunctions"/>
        /// </summary>
        /// <returns></returns>
        public DeviceFunctions GetDeviceFunctions()
        {
            lock (_lockObject)
            {
                return _device.GetDeviceFunctions();
            }
        }

        /// <summary>
        /// Indicates if the device is in internal service mode for development only.
        /// </summary>
        /// <remarks>It is necessary to restart the controller when switching into the mode.</remarks>
        /// <returns></returns>
        public bool IsInternalServiceActive()
        {
            lock (_lockObject)
            {
                return _device.IsInternalServiceActive();
            }
        }

        /// <summary>
        /// Indicates if the device is in error control mode.
        /// </summary>
        /// <returns></returns>
        public bool IsErrorControlMode()
        {
            lock (_lockObject)
            {
                return _device.IsErrorControlMode();
            }
        }

        /// <summary>
        /// Gets the parameter id's that are written to the nv-memory when restart is sent during control mode.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<uint> GetErrorModeParameterIds()
        {
            lock (_lockObject)
            {
                // The returned ids are read by the caller outside the lock; only the call that
                // produces the sequence is serialized.
                return _device.GetErrorModeParameterIds();
            }
        }

        /// <summary>
        /// Gets the device information from the device.
        /// </summary>
        /// <returns></returns>
        public DeviceInfo GetDeviceInfo()
        {
            lock (_lockObject)
            {
                return _device.GetDeviceInfo();
            }
        }

        /// <summary>
        /// Gets the restart parameter id.
        /// </summary>
        /// <returns></returns>
        public uint GetRestartParameterId()
        {
            lock (_lockObject)
            {
                return _device.GetRestartParameterId();
            }
        }

        /// <summary>
        /// Gets the <see cref="IGateAdjustmentParameters"/> for the gate adjustment parameters.
        /// </summary>
        /// <returns></returns>
        public IGateAdjustmentParameters GetGateAdjustmentParameters()
        {
            lock (_lockObject)
            {
                return _device.GetGateAdjustmentParameters();
            }
        }

        /// <summary>
        /// Writes a new value to a given parameter. The value is interpreted as NOT BEING SCALED and will be filled into the unscaled PDO variable of the parameter.
        /// </summary>
        /// <param name="parameterWrite">Parameter to change.</param>
        /// <param name="newValue">New value for the parameter.</param>
        public void WriteWithoutScale(IParameter parameterWrite, ParameterValue newValue)
        {
            lock (_lockObject)
            {
                _device.WriteWithoutScale(parameterWrite, newValue);
            }
        }

        /// <summary>
        /// Writes a new value to a given parameter on the device volatile (RAM).
        /// </summary>
        /// <param name="parameterWrite">Parameter to change.</param>
        /// <param name="newValue">New value for the parameter.</param>
        /// <returns>True if the parameter changed without errors. False otherwise. (For Mono8/16/32 parameters the result is always true)</returns>
        public bool WriteVolatile(IParameter parameterWrite, ParameterValue newValue)
        {
            lock (_lockObject)
            {
                // Same locking as Write; only the target memory on the device differs.
                return _device.WriteVolatile(parameterWrite, newValue);
            }
        }

        #endregion

        #region IDevice Event Implementation

        /// <summary>
        /// Event is raised when the <see cref="AccessMode"/> is changed by <see cref="IDevice.SetAccessMode(AccessMode)"/>.
        /// </summary>
        public event EventHandler AccessModeChanged
        {
            // The add and remove accessors take no lock: subscriptions go straight to the wrapped
            // device, so handlers run on whatever thread that device raises them, not under this
            // wrapper's lock.
            add
            {
                // Calling any method of this wrapper from inside a handler waits on the lock, so a
                // handler raised by a thread that already holds it re-enters freely, while a
                // handler raised from another thread during a locked call blocks until that call
                // returns.
                _device.AccessModeChanged += value;
            }
            remove
            {
                _device.AccessModeChanged -= value;
            }
        }

        /// <summary>
        /// Event is raised when the ControlMode is changed by pressing the selchange key.
        /// </summary>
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

        /// <summary>
        /// Event is raised when a parameter value changes on the device or it has been written and the device acknowledges the new value.
        /// </summary>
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

        /// <summary>
        /// Event is raised when the pressure unit is changed.
        /// </summary>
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
    }
}

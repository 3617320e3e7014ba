/*
 * Wraps another IDevice and records the calls made on it in the shared communication log. Most
 * methods first write an entry naming the operation, then forward the call; if it throws, the
 * exception's message is logged as a software error and the exception is rethrown unchanged. Some
 * members, such as IsConnected, GetParameterTree and GetSerialNumber, are forwarded without any
 * logging. The events hand each subscription straight to the wrapped device, so handlers attach to
 * that device itself.
 */
using System;
using System.Collections.Generic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;
using QuavoVik.Communication.Protocol;

namespace QuavoVik.Communication
{
  /// <summary>
  /// Has no state of its own besides the wrapped device; every member delegates to it, and this
  /// class adds only log output.
  /// </summary>
  class LoggingDevice : IDevice
  {
    readonly IDevice _device;

    public LoggingDevice(IDevice device)
    {
      _device = device;
    }

    #region IDevice Members

    public void Connect(bool readParameters)
    {
      // The entry is written before the call, so a failed connect still leaves the attempt
      // followed by its error in the log.
      AddLogEntry("Connecting to device");
      try
      {
        _device.Connect(readParameters);
      }
      catch (Exception ex)
      {
        LogException(ex);
        // A bare throw keeps the original exception object and its stack trace, so callers see the
        // wrapped device's error exactly as it was raised.
        throw;
      }
    }

    public void Disconnect()
    {
      AddLogEntry("Disconnect");
      try
      {
        _device.Disconnect();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public bool IsConnected()
    {
      // Neither the call nor any exception it throws is logged; errors reach the caller without an
      // entry.
      return _device.IsConnected();
    }

    public ParameterValue Read(IParameter parameterRead)
    {
      // Only the parameter name goes to the log, never the value that was read.
      AddLogEntry("Read:" + parameterRead.Name);
      try
      {
        return _device.Read(parameterRead);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public bool Write(IParameter parameterWrite, ParameterValue newValue)
    {
      // The value being written is not logged, only the parameter name.
      AddLogEntry("Write: " + parameterWrite.Name);
      try
      {
        return _device.Write(parameterWrite, newValue);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public void SetAccessMode(AccessMode mode)
    {
      // The requested mode is not part of the entry, only the operation name.
      AddLogEntry("SetAccessMode");
      try
      {
        _device.SetAccessMode(mode);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public AccessMode GetAccessMode()
    {
      AddLogEntry("GetAccessMode");
      try
      {
        return _device.GetAccessMode();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public IParameterTree GetParameterTree()
    {
      return _device.GetParameterTree();
    }

    public IEnumerable<IParameterTreeItem> GetTreeParameters(IParameterTreeItem treeItem)
    {
      // A null tree item is logged as "<Root>" but passed on as null, so the wrapped device
      // decides what null means.
      AddLogEntry("GetTreeParameters: " + (treeItem == null ? "<Root>" : treeItem.Name));
      try
      {
        // If the returned sequence is evaluated lazily, errors raised while it is enumerated occur
        // after this try has exited and are not logged.
        return _device.GetTreeParameters(treeItem);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public IDisplayElement GetDisplayElement(DisplayElementType type)
    {
      return _device.GetDisplayElement(type);
    }

    /// <summary>
    /// Exceptions are logged but a successful call writes no entry, unlike RefreshDisplayElements
    /// below.
    /// </summary>
    public int UpdateDisplayElement(DisplayElementType elementType)
    {
      try
      {
        return _device.UpdateDisplayElement(elementType);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public void RefreshDisplayElements()
    {
      AddLogEntry("RefreshDisplayElements");
      try
      {
        _device.RefreshDisplayElements();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public void WriteMemberIdValues(DisplayElementType type, IEnumerable<IParameter> parameterValues)
    {
      AddLogEntry("WriteMemberIdValues");
      try
      {
        _device.WriteMemberIdValues(type, parameterValues);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }


    public void WriteButtonValues(DisplayElementType type, IEnumerable<float> buttonValues)
    {
      AddLogEntry("WriteButtonValues");
      try
      {
        _device.WriteButtonValues(type, buttonValues);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public event EventHandler AccessModeChanged
    {
      // The handler is added to the wrapped device's event, so it is raised with whatever sender
      // that device passes and can be removed here or on the wrapped device.
      add { _device.AccessModeChanged += value; }
      remove { _device.AccessModeChanged -= value; }
    }

    public event EventHandler ControlModeChanged
    {
      add { _device.ControlModeChanged += value; }
      remove { _device.ControlModeChanged -= value; }
    }

    public event EventHandler<ParameterChangedEventArgs> ParameterChanged
    {
      add { _device.ParameterChanged += value; }
      remove { _device.ParameterChanged -= value; }
    }

    public event EventHandler PressureUnitChanged
    {
      add { _device.PressureUnitChanged += value; }
      remove { _device.PressureUnitChanged -= value; }
    }

    public void CheckForParameterStatusUpdates()
    {
      AddLogEntry("CheckForParameterStatusUpdates");
      try
      {
        _device.CheckForParameterStatusUpdates();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    void AddLogEntry(string message)
    {
      // Every entry, from any wrapper instance, goes to the single shared
      // CommunicationLog.Instance.
      CommunicationLog.Instance.AddEntry(message);
    }

    void LogException(Exception ex)
    {
      // Only the message is written; the exception type and stack trace stay with the rethrown
      // exception.
      CommunicationLog.Instance.AddEntry("Software Error: " + ex.Message);
    }

    /// <summary>
    /// Neither the command text nor any exception is logged for this call.
    /// </summary>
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
      // The entry is written before the restart is requested, so it appears even if the device
      // drops the connection during the call.
      AddLogEntry("Restarting Device");
      try
      {
        _device.RestartDevice();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public ushort GetControllerType()
    {
      AddLogEntry("GetControllerType");
      try
      {
        return _device.GetControllerType();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    /// <summary>
    /// From here through WriteVolatile a successful call writes nothing; only exceptions reach the
    /// log.
    /// </summary>
    public UpdateFirmwareState GetUpdateFirmwareState()
    {
      try
      {
        return _device.GetUpdateFirmwareState();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public IPressureSensorParameters GetPressureSensorParameters()
    {
      try
      {
        return _device.GetPressureSensorParameters();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public IPressureControllerParameters GetPressureControllerParameters()
    {
      try
      {
        return _device.GetPressureControllerParameters();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public IAdaptiveLearnParameters GetAdaptiveLearnParameters()
    {
      try
      {
        return _device.GetAdaptiveLearnParameters();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public IParameter GetParameterFromId(uint id)
    {
      try
      {
        return _device.GetParameterFromId(id);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public uint GetStartUpCounter()
    {
      try
      {
        return _device.GetStartUpCounter();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public void WaitForRestart(uint startUpCounter)
    {
      try
      {
        // The counter is forwarded unchanged; this wrapper neither checks it nor logs it.
        _device.WaitForRestart(startUpCounter);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public DeviceFunctions GetDeviceFunctions()
    {
      try
      {
        return _device.GetDeviceFunctions();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }


    public bool IsInternalServiceActive()
    {
      try
      {
        return _device.IsInternalServiceActive();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public bool IsErrorControlMode()
    {
      try
      {
        return _device.IsErrorControlMode();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    // Error control mode
    public IEnumerable<uint> GetErrorModeParameterIds()
    {
      try
      {
        return _device.GetErrorModeParameterIds();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public DeviceInfo GetDeviceInfo()
    {
      try
      {
        // The DeviceInfo from the wrapped device is returned as it is, not copied.
        return _device.GetDeviceInfo();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public uint GetRestartParameterId()
    {
      try
      {
        return _device.GetRestartParameterId();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public IGateAdjustmentParameters GetGateAdjustmentParameters()
    {
      try
      {
        return _device.GetGateAdjustmentParameters();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public void WriteWithoutScale(IParameter parameterWrite, ParameterValue newValue)
    {
      try
      {
        // Exceptions are logged here and rethrown, just as for Write, but a successful write
        // leaves no entry.
        _device.WriteWithoutScale(parameterWrite, newValue);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public bool WriteVolatile(IParameter parameterWrite, ParameterValue newValue)
    {
      try
      {
        return _device.WriteVolatile(parameterWrite, newValue);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public string GetSerialNumber()
    {
      // Passed straight through with no entry and no exception logging, as is
      // InitStringFormatParameters.
      return _device.GetSerialNumber();
    }

    #endregion
    #region IDevice Members


    public void InitStringFormatParameters()
    {
      _device.InitStringFormatParameters();
    }

    #endregion

    #region IDevice Members


    public LearnData ReadLearnData()
    {
      // Only the operation name is logged; the banks read are not listed.
      AddLogEntry("ReadLearnData");
      try
      {
        return _device.ReadLearnData();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    public void WriteLearnData(int bank, ParameterValue value)
    {
      // The bank number and the value written are not recorded, only the operation name.
      AddLogEntry("WriteLearnData");
      try
      {
        _device.WriteLearnData(bank, value);
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    #endregion

    #region IDevice Members


    public IDeviceTime GetDeviceTime()
    {
      // Logs the request, then forwards it; the returned device time object is passed back
      // unchanged.
      AddLogEntry("GetDeviceTime");
      try
      {
        return _device.GetDeviceTime();
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }
    }

    #endregion
  }
}

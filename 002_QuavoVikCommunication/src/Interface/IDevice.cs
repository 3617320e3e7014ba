/*
 * Public contract for one connected valve controller: connect and disconnect, read and write
 * IParameter values, manage access mode, browse the parameter tree, and drive display elements and
 * parameter lists. It also hands out grouped parameter sets for sensors, pressure controllers,
 * adaptive learn and gate adjustment, and exposes restart, startup counter and firmware update
 * state. Changes reach callers through the ParameterChanged, ControlModeChanged, AccessModeChanged
 * and PressureUnitChanged events.
 */
using System;
using System.Collections.Generic;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IDevice
    {
        void Connect(bool readParameters);
        void Disconnect();

        bool IsConnected();

        event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        ParameterValue Read(IParameter parameterRead);
        bool Write(IParameter parameterWrite, ParameterValue newValue);

        void SetAccessMode(AccessMode mode);
        AccessMode GetAccessMode();

        IParameterTree GetParameterTree();
        IEnumerable<IParameterTreeItem> GetTreeParameters(IParameterTreeItem treeItem);

        IDisplayElement GetDisplayElement(DisplayElementType type);

        int UpdateDisplayElement(DisplayElementType elementType);
        void RefreshDisplayElements();

        void WriteMemberIdValues(DisplayElementType type, IEnumerable<IParameter> parameterValues);
        void WriteButtonValues(DisplayElementType type, IEnumerable<float> buttonValues);

        void CheckForParameterStatusUpdates();

        /// <summary>
        /// The ValueFormat argument is Hexadecimal or Decimal.
        /// </summary>
        string ExecuteCommand(string command, ValueFormat valueFormat);
        void ShowCommunicationLog();

        /// <summary>
        /// ParameterId.Cpa.GetSettingsId maps an index like this to Settings + (index &lt;&lt; 8),
        /// so index 2 gives 0x1E040200, the group that holds SettingsPressureUnit at 0x1E040201.
        /// </summary>
        IScaleParameters GetScaleParameters(int index);
        ITraceLogParameters GetTraceLogParameters();
        IEnumerable<IParameter> GetParameterList(ParameterListType listType);
        event EventHandler ControlModeChanged;
        void RestartDevice();
        ushort GetControllerType();
        UpdateFirmwareState GetUpdateFirmwareState();
        string GetSerialNumber();

        event EventHandler AccessModeChanged;
        event EventHandler PressureUnitChanged;

        void InitStringFormatParameters();

        LearnData ReadLearnData();
        void WriteLearnData(int bank, ParameterValue value);
        IDeviceTime GetDeviceTime();

        IPressureSensorParameters GetPressureSensorParameters();
        IPressureControllerParameters GetPressureControllerParameters();
        IAdaptiveLearnParameters GetAdaptiveLearnParameters();
        // ReSharper disable once InconsistentNaming
        IGateAdjustmentParameters GetGateAdjustmentParameters();

        IParameter GetParameterFromId(uint id);
        uint GetStartUpCounter();
        /// <summary>
        /// WaitForRestart takes the uint that GetStartUpCounter returns, so the counter is read
        /// before the restart being waited for.
        /// </summary>
        void WaitForRestart(uint startUpCounter);
        DeviceFunctions GetDeviceFunctions();
        bool IsInternalServiceActive();
        bool IsErrorControlMode();
        IEnumerable<uint> GetErrorModeParameterIds();
        DeviceInfo GetDeviceInfo();
        // ReSharper restore InconsistentNaming

        uint GetRestartParameterId();
        void WriteWithoutScale(IParameter parameterWrite, ParameterValue newValue);
        bool WriteVolatile(IParameter parameterWrite, ParameterValue newValue);

        // ReSharper restore UnusedMemberInHierarchy.Global
    }
}

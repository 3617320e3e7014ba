/*
 * Connects to one device through an ICommunication channel and exposes that device's parameters,
 * display elements and services by id. The channel is created on the first Connect and reused by
 * later ones. Connect(true) fills a ParameterDictionary from the device's parameter tree and
 * builds one DisplayElement per display group. Nearly every other method looks parameters up in
 * that dictionary and reads or writes them through the channel, so Connect must come first, and
 * Connect(true) before any lookup by id. Value-changed notifications from the access mode, control
 * mode and pressure unit parameters are raised again as this class's events, and
 * CheckForParameterStatusUpdates raises ParameterChanged after polling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;
using QuavoVik.Communication.Protocol;

namespace QuavoVik.Communication
{
    /// <summary>
    /// Represents an actual device that consists of parameters
    /// </summary>
    internal class Device : IDevice
    {
        /// <summary>
        /// GetTraceLogParameters shifts this id right by 16 bits to get the tree item to load. The
        /// other ids below are display group ids passed to the DisplayElement constructor.
        /// </summary>
        private const uint _TraceLogId = ParameterId.Cpa.TraceLogId;
        private const uint _IdValveStatus = ParameterId.Cpa.ValveStatus;
        private const uint _IdButtons = ParameterId.Cpa.Buttons;
        private const uint _IdLedDisplay = ParameterId.Cpa.LedDisplay;
        private const uint _IdPositionControls = ParameterId.Cpa.PositionControls;
        private const uint _IdPressureControls = ParameterId.Cpa.PressureControls;
        private const uint _IdChart = ParameterId.Cpa.Chart;

        /// <summary>
        /// Stays null until the first Connect and is then kept, also across Disconnect, so the
        /// reconnects made by WaitForRestart reuse the same instance.
        /// </summary>
        private ICommunication _communication;

        /// <summary>
        /// Only InitializeParameters fills this, through Connect(true). Its indexer throws
        /// KeyNotFoundException for an id the device did not report, which several methods catch
        /// and many do not.
        /// </summary>
        private readonly ParameterDictionary _parameters;

        /// <summary>
        /// InitializeParameters adds one element per group, even when its parameters are missing.
        /// Those elements are then set invisible.
        /// </summary>
        private readonly List<DisplayElement> _displayElements;

        /// <summary>
        /// Set to true only after every step of Connect has succeeded, so a Connect that throws
        /// leaves the previous value.
        /// </summary>
        private bool _isConnected;

        private DeviceInfo _deviceInfo;

        #region public methods

        /// <summary>
        /// Only stores the device info and creates empty collections. No communication happens
        /// until Connect.
        /// </summary>
        public Device(DeviceInfo deviceInfo)
        {
            _deviceInfo = deviceInfo;
            _parameters = new ParameterDictionary();
            _displayElements = new List<DisplayElement>();
        }

        /// <summary>
        /// With readParameters false, the dictionary and display elements from an earlier
        /// Connect(true) are kept as they are; TryConnect relies on this. The elapsed connect time
        /// goes to the communication log.
        /// </summary>
        public void Connect(bool readParameters)
        {
            Stopwatch connectTimeWatch = new Stopwatch();
            connectTimeWatch.Start();

            if (_communication == null)
            {
                _communication = CommunicationFactory.CreateInstance();
            }
            // The device is chosen by the index in the stored DeviceInfo.
            _communication.Connect(_deviceInfo.Index);

            // Runs on every connect, including reconnects that read no parameters, so the string
            // formats are set before any value is read.
            InitStringFormatParameters();

            if (readParameters)
            {
                InitializeParameters();
            }
            connectTimeWatch.Stop();
            AddLogEntry("Connect time [ms]: " + connectTimeWatch.ElapsedMilliseconds);
            _isConnected = true;
        }

        /// <summary>
        /// The channel instance is kept, so a later Connect calls Connect on the same object again.
        /// </summary>
        public void Disconnect()
        {
            _communication.Disconnect();
            _isConnected = false;
        }

        public bool IsConnected()
        {
            return _isConnected;
        }

        /// <summary>
        /// Only works with this library's Parameter type; any other IParameter implementation fails
        /// the cast. The value is read from the device into the Parameter object, which keeps it as
        /// its current Value.
        /// </summary>
        public ParameterValue Read(IParameter parameterRead)
        {
            Parameter parameter = (Parameter)parameterRead;
            parameter.Read(_communication);
            return parameter.Value;
        }

        /// <summary>
        /// Always returns true. A failed write can only surface as an exception thrown by
        /// Parameter.Write.
        /// </summary>
        public bool Write(IParameter parameterWrite, ParameterValue newValue)
        {
            ((Parameter)parameterWrite).Write(_communication, newValue);
            return true;
        }

        /// <summary>
        /// The full parameter array, null entries included, is passed to both calls so positions
        /// still match the tree items. Static values are fetched only while some present parameter
        /// is uninitialized; dynamic values are fetched every time. If the item has no parameters,
        /// nothing is sent.
        /// </summary>
        public IEnumerable<IParameterTreeItem> GetTreeParameters(IParameterTreeItem treeItem)
        {
            var treeItems = _parameters.GetTreeParameters(treeItem);
            var parameters = treeItems.Select(item => (Parameter)item.Parameter).ToArray();
            var presentParameters = parameters.Where(item => item != null).ToArray();
            if (presentParameters.Length > 0)
            {
                if (presentParameters.Any(item => !item.IsInitialized))
                {
                    _communication.GetParameterTreeStaticValues(treeItem.Id, parameters);
                }
                _communication.GetParameterTreeDynamicValues(treeItem.Id, parameters);
            }
            return treeItems;
        }

        public void InitStringFormatParameters()
        {
            SetStringFormatParameters(ValueFormat.Hexadecimal);
        }

        /// <summary>
        /// Uses two temporary single-element UInt8 parameters that are never added to the
        /// dictionary. Hexadecimal sends 3 for the integer format and 2 for the floating point
        /// format; decimal sends 0 for both.
        /// </summary>
        private void SetStringFormatParameters(ValueFormat valueFormat)
        {
            AddLogEntry("Setting Number String Format");
            Parameter stringFormatInteger = new Parameter(ParameterId.Parameter.StringFormatInteger)
            {
                DataType = DataType.UInt8,
                NumberOfElements = 1
            };
            ParameterValue integerFormatValue = new ParameterValue((valueFormat == ValueFormat.Hexadecimal) ? 3 : 0);
            _communication.SetValue(stringFormatInteger, integerFormatValue);

            Parameter stringFormatFloatingPoint = new Parameter(ParameterId.Parameter.StringFormatFloatingPoint)
            {
                DataType = DataType.UInt8,
                NumberOfElements = 1
            };
            ParameterValue floatingPointFormatValue = new ParameterValue((valueFormat == ValueFormat.Hexadecimal) ? 2 : 0);
            _communication.SetValue(stringFormatFloatingPoint, floatingPointFormatValue);
        }

        #endregion

        #region private methods used by public methods

        /// <summary>
        /// Both collections are cleared first, so each Connect(true) rebuilds them from scratch
        /// instead of appending.
        /// </summary>
        private void InitializeParameters()
        {
            _parameters.Clear();
            _displayElements.Clear();

            AddLogEntry("Reading Parameter Tree");
            // The tree must be read first: every lookup below, including those inside
            // CreateUserInterfaceElement, depends on the ids it adds.
            _communication.GetParameterTree(_parameters);

            AddLogEntry("Reading Parameter Tree State");
            _communication.GetParameterTreeState(_parameters);
            
            //Valve Status Information
            AddLogEntry("Reading Valve Status Information");
            // Each call adds exactly one element. A group whose ids are missing still gets an
            // element, but an invisible one.
            CreateUserInterfaceElement(DisplayElementType.ValveStatus, _IdValveStatus);

            //Valve Buttons Information
            AddLogEntry("Reading Valve Buttons Information");
            CreateUserInterfaceElement(DisplayElementType.Buttons, _IdButtons);

            //Led Display Information
            AddLogEntry("Reading Led Display Information");
            CreateUserInterfaceElement(DisplayElementType.LedDisplay, _IdLedDisplay);

            //Position Controls Information
            AddLogEntry("Reading Position Controls Information");
            CreateUserInterfaceElement(DisplayElementType.PositionControls, _IdPositionControls);

            //Pressure Controls Information
            AddLogEntry("Reading Pressure Controls Information");
            CreateUserInterfaceElement(DisplayElementType.PressureControls, _IdPressureControls);

            //Chart Information
            AddLogEntry("Reading Chart Information");
            CreateUserInterfaceElement(DisplayElementType.Chart, _IdChart);

            //Error Codes
            AddLogEntry("Reading Error Codes");
            // Error codes come after the display elements. A malformed error code string throws
            // and aborts the connect before the subscriptions below.
            ReadErrorCodes();

            //subscribe to parameters that are read
            Read(_parameters[ParameterId.Control.AccessMode]);
            _parameters[ParameterId.Control.AccessMode].ValueChanged += AccessModeParameter_OnValueChanged;
            _parameters[ParameterId.Cpa.SettingsPressureUnit].ValueChanged += PressureUnitParameter_OnValueChanged;
            // Whether the cluster or the system control mode is subscribed depends on IsCluster,
            // which reads the cluster address from the device at this point.
            GetControlModeParameter().ValueChanged += ControlModeParameter_OnValueChanged;

            AddLogEntry("Connect OK");
        }

        /// <summary>
        /// Fetches the values of all the element's member parameters in one compound request
        /// addressed by MembersId. It then returns the device timestamp, read by a separate call
        /// after the values.
        /// </summary>
        public int UpdateDisplayElement(DisplayElementType elementType)
        {
            DisplayElement displayElement = (DisplayElement)GetDisplayElement(elementType);
            var parameters = displayElement.Parameters.Cast<Parameter>().ToArray();
            
            _communication.GetCompoundValues(displayElement.MembersId, parameters);
            
            return _communication.GetTimestamp();
        }

        public IParameterTree GetParameterTree()
        {
            return _parameters;
        }

        public IDisplayElement GetDisplayElement(DisplayElementType type)
        {
            // Returns null if no element of that type exists, for example before Connect(true) or
            // after a connect that read no parameters on a fresh instance.
            return _displayElements.Where(item => item.Type == type).FirstOrDefault();
        }

        /// <summary>
        /// DisplayElement derives the visible, members, button values and pre-action ids from the
        /// group id. Any id missing from the dictionary jumps to the catch: the message is logged,
        /// the log file is written and opened, and the element is set invisible. The element is
        /// added in every case.
        /// </summary>
        private void CreateUserInterfaceElement(DisplayElementType type, uint parameterGroupId)
        {
            Parameter parameter;
            DisplayElement displayElement = new DisplayElement(type, parameterGroupId);
            try
            {
                parameter = _parameters[displayElement.VisibleId];
                displayElement.ReadVisible(parameter, _communication);

                parameter = _parameters[displayElement.MembersId];
                displayElement.ReadParameters(parameter, _communication, _parameters);

                // Only the two control groups have button values and a pre-action parameter. They
                // are hidden when any member slot could not be resolved to a parameter.
                if (type == DisplayElementType.PositionControls || type == DisplayElementType.PressureControls)
                {
                    parameter = _parameters[displayElement.ButtonValuesId];
                    displayElement.ReadButtonValues(parameter, _communication);

                    displayElement.SetPreActionParameter(_parameters[displayElement.PreActionId], _communication);

                    if (displayElement.Parameters.Any(item => item == null))
                    {
                        displayElement.Visible = false;
                    }
                }
                // Only the pressure controls show a unit, read from the pressure unit setting.
                if (type == DisplayElementType.PressureControls)
                {
                    parameter = _parameters[ParameterId.Cpa.SettingsPressureUnit];
                    displayElement.ReadUnit(parameter, _communication);
                }
            }
            catch (KeyNotFoundException e)
            {
                AddLogEntry(e.Message);
                ShowCommunicationLog();
                displayElement.Visible = false;
            }
            _displayElements.Add(displayElement);
        }

        public void SetAccessMode(AccessMode mode)
        {
            // The access mode is written as a 16-bit unsigned value.
            Write(_parameters[ParameterId.Control.AccessMode], new ParameterValue((UInt16)mode));
        }

        public AccessMode GetAccessMode()
        {
            // Returns the cached value without a device read. It is current only through the Read
            // in InitializeParameters and later reads or writes of that parameter.
            return (AccessMode)_parameters[ParameterId.Control.AccessMode].Value.ToSInt32();
        }

        public void WriteMemberIdValues(DisplayElementType type, IEnumerable<IParameter> parameterValues)
        {
            // Like the other element lookups here, this expects Connect(true) to have created the
            // element. The member ids of the given parameters are written into the element's
            // members parameter by DisplayElement.
            DisplayElement displayElement = (DisplayElement)GetDisplayElement(type);
            Parameter parameterMemberIdValues = _parameters[displayElement.MembersId];
            displayElement.WriteMemberIdValues(parameterValues, parameterMemberIdValues, _communication);
        }

        public void WriteButtonValues(DisplayElementType type, IEnumerable<float> buttonValues)
        {
            // The floats go to the element's button values parameter. How they are encoded is left
            // to DisplayElement.WriteButtonValues.
            DisplayElement displayElement = (DisplayElement)GetDisplayElement(type);
            Parameter parameterButtonValues = _parameters[displayElement.ButtonValuesId];
            displayElement.WriteButtonValues(buttonValues, parameterButtonValues, _communication);
        }

        public string ExecuteCommand(string command, ValueFormat valueFormat)
        {
            // Decimal output is switched on only around this single command. Afterwards the device
            // is put back to the hexadecimal format that the rest of this class assumes, also when
            // the command fails.
            string result;
            try
            {
                if (valueFormat == ValueFormat.Decimal)
                {
                    // Any format other than Decimal leaves the format settings untouched, so the
                    // command runs in the hexadecimal format set at connect.
                    SetStringFormatParameters(ValueFormat.Decimal);
                }
                result = _communication.ExecuteCommand(command);
            }
            finally
            {
                if (valueFormat == ValueFormat.Decimal)
                {
                    SetStringFormatParameters(ValueFormat.Hexadecimal);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the communication log to a fixed folder under the user's local application data,
        /// creating the folder if needed. It then opens the file with the shell, so whatever
        /// program is associated with .txt files shows it.
        /// </summary>
        public void ShowCommunicationLog()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path = Path.Combine(path, "DRASATIA");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = Path.Combine(path, "CommunicationLog.txt");
            _communication.CreateLog(path);
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// All messages from every Device instance go to the one shared CommunicationLog instance.
        /// </summary>
        private void AddLogEntry(string message)
        {
            CommunicationLog.Instance.AddEntry(message);
        }

        /// <summary>
        /// Resets and reads member id and unit parameters that depends on the device functions
        /// </summary>
        public void RefreshDisplayElements()
        {
            // The reset applies to every parameter in the dictionary, not only to those of the two
            // control elements.
            _parameters.ResetAll();
            RefreshDisplayElement(DisplayElementType.PositionControls);
            RefreshDisplayElement(DisplayElementType.PressureControls);
        }

        /// <summary>
        /// Repeats the member, button value and unit reads of CreateUserInterfaceElement, but
        /// without the visibility and pre-action reads and without the catch. A missing id here
        /// throws to the caller instead of hiding the element.
        /// </summary>
        private void RefreshDisplayElement(DisplayElementType displayElementType)
        {
            Parameter parameter;
            DisplayElement displayElement = (DisplayElement)GetDisplayElement(displayElementType);
            parameter = _parameters[displayElement.MembersId];
            displayElement.ReadParameters(parameter, _communication, _parameters);
            parameter = _parameters[displayElement.ButtonValuesId];
            displayElement.ReadButtonValues(parameter, _communication);
            if (displayElement.Type == DisplayElementType.PressureControls)
            {
                parameter = _parameters[ParameterId.Cpa.SettingsPressureUnit];
                displayElement.ReadUnit(parameter, _communication);
            }
            displayElement.Refresh(_communication);
        }

        public IScaleParameters GetScaleParameters(int index)
        {
            ParameterTreeItem treeItem;
            
            // Dropping the low 8 bits of the settings id gives the tree item to load. For example,
            // id 0x00ABCD12 gives item 0x0000ABCD.
            uint treeItemId = ParameterId.Cpa.GetSettingsId(index);
            treeItem = new ParameterTreeItem(treeItemId >> 8, string.Empty);

            // Loads the values of that subtree into the shared dictionary. ScaleParameters then
            // reads them from there using the full settings id.
            GetTreeParameters(treeItem);

            return new ScaleParameters(_parameters, treeItemId);
        }
        
        public ITraceLogParameters GetTraceLogParameters()
        {
            ParameterTreeItem treeItem;

            uint treeItemId = _TraceLogId;
            // Here the low 16 bits are dropped. For example, 0x00AB0000 gives item 0x000000AB.
            treeItem = new ParameterTreeItem(treeItemId >> 16, string.Empty);

            GetTreeParameters(treeItem);

            return new TraceLogParameters(_parameters, treeItemId);
        }
        
        /// <summary>
        /// The list parameter holds an array of parameter ids. Zero entries are skipped, and ids
        /// unknown to the dictionary are logged and skipped. The rest are returned in array order,
        /// with a repeated id added again. Only uninitialized parameters are read from the device.
        /// Unsupported list types throw InvalidEnumArgumentException.
        /// </summary>
        public IEnumerable<IParameter> GetParameterList(ParameterListType listType)
        {
            Parameter parameter;
            uint parameterId;

            List<IParameter> parameters = new List<IParameter>();
            switch (listType)
            {
                case ParameterListType.ChartAnalyzer:
                    parameterId = ParameterId.Cpa.ChartAnalyzerMemberIds;
                    break;
                case ParameterListType.InformationList:
                    parameterId = ParameterId.Cpa.InformationListMemberIds;
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }
            parameter = _parameters[parameterId];
            parameter.Read(_communication);
            ParameterValue current = parameter.Value;
            foreach (ParameterValue value in current.ToList())
            {
                parameterId = value.ToUInt32();
                if (parameterId != 0)
                {
                    try
                    {
                        parameter = _parameters[parameterId];
                        parameters.Add(parameter);
                        if (!parameter.IsInitialized)
                        {
                            parameter.Read(_communication);
                        }
                    }
                    catch (KeyNotFoundException e)
                    {
                        AddLogEntry(e.Message);
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Error code strings sit at consecutive ids spaced 0x100 apart, starting at index 1. Index
        /// 3 gives ErrorCodeStrings + 0x300. The scan stops at the first missing id, so entries
        /// after a gap are never read. Each code is added to the shared ErrorCodes instance.
        /// </summary>
        private void ReadErrorCodes()
        {
            uint index = 1;
            while (true)
            {
                uint parameterId = ParameterId.Parameter.ErrorCodeStrings + (index << 8);
                if (!_parameters.Contains(parameterId))
                {
                    break;
                }
                Parameter parameter = _parameters[parameterId];
                parameter.Read(_communication);
                string value = parameter.Value.ToString();
                // The value must start with two hex digits, then one separator character, then the
                // text. For example "0A Overpressure" yields error code 10 and message "Overpressure".
                // A value shorter than three characters, or one without hex digits in front,
                // throws here and aborts the connect.
                int errorCode = Int32.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                string message = value.Substring(3);
                ErrorCodes.Instance.AddErrorCode(errorCode, message);
                index++;
            }
        }

        public void RestartDevice()
        {
            _communication.RestartDevice();
        }
        
        public ushort GetControllerType()
        {
            return _communication.GetControllerType();
        }

        public UpdateFirmwareState GetUpdateFirmwareState()
        {
            return _communication.GetUpdateFirmwareState();
        }

        /// <summary>
        /// Polls the update bitmap. Bit 0 refreshes parameter states, bit 1 refreshes min/max
        /// limits, and bit 2 resets all parameters and reloads their static values. For each set
        /// bit, the matching counter is read before the refresh and the same value is written back
        /// after it. Status 5 handles bits 0 and 2 and raises one event with StateChanged and
        /// AttributesChanged set.
        /// </summary>
        public void CheckForParameterStatusUpdates()
        {
            IParameter parameter;
            ParameterChangedEventArgs args = new ParameterChangedEventArgs();
            int status = Read(_parameters[ParameterId.Parameter.UpdateMechanismBitmap]).ToSInt32();
            if ((status & 1) == 1)
            {
                parameter = _parameters[ParameterId.Parameter.ParameterStateUpdateMechanism];
                int counter = Read(parameter).ToSInt32();
                _communication.GetParameterTreeState(_parameters);
                Write(parameter, new ParameterValue(counter));
                args.StateChanged = true;
            }
            if ((status & 2) == 2)
            {
                parameter = _parameters[ParameterId.Parameter.ParameterLimitUpdateMechanism];
                int counter = Read(parameter).ToSInt32();
                _communication.GetParameterTreeMinMaxLimits(_parameters.GetAllParameters());
                Write(parameter, new ParameterValue(counter));
                args.LimitsChanged = true;
            }
            if ((status & 4) == 4)
            {
                parameter = _parameters[ParameterId.Parameter.ParameterAllAttributeUpdateMechanism];
                int counter = Read(parameter).ToSInt32();
                _parameters.ResetAll();
                // Tree id 0 is passed with the full parameter list, so static values are reloaded
                // for every parameter after the reset above.
                _communication.GetParameterTreeStaticValues(0, _parameters.GetAllParameters());
                Write(parameter, new ParameterValue(counter));
                args.AttributesChanged = true;
            }
            // Any nonzero status raises the event. Status 8, for example, refreshes nothing and
            // raises it with all three flags false.
            if (status != 0)
            {
                OnParameterChanged(args);
            }
        }

        public string GetSerialNumber()
        {
            // When not connected, no communication happens and the fixed text "Offline" is
            // returned.
            if (!_isConnected)
            {
                return "Offline";
            }
            return Read(_parameters[ParameterId.System.SerialNumber]).ToString();
        }
        
        public LearnData ReadLearnData()
        {
            List<ILearnBankData> banks = new List<ILearnBankData>();
            // Learn data uses banks 1 to 4. The unit and full scale parameters are read along with
            // them so that LearnData gets current values.
            for (int bank = 1; bank <= 4; bank++)
            {
                LearnBankData bankData = new LearnBankData(bank);
                bankData.ReadBankData(_communication, _parameters);
                banks.Add(bankData);
            }

            IParameter unitParameter = _parameters[ParameterId.Cpa.SettingsPressureUnit];
            Read(unitParameter);

            IParameter pressureFullScaleParameter = _parameters[ParameterId.PressureSensor.PressureFullScale];
            Read(pressureFullScaleParameter);

            return new LearnData(banks.ToArray(), unitParameter, pressureFullScaleParameter);
        }

        public void WriteLearnData(int bank, ParameterValue value)
        {
            // ParameterId.LearnData.DataId maps the bank number to its data parameter. A bank
            // without such a parameter throws KeyNotFoundException.
            Parameter parameter = _parameters[ParameterId.LearnData.DataId(bank)];
            Write(parameter, value);
        }

        /// <summary>
        /// Pairs the local clock with the device tick counter and task cycle time. Both are read
        /// before DateTime.Now is taken, so the local time is a little later than the reads.
        /// </summary>
        public IDeviceTime GetDeviceTime()
        {
            IParameter taskCycleTimeParameter = _parameters[ParameterId.System.TaskCycleTime];
            Read(taskCycleTimeParameter);
            IParameter timetickParameter = _parameters[ParameterId.Diagnostics.Timetick];
            Read(timetickParameter);
            return new DeviceTime(DateTime.Now, timetickParameter.Value.ToUInt32(), taskCycleTimeParameter.Value.ToDouble());
        }
        
        /// <summary>
        /// For sensors 1 and 2, loads five subtrees. The sensor id drops its low 16 bits and the
        /// range, zero adjust, filter and digital input ids drop their low 8. The two group ids are
        /// used unshifted. The pressure unit is read last so the returned view has a current unit.
        /// </summary>
        public IPressureSensorParameters GetPressureSensorParameters()
        {
            ParameterTreeItem treeItem;
            for (int i = 1; i <= 2; i++)
            {
                treeItem = new ParameterTreeItem(ParameterId.PressureSensor.Sensor(i) >> 16, string.Empty);
                GetTreeParameters(treeItem);
                treeItem = new ParameterTreeItem(ParameterId.PressureSensor.Range(i) >> 8, string.Empty);
                GetTreeParameters(treeItem);
                treeItem = new ParameterTreeItem(ParameterId.PressureSensor.ZeroAdjustSensor(i) >> 8, string.Empty);
                GetTreeParameters(treeItem);
                treeItem = new ParameterTreeItem(ParameterId.PressureSensor.Filter(i) >> 8, string.Empty);
                GetTreeParameters(treeItem);
                treeItem = new ParameterTreeItem(ParameterId.InterfaceEthercat.DigitalSensorInput(i) >> 8, string.Empty);
                GetTreeParameters(treeItem);
            }
            treeItem = new ParameterTreeItem(ParameterId.PressureSensor.ZeroAdjustGroup, string.Empty);
            GetTreeParameters(treeItem);
            treeItem = new ParameterTreeItem(ParameterId.PressureSensor.CrossoverGroup, string.Empty);
            GetTreeParameters(treeItem);
            Read(_parameters[ParameterId.Cpa.SettingsPressureUnit]);
            return new PressureSensorParameters(_parameters);
        }

        /// <summary>
        /// The controller selector is read first. The tree values of controllers 1 to 4 are then
        /// loaded: each controller id drops its low 16 bits, and its settings and ramp ids drop
        /// their low 8.
        /// </summary>
        public IPressureControllerParameters GetPressureControllerParameters()
        {
            Read(_parameters[ParameterId.PressureController.ControllerSelector]);
            for (int i = 1; i <= 4; i++)
            {
                ParameterTreeItem treeItem = new ParameterTreeItem(ParameterId.PressureController.Controller(i) >> 16, string.Empty);
                GetTreeParameters(treeItem);
                treeItem = new ParameterTreeItem(ParameterId.PressureController.ControlSettings(i) >> 8, string.Empty);
                GetTreeParameters(treeItem);
                treeItem = new ParameterTreeItem(ParameterId.PressureController.Ramp(i) >> 8, string.Empty);
                GetTreeParameters(treeItem);                
            }
            Read(_parameters[ParameterId.Cpa.SettingsPressureUnit]);
            return new PressureControllerParameters(_parameters);
        }
        
        /// <summary>
        /// Valve identity, control mode and the service interface values are read one by one before
        /// the adaptive learn subtree is loaded. All of them end up in the shared dictionary that
        /// AdaptiveLearnParameters wraps.
        /// </summary>
        public IAdaptiveLearnParameters GetAdaptiveLearnParameters()
        {
            Read(_parameters[ParameterId.System.ValveSeries]);
            Read(_parameters[ParameterId.System.ValveVariant]);
            Read(_parameters[ParameterId.System.NominalDiameter]);

            Read(_parameters[ParameterId.System.ControlMode]);
            Read(_parameters[ParameterId.InterfaceService.MinConductance]);
            Read(_parameters[ParameterId.InterfaceService.MinConductanceWpt]);
            Read(_parameters[ParameterId.InterfaceService.RecommendedGasFlow]);
            ParameterTreeItem treeItem = new ParameterTreeItem(ParameterId.AdaptiveLearn.AdaptiveLearnId, string.Empty);
            GetTreeParameters(treeItem);

            Read(_parameters[ParameterId.Cpa.SettingsPressureUnit]);

            return new AdaptiveLearnParameters(_parameters);
        }

        /// <summary>
        /// GateAdjustmentParameters chooses its parameter set from the dictionary and the cluster
        /// flag. Every parameter it lists is then read once from the device.
        /// </summary>
        public IGateAdjustmentParameters GetGateAdjustmentParameters()
        {
            bool isCluster = IsCluster();
            GateAdjustmentParameters parameters = new GateAdjustmentParameters(_parameters, isCluster);
            foreach (IParameter parameter in parameters.Parameters)
            {
                Read(parameter);
            }
            return parameters;
        }

        /// <summary>
        /// True only when the cluster address parameter exists, is in the VisibleInactive state and
        /// reads 0. Each call reads the parameter from the device again.
        /// </summary>
        private bool IsCluster()
        {
            bool isCluster = false;
            if (_parameters.Contains(ParameterId.Cluster.ClusterAddress))
            {
                Parameter parameter = _parameters[ParameterId.Cluster.ClusterAddress];
                Read(parameter);
                isCluster = (parameter.State == ParameterState.VisibleInactive && parameter.Value.ToUInt8() == 0);
            }
            return isCluster;
        }

        /// <summary>
        /// Picks the cluster control mode for a cluster device and the system control mode
        /// otherwise. Because IsCluster reads from the device, so does this.
        /// </summary>
        private Parameter GetControlModeParameter()
        {
            uint controlModeParameterId = IsCluster() ? ParameterId.Cluster.ControlMode : ParameterId.System.ControlMode;
            return _parameters[controlModeParameterId];
        }

        /// <summary>
        /// Unlike the indexer, returns null for an unknown id instead of throwing.
        /// </summary>
        public IParameter GetParameterFromId(uint id)
        {
            IParameter parameter = null;
            if (_parameters.Contains(id))
            {
                parameter = _parameters[id];
            }
            return parameter;
        }

        public uint GetStartUpCounter()
        {
            return Read(_parameters[ParameterId.System.StartUpCounter]).ToUInt32();
        }

        /// <summary>
        /// Returns without a result whether or not the device came back. With attempts that fail
        /// quickly, tries start at about 0, 3, ..., 27 seconds, roughly ten in all, before the 30
        /// second deadline ends the loop.
        /// </summary>
        public void WaitForRestart(uint startUpCounter)
        {

            DateTime endTimePoint = DateTime.Now.AddSeconds(30);
            bool connected;
            do
            {
                connected = TryConnect(startUpCounter);
                if (!connected)
                {
                    Thread.Sleep(3000);
                }
            } while (!connected && DateTime.Now < endTimePoint);
        }

        /// <summary>
        /// Connect(false) reuses the dictionary from an earlier Connect(true). Success requires the
        /// task-running flag and a start-up counter greater than the one saved before the restart;
        /// counter 41 before the restart needs 42 or more now. Any exception counts as not
        /// connected. A successful Connect(false) still sets the connected flag even if these
        /// checks fail.
        /// </summary>
        private bool TryConnect(UInt32 startUpCounterOld)
        {
            bool connected = true;
            try
            {
                Connect(false);
                ParameterValue parameterValue;
                parameterValue = Read(_parameters[ParameterId.Diagnostics.TaskIsRunning]);
                connected &= parameterValue.ToBool();
                parameterValue = Read(_parameters[ParameterId.System.StartUpCounter]);
                connected &= parameterValue.ToUInt32() > startUpCounterOld;
            }
            catch
            {
                connected = false;
            }
            return connected;
        }

        public DeviceFunctions GetDeviceFunctions()
        {
            DeviceFunctions deviceFunctions = new DeviceFunctions();
            IDisplayElement displayElement = GetDisplayElement(DisplayElementType.PressureControls);
            Parameter parameter = (Parameter)displayElement.Parameters[0];
            // Requires the pressure controls element to be active, its first member slot to hold a
            // parameter, and that parameter's options to mark it as a pressure value.
            deviceFunctions.HasPressureSensor = displayElement.Active && parameter != null && ParameterOptionsHelper.IsPressureParameter(parameter.Options);
            deviceFunctions.HasAdaptiveLearn = _parameters.Contains(ParameterId.InterfaceService.MinConductance);
            // Building the trace log view loads that tree item's values from the device as a side
            // effect.
            ITraceLogParameters traceLogParameters = GetTraceLogParameters();
            deviceFunctions.HasTraceLog = traceLogParameters.Available;
            deviceFunctions.HasGateAdjustment = GateAdjustmentParameters.IsSupported(Read(_parameters[ParameterId.System.ValveSeries]).ToUInt16());
            return deviceFunctions;
        }

        public bool IsInternalServiceActive()
        {
            // The internal service counts as active only when the value, read as a signed 16-bit
            // number, equals the fixed constant defined in ParameterId.System.
            return Read(_parameters[ParameterId.System.InternalService]).ToSInt16() == ParameterId.System.InternalServiceMagicNumber;
        }

        public bool IsErrorControlMode()
        {
            // Reads the control mode fresh from the device rather than using a cached value, and
            // picks the cluster or system parameter as GetControlModeParameter does.
            Parameter controlModeParameter = GetControlModeParameter();
            Read(controlModeParameter);
            return controlModeParameter.Value.ToSInt32() == (int)ControlMode.Error;
        }

        public IEnumerable<uint> GetErrorModeParameterIds()
        {
            // The list is fixed and always contains both the system and the cluster control mode
            // ids, whether or not the device is a cluster.
            return new uint[] { 
                    ParameterId.System.ControlMode, 
                    ParameterId.System.ErrorNumber, 
                    ParameterId.System.ErrorCode, 
                    ParameterId.Cluster.ControlMode
                };
        }

        public DeviceInfo GetDeviceInfo()
        {
            return _deviceInfo;
        }

        public uint GetRestartParameterId()
        {
            return ParameterId.InterfaceService.Restart;
        }

        public void WriteWithoutScale(IParameter parameterWrite, ParameterValue newValue)
        {
            Parameter parameter = (Parameter)parameterWrite;
            // Goes straight to the channel with the SetWithoutScale service instead of through
            // Parameter.Write as Write does.
            _communication.SetValue(parameter, newValue, Service.SetWithoutScale);
        }

        public bool WriteVolatile(IParameter parameterWrite, ParameterValue newValue)
        {
            Parameter parameter = (Parameter)parameterWrite;
            // Uses the SetVolatile service and always returns true; failures can only surface as
            // exceptions from SetValue.
            _communication.SetValue(parameter, newValue, Service.SetVolatile);
            return true;
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Access mode changed event.
        /// </summary>
        public event EventHandler AccessModeChanged;

        /// <summary>
        /// Called when access mode changed.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnAccessModeChanged(EventArgs args)
        {
            if (this.AccessModeChanged != null)
                this.AccessModeChanged(this, args);
        }

        private void AccessModeParameter_OnValueChanged(object sender, System.EventArgs args)
        {
            // The parameter that sent the notification is not passed on. Subscribers receive this
            // Device as sender and empty event args.
            OnAccessModeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Control mode changed event.
        /// </summary>
        public event EventHandler ControlModeChanged;

        /// <summary>
        /// Called when control mode changed.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnControlModeChanged(EventArgs args)
        {
            if (this.ControlModeChanged != null)
                this.ControlModeChanged(this, args);
        }

        private void ControlModeParameter_OnValueChanged(object sender, System.EventArgs args)
        {
            // Raised for whichever control mode parameter was subscribed in InitializeParameters,
            // the cluster or the system one.
            OnControlModeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Parameter changed event.
        /// </summary>
        public event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        /// <summary>
        /// Called when one or more parameters change.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnParameterChanged(ParameterChangedEventArgs args)
        {
            if (this.ParameterChanged != null)
                this.ParameterChanged(this, args);
        }

        /// <summary>
        /// Pressure unit event.
        /// </summary>
        public event EventHandler PressureUnitChanged;

        /// <summary>
        /// Called when unit changed.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnPressureUnitChanged(EventArgs args)
        {
            if (this.PressureUnitChanged != null)
                this.PressureUnitChanged(this, args);
        }

        private void PressureUnitParameter_OnValueChanged(object sender, System.EventArgs args)
        {
            // Subscribed to the pressure unit setting in InitializeParameters. It is forwarded
            // with empty args like the other parameter notifications.
            OnPressureUnitChanged(EventArgs.Empty);
        }

        #endregion

    }
}

using System;

namespace QuavoVik.Communication.Modules
{
    // ReSharper disable CheckNamespace
    // ReSharper disable InconsistentNaming

    internal static class ParameterId
    {
        /// <summary>
        /// Identifiers under 0x1E hold the display tree items, scale settings, member id lists and
        /// the trace log. Each identifier below is a full 32-bit parameter id.
        /// </summary>
        public static class Cpa
        {
            /// <summary>
            /// Valve status is a tree item, which may currently be hidden depending on state.
            /// </summary>
            public const UInt32 ValveStatus = 0x1E010100;

            /// <summary>
            /// Push buttons is a tree item, which may currently be hidden depending on state.
            /// </summary>
            public const UInt32 Buttons = 0x1E010200;

            /// <summary>
            /// LED display is a tree item, which may currently be hidden depending on state.
            /// </summary>
            public const UInt32 LedDisplay = 0x1E010300;

            /// <summary>
            /// Position controls is a tree item, which may currently be hidden depending on state.
            /// </summary>
            public const UInt32 PositionControls = 0x1E010400;

            /// <summary>
            /// Pressure controls is a tree item, which may currently be hidden depending on state.
            /// </summary>
            public const UInt32 PressureControls = 0x1E010500;

            /// <summary>
            /// Chart is a tree item, which may currently be hidden depending on state.
            /// </summary>
            public const UInt32 Chart = 0x1E010600;

            /// <summary>
            /// Settings for scaling in combination with index argument.
            /// </summary>
            public const UInt32 Settings = 0x1E040000;

            /// <summary>
            /// Pressure unit used for LED pressure display is a subparameter of the scale settings for pressure.
            /// </summary>
            public const UInt32 SettingsPressureUnit = 0x1E040201;

            /// <summary>
            /// Changing the chart analyzer member ids.
            /// </summary>
            public const UInt32 ChartAnalyzerMemberIds = 0x1E030100;

            /// <summary>
            /// Changing the information list member ids.
            /// </summary>
            public const UInt32 InformationListMemberIds = 0x1E050200;

            /// <summary>
            /// New CPA4 message for trace log.
            /// </summary>
            public const UInt32 TraceLogId = 0x1E100000;

            /// <summary>
            /// Builds the id of one scale settings group. The index goes into the third byte, for
            /// example index 2 gives 0x1E040000 + 0x200 = 0x1E040200.
            /// </summary>
            public static UInt32 GetSettingsId(int index)
            {
                // There is no range check. An index above 0xFF spills into the group byte, so
                // 0x100 gives 0x1E050000, which is inside the information list range. A negative
                // index wraps around when cast to UInt32.
                return Settings + (UInt32)(index << 8);
            }
        }

        /// <summary>
        /// Learn bank ids are built from 0x07501000 with the bank number in the third byte.
        /// </summary>
        public static class LearnData
        {
            /// <summary>
            /// For example bank 3 gives 0x07501300. Bank 0 gives the same value as
            /// AdaptiveLearn.StartLearn.
            /// </summary>
            private static UInt32 LearnBank(int bank)
            {
                // The bank is not range checked, so bank 10 still gives 0x07501A00.
                return 0x07501000 + (UInt32)(bank << 8);
            }

            /// <summary>
            /// Data of learn bank.
            /// </summary>
            /// <param name="bank">Bank selection [0..9].</param>
            /// <returns>Parameter ID of Data.</returns>
            public static UInt32 DataId(int bank)
            {
                // Sub-index 2 inside the bank block, for example bank 3 gives 0x07501302.
                return LearnBank(bank) + 2;
            }
        }

        /// <summary>
        /// Sensor ids are 0x120S0000 for sensor S. The third byte picks the group, such as
        /// available, enable, range, zero adjust, filter, input source or value. The lowest byte
        /// picks the member inside range, zero adjust and filter.
        /// </summary>
        public static class PressureSensor
        {
            /// <summary>
            /// Group ids are the upper 16 bits of the ids listed under them, so 0x1204 matches
            /// 0x1204xxxx.
            /// </summary>
            public const UInt32 ZeroAdjustGroup = 0x1204;
            public const UInt32 ZeroAdjustSensorSelection = 0x12040100;
            public const UInt32 ZeroAdjustTargetPressure = 0x12040300;
            public const UInt32 ZeroAdjustExecute = 0x12040400;

            /// <summary>
            /// Same layout as the zero adjust group, with 0x1205 as the upper 16 bits.
            /// </summary>
            public const UInt32 CrossoverGroup = 0x1205;
            public const UInt32 CrossoverMode = 0x12050100;
            /// <summary>
            /// The high threshold uses sub-index 3 and the low threshold uses sub-index 2, so the
            /// order of the declarations is not the order of the ids.
            /// </summary>
            public const UInt32 CrossoverThresholdHigh = 0x12050300;
            public const UInt32 CrossoverThresholdLow = 0x12050200;
            public const UInt32 CrossoverDelay = 0x12050400;

            /// <summary>
            /// This id sits outside the per-sensor layout and is not derived from Sensor.
            /// </summary>
            public const UInt32 PressureFullScale = 0x12A00400;
            
            /// <summary>
            /// Unspecific sensor available parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor available.</returns>
            public static UInt32 Available(int sensor)
            {
                // For example sensor 1 gives 0x12010100.
                return Sensor(sensor) + 0x100;
            }

            /// <summary>
            /// Unspecific sensor enable parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor enable.</returns>
            public static UInt32 Enable(int sensor)
            {
                return Sensor(sensor) + 0x200;
            }

            /// <summary>
            /// Unspecific sensor input source parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor input source.</returns>
            public static UInt32 InputSource(int sensor)
            {
                return Sensor(sensor) + 0x600;
            }

            /// <summary>
            /// Unspecific sensor value parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor value.</returns>
            public static UInt32 Value(int sensor)
            {
                // For example sensor 2 gives 0x12020000 + 0xA00 = 0x12020A00.
                return Sensor(sensor) + 0xA00;
            }

            /// <summary>
            /// Unspecific sensor range DataUnit parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor range DataUnit.</returns>
            public static UInt32 DataUnit(int sensor)
            {
                // Range members are offset from Range, for example sensor 1 gives 0x12010300 + 1 =
                // 0x12010301.
                return Range(sensor) + 0x1;
            }

            /// <summary>
            /// Unspecific sensor range UpperLimitDataValue parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor range UpperLimitDataValue.</returns>
            public static UInt32 UpperLimitDataValue(int sensor)
            {
                return Range(sensor) + 0x2;
            }

            /// <summary>
            /// Unspecific sensor range LowerLimitDataValue parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor range LowerLimitDataValue.</returns>
            public static UInt32 LowerLimitDataValue(int sensor)
            {
                return Range(sensor) + 0x3;
            }

            /// <summary>
            /// Unspecific sensor range UpperLimitVoltageValue parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor range UpperLimitVoltageValue.</returns>
            public static UInt32 UpperLimitVoltageValue(int sensor)
            {
                return Range(sensor) + 0x4;
            }

            /// <summary>
            /// Unspecific sensor range LowerLimitVoltageValue parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor range LowerLimitVoltageValue.</returns>
            public static UInt32 LowerLimitVoltageValue(int sensor)
            {
                return Range(sensor) + 0x5;
            }

            /// <summary>
            /// Unspecific sensor range Scale parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor range scale.</returns>
            public static UInt32 Scale(int sensor)
            {
                // Scale and VoltagePerDecade use 0x10 and 0x11, which leaves a gap after the limit
                // values at 1 to 5.
                return Range(sensor) + 0x10;
            }

            /// <summary>
            /// Unspecific sensor range VoltagePerDecade parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of voltage per decade.</returns>
            public static UInt32 VoltagePerDecade(int sensor)
            {
                return Range(sensor) + 0x11;
            }

            /// <summary>
            /// Unspecific sensor zero adjust enable parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of zero adjust enable parameter.</returns>
            public static UInt32 ZeroAdjustEnable(int sensor)
            {
                // For example sensor 1 gives 0x12010400 + 1 = 0x12010401.
                return ZeroAdjustSensor(sensor) + 0x1;
            }

            /// <summary>
            /// Unspecific sensor zero adjust offset value parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of zero adjust offset value parameter.</returns>
            public static UInt32 ZeroAdjustOffsetValue(int sensor)
            {
                return ZeroAdjustSensor(sensor) + 0x2;
            }

            /// <summary>
            /// Unspecific sensor filter enable parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of filter enable parameter.</returns>
            public static UInt32 FilterEnable(int sensor)
            {
                // For example sensor 2 gives 0x12020500 + 1 = 0x12020501.
                return Filter(sensor) + 0x1;
            }

            /// <summary>
            /// Unspecific sensor filter time parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of filter time.</returns>
            public static UInt32 FilterTime(int sensor)
            {
                return Filter(sensor) + 0x2;
            }

            /// <summary>
            /// Unspecific sensor filter type parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of filter type.</returns>
            public static UInt32 FilterType(int sensor)
            {
                return Filter(sensor) + 0x3;
            }

            /// <summary>
            /// Base id of a sensor. Only 1 and 2 are accepted, and every other value throws
            /// ArgumentException without a message. Every derived id in this class goes through
            /// this method, so they all throw the same way.
            /// </summary>
            public static UInt32 Sensor(int sensor)
            {
                switch (sensor)
                {
                    case 1:
                        return 0x12010000;
                    case 2:
                        return 0x12020000;
                    default:
                        throw new ArgumentException();
                }
            }

            /// <summary>
            /// The range block is 0x300 above the sensor base, and its members take the low byte.
            /// </summary>
            public static UInt32 Range(int sensor)
            {
                return Sensor(sensor) + 0x300;
            }

            public static UInt32 ZeroAdjustSensor(int sensor)
            {
                return Sensor(sensor) + 0x400;
            }

            public static UInt32 Filter(int sensor)
            {
                return Sensor(sensor) + 0x500;
            }
        }

        /// <summary>
        /// Controller ids are 0x071C0000 for controller C from 1 to 4. Control algorithm is at
        /// 0x100, control settings at 0x200 and ramp at 0x300, with members in the low byte.
        /// </summary>
        public static class PressureController
        {
            /// <summary>
            /// The selector id 0x07100000 sits directly below the first controller block at
            /// 0x07110000.
            /// </summary>
            public const UInt32 ControllerSelector = 0x07100000;

            /// <summary>
            /// Unspecific controller selection control algorithm parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection control algorithm.</returns>
            public static UInt32 ControlAlgorithm(int controller)
            {
                return Controller(controller) + 0x100;
            }

            /// <summary>
            /// Unspecific controller selection control settings gain P parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection control settings gain P.</returns>
            public static UInt32 GainP(int controller)
            {
                // For example controller 3 gives 0x07130200 + 1 = 0x07130201.
                return ControlSettings(controller) + 0x1;
            }

            /// <summary>
            /// Unspecific controller selection control settings gain I parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection control settings gain I.</returns>
            public static UInt32 GainI(int controller)
            {
                return ControlSettings(controller) + 0x2;
            }

            /// <summary>
            /// Unspecific controller selection control settings gain factor parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection control settings gain factor.</returns>
            public static UInt32 GainFactor(int controller)
            {
                return ControlSettings(controller) + 0x3;
            }

            /// <summary>
            /// Unspecific controller selection control settings sensor delay parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection control settings sensor delay.</returns>
            public static UInt32 SensorDelay(int controller)
            {
                return ControlSettings(controller) + 0x4;
            }

            /// <summary>
            /// Unspecific controller selection control settings learn data selection parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection control settings learn data selection.</returns>
            public static UInt32 LearnDataSelection(int controller)
            {
                return ControlSettings(controller) + 0x5;
            }

            /// <summary>
            /// Unspecific controller selection control settings control direction parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection control settings control direction.</returns>
            public static UInt32 ControlDirection(int controller)
            {
                return ControlSettings(controller) + 0x6;
            }

            /// <summary>
            /// Unspecific controller selection ramp enable parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection ramp enable.</returns>
            public static UInt32 Enable(int controller)
            {
                // Ramp members start at 1, for example controller 1 gives 0x07110301.
                return Ramp(controller) + 0x1;
            }

            /// <summary>
            /// Unspecific controller selection ramp time parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection ramp time.</returns>
            public static UInt32 Time(int controller)
            {
                return Ramp(controller) + 0x2;
            }

            /// <summary>
            /// Unspecific controller selection ramp slope parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection ramp slope.</returns>
            public static UInt32 Slope(int controller)
            {
                return Ramp(controller) + 0x3;
            }

            /// <summary>
            /// Unspecific controller selection ramp mode parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection ramp mode.</returns>
            public static UInt32 Mode(int controller)
            {
                return Ramp(controller) + 0x4;
            }

            /// <summary>
            /// Unspecific controller selection ramp start value parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection ramp start value.</returns>
            public static UInt32 StartValue(int controller)
            {
                return Ramp(controller) + 0x5;
            }

            /// <summary>
            /// Unspecific controller selection ramp type parameter.
            /// </summary>
            /// <param name="controller">Unspecific controller selection [1..4].</param>
            /// <returns>Parameter ID of controller selection ramp type.</returns>
            public static UInt32 Type(int controller)
            {
                // For example controller 4 gives 0x07140300 + 6 = 0x07140306.
                return Ramp(controller) + 0x6;
            }

            /// <summary>
            /// Only controllers 1 to 4 are accepted, and any other value throws ArgumentException.
            /// </summary>
            public static UInt32 Controller(int controller)
            {
                switch (controller)
                {
                    case 1:
                        return 0x07110000;
                    case 2:
                        return 0x07120000;
                    case 3:
                        return 0x07130000;
                    case 4:
                        return 0x07140000;
                    default:
                        throw new ArgumentException();
                }
            }

            public static UInt32 ControlSettings(int controller)
            {
                return Controller(controller) + 0x200;
            }

            public static UInt32 Ramp(int controller)
            {
                return Controller(controller) + 0x300;
            }
        }

        /// <summary>
        /// These ids are above Int32.MaxValue, so they must stay unsigned.
        /// </summary>
        public static class InterfaceEthercat
        {
            /// <summary>
            /// Unspecific sensor pressure unit parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor pressure unit.</returns>
            public static uint PressureUnit(int sensor)
            {
                // For example sensor 1 gives 0xA2120300 + 1 = 0xA2120301.
                return DigitalSensorInput(sensor) + 0x01;
            }

            /// <summary>
            /// Unspecific sensor lower limit parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor lower limit.</returns>
            public static uint LowerLimit(int sensor)
            {
                return DigitalSensorInput(sensor) + 0x02;
            }

            /// <summary>
            /// Unspecific sensor upper limit parameter.
            /// </summary>
            /// <param name="sensor">Unspecific sensor selection [1..2].</param>
            /// <returns>Parameter ID of sensor upper limit.</returns>
            public static uint UpperLimit(int sensor)
            {
                return DigitalSensorInput(sensor) + 0x03;
            }

            /// <summary>
            /// Only sensors 1 and 2 are accepted, and any other value throws ArgumentException. The
            /// sensors differ only in the third byte, 0x03 or 0x04.
            /// </summary>
            public static uint DigitalSensorInput(int sensor)
            {
                switch (sensor)
                {
                    case 1:
                        return 0xA2120300;
                    case 2:
                        return 0xA2120400;
                    default:
                        throw new ArgumentException();
                }
            }
        }

        public static class AdaptiveLearn
        {
            /// <summary>
            /// 0x0750 is the upper 16 bits shared by every adaptive learn id below.
            /// </summary>
            public const UInt32 AdaptiveLearnId = 0x00000750;

            /// <summary>
            /// Start adaptive learn.
            /// </summary>
            /// <remarks>
            /// Sub index is bank selection [0..9].
            /// </remarks>
            public const UInt32 StartLearn = 0x07501000;

            /// <summary>
            /// Sub-ids of 0x0750 are not declared in numeric order.
            /// </summary>
            public const UInt32 BankSelection = 0x07500200;
            public const UInt32 PressureLimit = 0x07500800;
            public const UInt32 OpenSpeed = 0x07500400;
            public const UInt32 Status = 0x07500600;
            public const UInt32 WarningInfo = 0x07500700;

            /// <summary>
            /// Delete all learn bank data.
            /// </summary>
            /// <remarks>
            /// Data can only be deleted when valve controller is in homing mode (ControlMode == 1).
            /// </remarks>
            public const UInt32 DeleteAllLearnBankData = 0x07508000;
        }

        /// <summary>
        /// Cluster ids use the 0x200D and 0x200E groups.
        /// </summary>
        public static class Cluster
        {
            /// <summary>
            /// Valve controller control mode.
            /// </summary>
            public const UInt32 ControlMode = 0x20030000;

            /// <summary>
            /// Valve controller cluster address.
            /// </summary>
            public const UInt32 ClusterAddress = 0x200D0200;

            /// <summary>
            /// Valve controller freeze.
            /// </summary>
            public const UInt32 Freeze = 0x200E0100;

            /// <summary>
            /// Valve controller control mode setpoint.
            /// </summary>
            public const UInt32 ControlModeSetpoint = 0x200E0300;

            /// <summary>
            /// Valve controller target position.
            /// </summary>
            public const UInt32 TargetPosition = 0x200E0600;

            /// <summary>
            /// Valve controller actual position.
            /// </summary>
            public const UInt32 ActualPosition = 0x200E0700;

            /// <summary>
            /// Clustered valves isolated.
            /// </summary>
            public const UInt32 Isolated = 0x200E0900;
        }

        public static class Control
        {
            /// <summary>
            /// AccessMode on user interface via PC and a serial communication port.
            /// </summary>
            public const UInt32 AccessMode = 0x0F0B0000;
        }

        /// <summary>
        /// Diagnostic ids in the 0x9901 group.
        /// </summary>
        public static class Diagnostics
        {
            /// <summary>
            /// Timetick of CPA4 valve controller.
            /// </summary>
            public const UInt32 Timetick = 0x99010500;

            /// <summary>
            /// Shares the 0x9901 group with Timetick.
            /// </summary>
            public const UInt32 TaskIsRunning = 0x99010200;
        }

        public static class InterfaceService
        {
            /// <summary>
            /// The minimum fully-open conductance, defaults to the value of the adaptive learn valve series.
            /// </summary>
            public const UInt32 MinConductance = 0x1E060100;

            /// <summary>
            /// The minimum fully-open conductance, defaults to the value of the adaptive learn valve series.
            /// </summary>
            public const UInt32 MinConductanceWpt = 0x1E060200;

            /// <summary>
            /// The recommended gas flow rate, defaults to the value of the adaptive learn valve series.
            /// </summary>
            public const UInt32 RecommendedGasFlow = 0x1E060300;

            /// <summary>
            /// Writing a value other than 0, will run the valve controller in boot mode. After a power cycle, you will be able to communicate using the bootloader interface.
            /// </summary>
            public const UInt32 Restart = 0x1E020300;
        }

        public static class Parameter
        {
            /// <summary>
            /// Mode of presentation for values of integer parameters.
            /// </summary>
            /// <remarks>
            /// Writing to this parameter does not change the presentation mode of float values.
            /// </remarks>
            public const UInt32 StringFormatInteger = 0x06020101;

            /// <summary>
            /// Mode of presentation for values of float parameters.
            /// </summary>
            /// <remarks>
            /// Writing to this parameter does not change the presentation mode of integer values.
            /// </remarks>
            public const UInt32 StringFormatFloatingPoint = 0x06020102;

            /// <summary>
            /// Base of the update mechanism group. The next three ids are its sub-indices 1, 2 and
            /// 3.
            /// </summary>
            public const UInt32 UpdateMechanismBitmap = 0x06100000;

            public const UInt32 ParameterStateUpdateMechanism = 0x06100100;

            public const UInt32 ParameterLimitUpdateMechanism = 0x06100200;

            public const UInt32 ParameterAllAttributeUpdateMechanism = 0x06100300;

            /// <summary>
            /// If this parameter is used with the service SetValue, the parameter value will be used as an index to enable strings for error codes.
            /// </summary>
            public const UInt32 ErrorCodeStrings = 0x06110000;

            /// <summary>
            /// Lies in the 0x0610 group, but with sub-id 0x20 instead of 0x01 to 0x03.
            /// </summary>
            public const UInt32 DeliverBitmapStrings = 0x06102000;
        }

        public static class PositionControl
        {
            /// <summary>
            /// Current valve position.
            /// </summary>
            public const UInt32 ActualPosition = 0x11010000;

            /// <summary>
            /// Desired valve position.
            /// </summary>
            public const UInt32 TargetPosition = 0x11020000;
        }

        public static class System
        {
            /// <summary>
            /// Change the control mode.
            /// </summary>
            public const UInt32 ControlMode = 0x0F020000;

            /// <summary>
            /// Serial number of the controller in temporary mode.
            /// </summary>
            public const UInt32 SerialNumber = 0x0F100100;

            /// <summary>
            /// The cycle times of the tasks in the valve controller.
            /// </summary>
            public const UInt32 TaskCycleTime = 0x0F100220;

            /// <summary>
            /// Valve introspection Valve series.
            /// </summary>
            public const UInt32 ValveSeries = 0x0F100201;

            /// <summary>
            /// Valve introspection Valve variant - e.g. 651 for D Body Gate Valve.
            /// </summary>
            public const UInt32 ValveVariant = 0x0F100202;

            /// <summary>
            /// Valve introspection Nominal Diameter - e.g 100 (for DN100).
            /// </summary>
            public const UInt32 NominalDiameter = 0x0F100203;

            /// <summary>
            /// Startup counter needed in firmware updater.
            /// </summary>
            public const UInt32 StartUpCounter = 0x0F200100;

            /// <summary>
            /// Used together with InternalServiceMagicNumber. The meaning of the number is not
            /// shown here.
            /// </summary>
            public const UInt32 InternalService = 0x0F508800;
            public const int InternalServiceMagicNumber = 0x14D;

            /// <summary>
            /// Current error number.
            /// </summary>
            public const UInt32 ErrorNumber = 0x0F300600;

            /// <summary>
            /// Current error code.
            /// </summary>
            public const UInt32 ErrorCode = 0x0F300700;
        }

        /// <summary>
        /// Valve ids in the 0x10 range. HomeOffset and MaximalSpeed share the 0x107080 prefix.
        /// </summary>
        public static class Valve
        {
            /// <summary>
            /// Valve controller homing status.
            /// </summary>
            public const UInt32 HomingStatus = 0x10201100;

            /// <summary>
            /// Valve controller isolation state.
            /// </summary>
            public const UInt32 IsolationState = 0x10110000;

            /// <summary>
            /// Home position distance to mechanical stop position in percent.
            /// </summary>
            public const UInt32 HomeOffset = 0x10708012;
            public const UInt32 MaximalSpeed = 0x10708015;

            /// <summary>
            /// Values are described by the HomingStartCondition enum.
            /// </summary>
            public const UInt32 HomingStartCondition = 0x10200100;
        }
    }
}

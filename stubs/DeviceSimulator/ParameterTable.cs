// Device stand-in, not part of the product: the parameter table of the simulated valve
// controller, with the groups of its tree.
using System.Collections.Generic;
using System.Linq;
using BitConverter = System.BitConverter;
using static QuavoVik.DeviceSimulator.DataType;

namespace QuavoVik.DeviceSimulator
{
    /// <summary>
    /// What a freshly started stand-in holds: what a full connect needs (tree, states, display
    /// elements, error texts, access mode, control mode, pressure unit) and what the jobs read
    /// (trace log, learn banks, status-update counters, device time, information list, and the
    /// groups of the valve dialogs: scale slots, pressure sensors, pressure controllers, adaptive
    /// learn, gate adjustment).
    /// </summary>
    internal static class ParameterTable
    {
        public const uint IntegerFormat = 0x06020101;
        public const uint FloatFormat = 0x06020102;
        public const uint UpdateBitmap = 0x06100000;
        public const uint StateCounter = 0x06100100;
        public const uint AccessMode = 0x0F0B0000;
        public const uint StartUpCounter = 0x0F200100;
        public const uint TaskCycleTime = 0x0F100220;
        public const uint ActualPosition = 0x11010000;
        public const uint Pressure = 0x12010A00;
        public const uint Restart = 0x1E020300;
        public const uint TraceLogEnable = 0x1E100300;
        public const uint TraceLogData = 0x1E100400;
        public const uint Timetick = 0x99010500;

        /// <summary>
        /// Error codes of p: replies; their texts are the error strings 0x061101xx, 0x061102xx...
        /// below, in this order. A write in Remote gets 0x50, the code 80 that 001 asks to change
        /// to Local for.
        /// </summary>
        public const int ErrorService = 1, ErrorParameter = 2, ErrorIndex = 3, ErrorReadOnly = 4, ErrorValue = 5, ErrorRange = 6, ErrorAccessMode = 0x50;

        public static readonly Dictionary<uint, string> Groups = new Dictionary<uint, string>
        {
            { 0x06, "Parameter" }, { 0x0602, "String Format" }, { 0x060201, "Number" }, { 0x0610, "Update Mechanism" }, { 0x0611, "Error Codes" },
            { 0x07, "Pressure Control" }, { 0x0750, "Adaptive Learn" },
            { 0x075011, "Learn Bank 1" }, { 0x075012, "Learn Bank 2" }, { 0x075013, "Learn Bank 3" }, { 0x075014, "Learn Bank 4" },
            { 0x0F, "System" }, { 0x0F10, "Identification" }, { 0x0F1002, "Valve" }, { 0x0F20, "Statistics" }, { 0x0F50, "Service" },
            { 0x10, "Valve" }, { 0x1020, "Homing" }, { 0x1070, "Drive" }, { 0x107080, "Service" },
            { 0x11, "Position Control" }, { 0x12, "Pressure Sensor" }, { 0x1204, "Zero Adjust" }, { 0x1205, "Crossover" }, { 0x12A0, "Sensor Settings" },
            { 0x1E, "Display" }, { 0x1E01, "Elements" }, { 0x1E0101, "Valve Status" }, { 0x1E0102, "Buttons" },
            { 0x1E0103, "LED Display" }, { 0x1E0104, "Position Controls" }, { 0x1E0105, "Pressure Controls" },
            { 0x1E0106, "Chart" }, { 0x1E02, "Service" }, { 0x1E03, "Chart Analyzer" }, { 0x1E04, "Settings" },
            { 0x1E0401, "Position" }, { 0x1E0402, "Pressure" }, { 0x1E0403, "not used" }, { 0x1E0404, "not used" }, { 0x1E0405, "not used" },
            { 0x1E05, "Information" }, { 0x1E06, "Adaptive Learn" }, { 0x1E10, "Trace Log" },
            { 0x99, "Diagnostics" }, { 0x9901, "Task" }, { 0xA2, "Interface EtherCAT" }, { 0xA212, "Digital Sensor Inputs" }
        };

        /// <summary>
        /// The groups that repeat for each pressure controller and each sensor.
        /// </summary>
        static ParameterTable()
        {
            for (uint controller = 1; controller <= 4; controller++)
            {
                Groups[0x0710 + controller] = "Controller " + controller;
                Groups[0x071002 + (controller << 8)] = "Control Settings";
                Groups[0x071003 + (controller << 8)] = "Ramp";
            }
            for (uint sensor = 1; sensor <= 2; sensor++)
            {
                Groups[0x1200 + sensor] = "Sensor " + sensor;
                Groups[0x120003 + (sensor << 8)] = "Range";
                Groups[0x120004 + (sensor << 8)] = "Zero Adjust";
                Groups[0x120005 + (sensor << 8)] = "Filter";
                Groups[0xA21202 + sensor] = "Sensor " + sensor;
            }
        }

        public static List<DeviceParameter> Create()
        {
            const string visibility = "1=Visible,2=Inactive,3=Hidden";
            const string units = "0=Pa,1=kPa,2=bar,3=mbar,4=Torr,5=mTorr,6=psi";
            const string banks = "1=Bank 1,2=Bank 2,3=Bank 3,4=Bank 4";
            // Each nominal diameter that the gate adjustment knows, shown as "DN100".
            string diameters = string.Join(",", new[] { 63, 100, 160, 200, 250, 320, 350 }.Select(dn => dn.ToString("X") + "=DN" + dn));
            var table = new List<DeviceParameter>
            {
                new DeviceParameter(IntegerFormat, "Integer Format", UInt8, 0) { Enums = "0=Decimal,3=Hexadecimal", State = 0 },
                new DeviceParameter(FloatFormat, "Float Format", UInt8, 0) { Enums = "0=Decimal,2=Hexadecimal", State = 0 },
                new DeviceParameter(UpdateBitmap, "Bitmap", UInt32, 0) { Access = DeviceParameter.ReadOnly, Enums = "Bitmap0=State,1=Limits,2=Attributes" },
                new DeviceParameter(StateCounter, "State Counter", UInt32, 0),
                new DeviceParameter(0x06100200, "Limit Counter", UInt32, 0),
                new DeviceParameter(0x06100300, "Attribute Counter", UInt32, 0),
                new DeviceParameter(0x07020000, "Target Pressure", Float32, 0) { Options = DeviceParameter.ScaleGroupB, Min = 0, Max = 1000 },
                new DeviceParameter(0x0F020000, "Control Mode", UInt8, 2) { Enums = "1=Homing,2=Position,3=Close,E=Error" },
                new DeviceParameter(0x07100000, "Controller Selector", UInt8, 1) { Enums = "1=Controller 1,2=Controller 2,3=Controller 3,4=Controller 4" },
                new DeviceParameter(0x07500200, "Bank Selection", UInt8, 1) { Enums = banks },
                new DeviceParameter(0x07500400, "Open Speed", Float32, 10) { Min = 1, Max = 100 },
                new DeviceParameter(0x07500600, "Status", UInt8, 0) { Access = DeviceParameter.ReadOnly, Enums = "0=Idle,1=Running,2=Completed,3=Terminated" },
                new DeviceParameter(0x07500700, "Warning Info", UInt32, 0) { Access = DeviceParameter.ReadOnly, Enums = "Bitmap0=Pressure limit reached,1=Low conductance" },
                new DeviceParameter(0x07500800, "Pressure Limit", Float32, 500) { Options = DeviceParameter.ScaleGroupB, Min = 0, Max = 1000 },
                new DeviceParameter(0x07501000, "Start Learn", Bool, false),
                new DeviceParameter(0x07508000, "Delete All Learn Bank Data", Bool, false),
                new DeviceParameter(AccessMode, "Access Mode", UInt8, 0) { Enums = "0=Local,1=Remote,2=Locked" },
                new DeviceParameter(0x0F100100, "Serial Number", String, "SIM-0001") { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x0F100201, "Valve Series", UInt16, 653) { Access = DeviceParameter.ReadOnly, Enums = "28D=Series 653" },
                new DeviceParameter(0x0F100202, "Valve Variant", UInt16, 0) { Access = DeviceParameter.ReadOnly, Enums = "0=Standard,1=Heated" },
                new DeviceParameter(0x0F100203, "Nominal Diameter", UInt16, 100) { Access = DeviceParameter.ReadOnly, Enums = diameters },
                new DeviceParameter(TaskCycleTime, "Task Cycle Time", Double, 0.001) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(StartUpCounter, "Start-up Counter", UInt32, 1) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x0F508800, "Internal Service", SInt16, 0) { State = 0 },
                new DeviceParameter(0x10110000, "Isolation State", Bool, false) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x10200100, "Homing Start Condition", UInt8, 0) { Enums = "0=Manual,3=At Start-up" },
                new DeviceParameter(0x10201100, "Homing Status", UInt8, 2) { Access = DeviceParameter.ReadOnly, Enums = "0=Not started,1=Running,2=Completed successfully,3=Failed" },
                new DeviceParameter(0x10708012, "Home Offset", Float32, 0.084) { Min = 0, Max = 1 },
                new DeviceParameter(0x10708015, "Maximal Speed", Float32, 1) { Min = 0.01, Max = 1 },
                new DeviceParameter(ActualPosition, "Actual Position", Float32, 0) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x11020000, "Target Position", Float32, 0) { Min = 0, Max = 100 },
                new DeviceParameter(0x12040100, "Sensor Selection", UInt8, 1) { Enums = "1=Sensor 1,2=Sensor 2" },
                new DeviceParameter(0x12040300, "Target Pressure", Float32, 0) { Options = DeviceParameter.ScaleGroupB },
                new DeviceParameter(0x12040400, "Execute", Bool, false),
                new DeviceParameter(0x12050100, "Crossover Mode", UInt8, 0) { Enums = "0=Off,1=Automatic" },
                new DeviceParameter(0x12050200, "Threshold Low", Float32, 1) { Options = DeviceParameter.ScaleGroupB },
                new DeviceParameter(0x12050300, "Threshold High", Float32, 10) { Options = DeviceParameter.ScaleGroupB },
                new DeviceParameter(0x12050400, "Delay", Float32, 1) { Min = 0, Max = 60 },
                new DeviceParameter(0x12A00400, "Pressure Full Scale", Float32, 1000),
                new DeviceParameter(0x1E010101, "Visible", UInt8, 1) { Enums = visibility },
                new DeviceParameter(0x1E010102, "Members", UInt32, ActualPosition, 0x0F020000, Pressure, 0),
                new DeviceParameter(0x1E010201, "Visible", UInt8, 1) { Enums = visibility },
                new DeviceParameter(0x1E010202, "Members", UInt32, 0x0F020000, 0x0F0B0000),
                new DeviceParameter(0x1E010301, "Visible", UInt8, 2) { Enums = visibility },
                new DeviceParameter(0x1E010302, "Members", UInt32, 0x0F0B0000, 0x0F020000),
                new DeviceParameter(0x1E010401, "Visible", UInt8, 1) { Enums = visibility },
                new DeviceParameter(0x1E010402, "Members", UInt32, ActualPosition, 0x11020000),
                new DeviceParameter(0x1E010403, "Button Values", Float32, 0, 50, 100),
                new DeviceParameter(0x1E010404, "Pre-action", Bool, false),
                new DeviceParameter(0x1E010501, "Visible", UInt8, 1) { Enums = visibility },
                new DeviceParameter(0x1E010502, "Members", UInt32, Pressure, 0x07020000),
                new DeviceParameter(0x1E010503, "Button Values", Float32, 0, 100, 500),
                new DeviceParameter(0x1E010504, "Pre-action", Bool, false),
                new DeviceParameter(0x1E010601, "Visible", UInt8, 1) { Enums = visibility },
                new DeviceParameter(0x1E010602, "Members", UInt32, ActualPosition, Pressure),
                new DeviceParameter(Restart, "Restart", Bool, false),
                new DeviceParameter(0x1E030100, "Members", UInt32, ActualPosition, Pressure),
                new DeviceParameter(0x1E040201, "Pressure Unit", UInt8, 3) { Enums = units },
                new DeviceParameter(0x1E050200, "Information List", UInt32, 0x0F100100, 0x0F100201, StartUpCounter, 0),
                new DeviceParameter(0x1E060100, "Min Conductance", Float32, 0.1) { Min = 0, Max = 10000 },
                new DeviceParameter(0x1E060200, "Min Conductance Working Points", Float32, 0),
                new DeviceParameter(0x1E060300, "Recommended Gas Flow", Float32, 10),
                new DeviceParameter(0x1E100100, "Available", Bool, true) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x1E100200, "Mode", UInt8, 0) { Enums = "0=Continuous,1=Single" },
                new DeviceParameter(TraceLogEnable, "Enable", Bool, false),
                new DeviceParameter(TraceLogData, "Data String", String, string.Empty) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x99010200, "Task Is Running", Bool, true) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(Timetick, "Timetick", UInt32, 0) { Access = DeviceParameter.ReadOnly }
            };
            int[] codes = { ErrorService, ErrorParameter, ErrorIndex, ErrorReadOnly, ErrorValue, ErrorRange, ErrorAccessMode };
            string[] errors = { "Unknown service", "Unknown parameter", "Index out of range", "Parameter is read-only", "Invalid value", "Value out of range", "Wrong access mode" };
            for (int index = 1; index <= errors.Length; index++)
            {
                string text = codes[index - 1].ToString("X2") + " " + errors[index - 1];
                table.Add(new DeviceParameter(0x06110000 + (uint)(index << 8), "Error " + index, String, text) { Access = DeviceParameter.ReadOnly, State = 0 });
            }
            for (uint controller = 1; controller <= 4; controller++)
            {
                uint id = 0x07100000 + (controller << 16);
                table.AddRange(new[]
                {
                    new DeviceParameter(id + 0x100, "Control Algorithm", UInt8, 0) { Enums = "0=Adaptive,1=Fixed Gain" },
                    new DeviceParameter(id + 0x201, "Gain P", Float32, 1) { Min = 0, Max = 100 },
                    new DeviceParameter(id + 0x202, "Gain I", Float32, 1) { Min = 0, Max = 100 },
                    new DeviceParameter(id + 0x203, "Gain Factor", Float32, 1) { Min = 0.01, Max = 100 },
                    new DeviceParameter(id + 0x204, "Sensor Delay", Float32, 0) { Min = 0, Max = 1 },
                    new DeviceParameter(id + 0x205, "Learn Data Selection", UInt8, controller) { Enums = banks },
                    new DeviceParameter(id + 0x206, "Control Direction", UInt8, 0) { Enums = "0=Downstream,1=Upstream" },
                    new DeviceParameter(id + 0x301, "Ramp Enable", Bool, false),
                    new DeviceParameter(id + 0x302, "Ramp Time", Float32, 1) { Min = 0, Max = 1000 },
                    new DeviceParameter(id + 0x303, "Ramp Slope", Float32, 10) { Options = DeviceParameter.ScaleGroupB },
                    new DeviceParameter(id + 0x304, "Ramp Mode", UInt8, 0) { Enums = "0=Time,1=Slope" },
                    new DeviceParameter(id + 0x305, "Ramp Start Value", Float32, 0) { Options = DeviceParameter.ScaleGroupB },
                    new DeviceParameter(id + 0x306, "Ramp Type", UInt8, 0) { Enums = "0=Linear,1=Exponential" }
                });
            }
            for (uint sensor = 1; sensor <= 2; sensor++)
            {
                uint id = 0x12000000 + (sensor << 16);
                uint digital = 0xA2120201 + (sensor << 8);
                table.AddRange(new[]
                {
                    new DeviceParameter(id + 0x100, "Available", Bool, sensor == 1) { Access = DeviceParameter.ReadOnly },
                    new DeviceParameter(id + 0x200, "Enable", Bool, sensor == 1),
                    new DeviceParameter(id + 0x301, "Data Unit", UInt8, 3) { Enums = units },
                    new DeviceParameter(id + 0x302, "Upper Limit Data Value", Float32, 1000),
                    new DeviceParameter(id + 0x303, "Lower Limit Data Value", Float32, 0),
                    new DeviceParameter(id + 0x304, "Upper Limit Voltage", Float32, 10) { Min = 0, Max = 10 },
                    new DeviceParameter(id + 0x305, "Lower Limit Voltage", Float32, 0) { Min = 0, Max = 10 },
                    new DeviceParameter(id + 0x310, "Scale", UInt8, 0) { Enums = "0=Linear,1=Logarithmic" },
                    new DeviceParameter(id + 0x311, "Voltage per Decade", Float32, 1) { Min = 0.1, Max = 10 },
                    new DeviceParameter(id + 0x401, "Zero Adjust Enable", Bool, false),
                    new DeviceParameter(id + 0x402, "Zero Adjust Offset", Float32, 0) { Options = DeviceParameter.ScaleGroupB },
                    new DeviceParameter(id + 0x501, "Filter Enable", Bool, false),
                    new DeviceParameter(id + 0x502, "Filter Time", Float32, 0.1) { Min = 0, Max = 10 },
                    new DeviceParameter(id + 0x600, "Input Source", UInt8, 0) { Enums = "0=Analog,1=Digital" },
                    new DeviceParameter(id + 0xA00, "Pressure", Float32, 0) { Access = DeviceParameter.ReadOnly, Options = DeviceParameter.ScaleGroupB },
                    new DeviceParameter(digital, "Digital Sensor Unit", UInt8, 3) { Enums = units },
                    new DeviceParameter(digital + 1, "Digital Sensor Lower Limit", Float32, 0),
                    new DeviceParameter(digital + 2, "Digital Sensor Upper Limit", Float32, 1000)
                });
            }
            // Scale slot 2 is the pressure's, with the pressure unit above.
            for (uint slot = 1; slot <= 5; slot++)
            {
                uint id = 0x1E040000 + (slot << 8);
                if (slot != 2)
                {
                    table.Add(new DeviceParameter(id + 1, "Unit", UInt8, 0) { Enums = "0=%,1=User specific" });
                }
                table.Add(new DeviceParameter(id + 2, "User Specific Min", Float32, 0));
                table.Add(new DeviceParameter(id + 3, "User Specific Max", Float32, slot == 2 ? 1000 : 100));
            }
            // Each bank as learnt: word 0 status "available", word 1 the time constant, then 60
            // pressures that fall as the valve opens and their 60 positions (0..1), as floats.
            for (int bank = 1; bank <= 4; bank++)
            {
                var words = new uint[124];
                words[0] = 1;
                words[1] = BitConverter.SingleToUInt32Bits(0.0005f);
                for (int point = 0; point < 60; point++)
                {
                    float position = point / 59f;
                    words[4 + point] = BitConverter.SingleToUInt32Bits(1000f / (1 + 50 * bank * position * position));
                    words[64 + point] = BitConverter.SingleToUInt32Bits(position);
                }
                table.Add(new DeviceParameter(0x07501002 + (uint)(bank << 8), "Data", UInt32, words.Cast<object>().ToArray()));
            }
            table.Sort((a, b) => a.Id.CompareTo(b.Id));
            return table;
        }
    }
}

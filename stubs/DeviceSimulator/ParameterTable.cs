// Device stand-in, not part of the product: the parameter table of the simulated valve
// controller, with the groups of its tree.
using System.Collections.Generic;
using static QuavoVik.DeviceSimulator.DataType;

namespace QuavoVik.DeviceSimulator
{
    /// <summary>
    /// What a freshly started stand-in holds: what a full connect needs (tree, states, display
    /// elements, error texts, access mode, control mode, pressure unit) and what the jobs read
    /// (trace log, learn banks, status-update counters, device time, information list).
    /// </summary>
    internal static class ParameterTable
    {
        public const uint IntegerFormat = 0x06020101;
        public const uint FloatFormat = 0x06020102;
        public const uint UpdateBitmap = 0x06100000;
        public const uint StateCounter = 0x06100100;
        public const uint StartUpCounter = 0x0F200100;
        public const uint TaskCycleTime = 0x0F100220;
        public const uint ActualPosition = 0x11010000;
        public const uint Pressure = 0x12010A00;
        public const uint Restart = 0x1E020300;
        public const uint TraceLogEnable = 0x1E100300;
        public const uint TraceLogData = 0x1E100400;
        public const uint Timetick = 0x99010500;

        /// <summary>
        /// Error codes of p: replies; their texts are the error strings 0x061101xx below.
        /// </summary>
        public const int ErrorService = 1, ErrorParameter = 2, ErrorIndex = 3, ErrorReadOnly = 4, ErrorValue = 5, ErrorRange = 6;

        public static readonly Dictionary<uint, string> Groups = new Dictionary<uint, string>
        {
            { 0x06, "Parameter" }, { 0x0602, "String Format" }, { 0x060201, "Number" }, { 0x0611, "Error Codes" },
            { 0x07, "Pressure Control" }, { 0x0750, "Adaptive Learn" },
            { 0x075011, "Learn Bank 1" }, { 0x075012, "Learn Bank 2" }, { 0x075013, "Learn Bank 3" }, { 0x075014, "Learn Bank 4" },
            { 0x0F, "System" }, { 0x0F10, "Identification" }, { 0x0F1002, "Valve" }, { 0x0F20, "Statistics" }, { 0x0F50, "Service" },
            { 0x11, "Position Control" }, { 0x12, "Pressure Sensor" }, { 0x1201, "Sensor 1" }, { 0x12A0, "Sensor Settings" },
            { 0x1E, "Display" }, { 0x1E01, "Elements" }, { 0x1E0101, "Valve Status" }, { 0x1E0102, "Buttons" },
            { 0x1E0103, "LED Display" }, { 0x1E0104, "Position Controls" }, { 0x1E0105, "Pressure Controls" },
            { 0x1E0106, "Chart" }, { 0x1E02, "Service" }, { 0x1E03, "Chart Analyzer" }, { 0x1E04, "Settings" },
            { 0x1E0402, "Units" }, { 0x1E05, "Information" }, { 0x1E10, "Trace Log" },
            { 0x99, "Diagnostics" }, { 0x9901, "Task" }
        };

        public static List<DeviceParameter> Create()
        {
            const string visibility = "1=Visible,2=Inactive,3=Hidden";
            var table = new List<DeviceParameter>
            {
                new DeviceParameter(IntegerFormat, "Integer Format", UInt8, 0) { Enums = "0=Decimal,3=Hexadecimal", State = 0 },
                new DeviceParameter(FloatFormat, "Float Format", UInt8, 0) { Enums = "0=Decimal,2=Hexadecimal", State = 0 },
                new DeviceParameter(UpdateBitmap, "Update Mechanism", UInt32, 0) { Access = DeviceParameter.ReadOnly, Enums = "Bitmap0=State,1=Limits,2=Attributes" },
                new DeviceParameter(StateCounter, "State Counter", UInt32, 0),
                new DeviceParameter(0x06100200, "Limit Counter", UInt32, 0),
                new DeviceParameter(0x06100300, "Attribute Counter", UInt32, 0),
                new DeviceParameter(0x07020000, "Target Pressure", Float32, 0) { Options = DeviceParameter.ScaleGroupB, Min = 0, Max = 1000 },
                new DeviceParameter(0x0F020000, "Control Mode", UInt8, 2) { Enums = "1=Homing,2=Position,3=Close,E=Error" },
                new DeviceParameter(0x0F0B0000, "Access Mode", UInt8, 0) { Enums = "0=Local,1=Remote,2=Locked" },
                new DeviceParameter(0x0F100100, "Serial Number", String, "SIM-0001") { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x0F100201, "Valve Series", UInt16, 61) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(TaskCycleTime, "Task Cycle Time", Double, 0.001) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(StartUpCounter, "Start-up Counter", UInt32, 1) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x0F508800, "Internal Service", SInt16, 0) { State = 0 },
                new DeviceParameter(ActualPosition, "Actual Position", Float32, 0) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x11020000, "Target Position", Float32, 0) { Min = 0, Max = 100 },
                new DeviceParameter(Pressure, "Pressure", Float32, 0) { Access = DeviceParameter.ReadOnly, Options = DeviceParameter.ScaleGroupB },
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
                new DeviceParameter(0x1E040201, "Pressure Unit", UInt8, 3) { Enums = "0=Pa,1=kPa,2=bar,3=mbar,4=Torr,5=mTorr,6=psi" },
                new DeviceParameter(0x1E050200, "Information List", UInt32, 0x0F100100, 0x0F100201, StartUpCounter, 0),
                new DeviceParameter(0x1E100100, "Available", Bool, true) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x1E100200, "Mode", UInt8, 0) { Enums = "0=Continuous,1=Single" },
                new DeviceParameter(TraceLogEnable, "Enable", Bool, false),
                new DeviceParameter(TraceLogData, "Data String", String, string.Empty) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(0x99010200, "Task Is Running", Bool, true) { Access = DeviceParameter.ReadOnly },
                new DeviceParameter(Timetick, "Timetick", UInt32, 0) { Access = DeviceParameter.ReadOnly }
            };
            string[] errors = { "Unknown service", "Unknown parameter", "Index out of range", "Parameter is read-only", "Invalid value", "Value out of range" };
            for (int code = 1; code <= errors.Length; code++)
            {
                string text = code.ToString("X2") + " " + errors[code - 1];
                table.Add(new DeviceParameter(0x06110000 + (uint)(code << 8), "Error " + code, String, text) { Access = DeviceParameter.ReadOnly, State = 0 });
            }
            for (int bank = 1; bank <= 4; bank++)
            {
                table.Add(new DeviceParameter(0x07501002 + (uint)(bank << 8), "Data", UInt32, 0, 0, 0, 0, 0, 0, 0, 0));
            }
            table.Sort((a, b) => a.Id.CompareTo(b.Id));
            return table;
        }
    }
}

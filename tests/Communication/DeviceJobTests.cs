/*
 * Integration tests of the device layer. Each test gets a fresh IDevice from DeviceFactory,
 * connected in the constructor, talking to the SimulatedDevice held by the shared DeviceFixture.
 * Tests check both sides, setting or reading values directly on the simulator to prove what
 * crossed the link. Because every test in the collection shares one simulator, tests that change
 * access mode or parameter state set it back before ending. Expected values follow the simulator's
 * ParameterTable.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using QuavoVik.Communication;
using QuavoVik.Communication.Diagnostic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;
using QuavoVik.DeviceSimulator;
using Xunit;

namespace QuavoVik.Tests.Communication
{
    /// <summary>
    /// The jobs of 002 through DeviceFactory and IDevice, over RS232 to the device stand-in; each
    /// test connects a device of its own.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class DeviceJobTests : IDisposable
    {
        /// <summary>
        /// Target Position, a writable float that the simulator limits to 0 through 100.
        /// </summary>
        private const uint TargetPosition = 0x11020000;

        private readonly SimulatedDevice _simulator;
        private readonly IDevice _device;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test connects its own device, and
        /// Dispose disconnects it afterwards.
        /// </summary>
        public DeviceJobTests(DeviceFixture fixture)
        {
            _simulator = fixture.Device;
            _device = DeviceFactory.CreateInstance();
            _device.Connect(true);
        }

        public void Dispose()
        {
            _device.Disconnect();
        }

        [Fact]
        public void ConnectReadsTreeAndDisplayElements()
        {
            IParameterTree tree = _device.GetParameterTree();
            IParameterTreeItem system = tree.GetChildren(null).Single(item => item.Name == "System");
            // Access Mode holds 0, which its enum list shows as "Local". Finding that text among
            // System's children proves that both values and enum texts were read.
            Assert.Contains(tree.GetChildren(system), item => item.Parameter != null && item.Parameter.DisplayValue == "Local");
            IDisplayElement position = _device.GetDisplayElement(DisplayElementType.PositionControls);
            Assert.True(position.Visible && position.Active);
            Assert.Equal(new[] { "Actual Position", "Target Position" }, position.Parameters.Select(item => item.Name));
            Assert.Equal(new[] { 0f, 50f, 100f }, position.ButtonValues);
            // Pressure unit value 3 maps to "mbar" in the simulator's unit list.
            Assert.Equal("mbar", _device.GetDisplayElement(DisplayElementType.PressureControls).Unit);
            // LED Display has Visible set to 2, "Inactive", so the element is visible but not
            // active.
            Assert.False(_device.GetDisplayElement(DisplayElementType.LedDisplay).Active);

            _device.Disconnect();
            Assert.False(_device.IsConnected());
        }

        [Fact]
        public void WrittenValueIsReadBack()
        {
            IParameter target = _device.GetParameterFromId(TargetPosition);
            _device.Write(target, new ParameterValue(12.5f));
            Assert.Equal(12.5f, _simulator.GetValue(TargetPosition));

            _simulator.SetValue(TargetPosition, 30);
            Assert.Equal(30f, _device.Read(target).ToFloat());
        }

        [Fact]
        public void CommandAnswersInHexadecimalOrDecimal()
        {
            _simulator.SetValue(TargetPosition, 42.5);
            // 42.5f as an IEEE 754 single is 0x422A0000, which ends the hexadecimal reply. The
            // decimal reply ends with 42.5 instead.
            Assert.Equal("p:000B1102000000422A0000", _device.ExecuteCommand("p:0B1102000000", ValueFormat.Hexadecimal));
            Assert.Equal("p:000B110200000042.5", _device.ExecuteCommand("p:0B1102000000", ValueFormat.Decimal));
            // The format is hexadecimal again afterwards.
            Assert.Equal(42.5f, _device.Read(_device.GetParameterFromId(TargetPosition)).ToFloat());
        }

        [Fact]
        public void DisplayElementUpdateReadsItsMembers()
        {
            _simulator.SetValue(0x11010000, 7.25);
            _simulator.SetValue(0x12010A00, 3.5);
            // The Valve Status members are Actual Position, Control Mode, Pressure and a 0 id. The
            // update must read them for the values set above to arrive.
            _device.UpdateDisplayElement(DisplayElementType.ValveStatus);

            IDisplayElement status = _device.GetDisplayElement(DisplayElementType.ValveStatus);
            Assert.Equal(7.25f, status.Parameters[0].Value.ToFloat());
            Assert.Equal(3.5f, status.Parameters[2].Value.ToFloat());
            // The fourth member id is 0, which yields no parameter and leaves a null entry.
            Assert.Null(status.Parameters[3]);
        }

        [Fact]
        public void AccessModeChangeIsWrittenAndRaised()
        {
            int raised = 0;
            _device.AccessModeChanged += (sender, args) => raised++;
            // The handler is attached before the change, so exactly one raise is expected.
            _device.SetAccessMode(AccessMode.Remote);

            Assert.Equal(1, raised);
            Assert.Equal(AccessMode.Remote, _device.GetAccessMode());
            Assert.Equal((byte)1, _simulator.GetValue(0x0F0B0000));
            // Set back to Local because the simulator is shared and the other tests write in
            // Local.
            _device.SetAccessMode(AccessMode.Local);
        }

        [Fact]
        public void StateUpdateOnTheDeviceRaisesParameterChanged()
        {
            ParameterChangedEventArgs changed = null;
            _device.ParameterChanged += (sender, args) => changed = args;
            _simulator.SetState(TargetPosition, (int)ParameterState.VisibleInactive);
            // A state changed on the simulator reaches the client through this status-update poll.
            _device.CheckForParameterStatusUpdates();

            Assert.True(changed.StateChanged);
            Assert.Equal(ParameterState.VisibleInactive, _device.GetParameterFromId(TargetPosition).State);
            changed = null;
            // A second poll with nothing changed must raise no event.
            _device.CheckForParameterStatusUpdates();
            Assert.Null(changed);
            // Restored so that later tests on the shared simulator see Target Position fully
            // visible again.
            _simulator.SetState(TargetPosition, (int)ParameterState.VisibleAll);
        }

        [Fact]
        public void TraceLogHandsOutDataWhileEnabled()
        {
            ITraceLogParameters traceLog = _device.GetTraceLogParameters();
            Assert.True(traceLog.Available);
            _device.Write(traceLog.Enable, new ParameterValue(true));
            string data = _device.Read(traceLog.DataString).ToString();
            _device.Write(traceLog.Enable, new ParameterValue(false));

            // The verbatim pattern requires a backslash and T, eight uppercase hex digits, then a
            // backslash and t.
            Assert.Matches(@"^\\T[0-9A-F]{8}\\t", data);
            // Skips the two-character prefix and parses the eight digits as the tick count, so
            // "\T0000ABCD" gives 0xABCD.
            uint ticks = uint.Parse(data.Substring(2, 8), NumberStyles.HexNumber);
            string time = _device.GetDeviceTime().GetDeviceTimeFromTicks(ticks);
            // The ticks must convert to a time no more than five seconds old.
            Assert.InRange(DateTime.ParseExact(time, "yyyy/MM/dd HH:mm:ss.ff", CultureInfo.InvariantCulture), DateTime.Now.AddSeconds(-5), DateTime.Now);
            // Once Enable has been written false, DataString reads empty.
            Assert.Equal(string.Empty, _device.Read(traceLog.DataString).ToString());
        }

        [Fact]
        public void LearnDataWrittenFromFileIsReadBack()
        {
            // 124 words valued 100, 200 … 12400, matching the size of one simulated learn bank.
            var values = Enumerable.Range(1, 124).Select(item => new ParameterValue((uint)item * 100)).ToArray();
            _device.WriteLearnData(2, new ParameterValue(values));
            // Bank 2's Data id is 0x07501002 + (2 << 8) = 0x07501202. Index 123 is the last word,
            // 124 × 100 = 12400.
            Assert.Equal(12400u, _simulator.GetValue(0x07501202, 123));

            LearnData learnData = _device.ReadLearnData();
            // Banks are numbered from 1, but LearnBanks is indexed from 0, so bank 2 is
            // LearnBanks[1].
            Assert.Equal(values.Select(item => item.ToUInt32()), learnData.LearnBanks[1].Data.Value.ToList().Select(item => item.ToUInt32()));
            Assert.Equal("mbar", learnData.PressureUnit);
            // Pressure unit 3 gives "mbar", and Pressure Full Scale is 1000 in the simulator.
            Assert.Equal(1000f, learnData.PressureFullScale);
        }

        [Fact]
        public void DiagnosticFileHoldsTheParameters()
        {
            _simulator.SetValue(TargetPosition, 55.5);
            // The temporary file is deleted before the assertions run, so a failing assertion
            // leaves no file behind.
            string path = Path.GetTempFileName();
            new ParameterInformation(ParameterInformationType.Diagnostic).Write(_device, path);
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);

            Assert.Equal("Name;Value;", lines[1]);
            Assert.Contains("Position Control.Target Position;55.5;", lines);
            Assert.Contains("System.Access Mode;=\"Local\";", lines);
            Assert.Contains(lines, line => line.StartsWith("Parameter.Update Mechanism.State Counter;"));
            // Array values are written as "[index]=value", each followed by two spaces.
            Assert.Contains("Display.Elements.Position Controls.Button Values;[0]=0  [1]=50  [2]=100  ;", lines);
            // Integer Format, which the simulator gives State 0, must not appear in the file.
            Assert.DoesNotContain(lines, line => line.Contains("Integer Format"));
        }

        [Fact]
        public void ErrorReplyCarriesTheDeviceErrorText()
        {
            // Target Position allows 0 to 100, so 150 draws error 6. The simulator stores its text
            // as "06 Value out of range", and the exception shows the code in brackets.
            var exception = Assert.Throws<CommunicationException>(() => _device.Write(_device.GetParameterFromId(TargetPosition), new ParameterValue(150f)));
            Assert.Equal("[06] Value out of range", exception.Message);
        }

        [Fact]
        public void WriteInRemoteIsRefusedWithTheWrongAccessModeError()
        {
            _device.SetAccessMode(AccessMode.Remote);
            var exception = Assert.Throws<CommunicationException>(() => _device.Write(_device.GetParameterFromId(TargetPosition), new ParameterValue(10f)));
            // Set back to Local before asserting, so a failure cannot leave the shared simulator
            // in Remote.
            _device.SetAccessMode(AccessMode.Local);

            // The code that 001's error handling asks to change to Local for.
            Assert.Equal(80, exception.ErrorCode);
            // ErrorCode holds 80 in decimal, the same 0x50 that the message shows in hexadecimal
            // inside the brackets.
            Assert.Equal("[50] Wrong access mode", exception.Message);
        }

        [Fact]
        public void SilentDeviceGivesDeviceException()
        {
            // Read before the restart so the counter can be compared afterwards.
            uint startUpCounter = _device.GetStartUpCounter();
            // The stand-in restarts and leaves the next request unanswered.
            _device.Write(_device.GetParameterFromId(0x1E020300), new ParameterValue(true));
            // The unanswered request surfaces as DeviceException, not as CommunicationException.
            Assert.Throws<DeviceException>(() => _device.Read(_device.GetParameterFromId(TargetPosition)));
            // The restart raised the Start-up Counter by exactly one.
            Assert.Equal(startUpCounter + 1, _device.GetStartUpCounter());
        }
    }
}

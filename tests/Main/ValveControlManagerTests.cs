/*
 * Tests the position gauge's ValveControlManager against a simulated device shared through the
 * device collection fixture. The constructor resets the pre-action and target values, connects a
 * device and builds the manager. Dispose restores the button presets the other tests expect. The
 * tests cover the write order of pre-action and target, current values that follow the device, and
 * reading and writing the preset button values.
 */
using System.Linq;
using QuavoVik.Business.ValveControl;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.DeviceSimulator;
using Xunit;

namespace QuavoVik.Tests.Main
{
    /// <summary>
    /// The position gauge's control over the device stand-in: display element 0x1E0104 with actual
    /// position 0x11010000, target position 0x11020000, button values 0x1E010403 and pre-action
    /// 0x1E010404.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class ValveControlManagerTests : System.IDisposable
    {
        private const uint ActualPosition = 0x11010000;
        private const uint TargetPosition = 0x11020000;
        private const uint ButtonValues = 0x1E010403;
        private const uint PreAction = 0x1E010404;

        private readonly SimulatedDevice _simulator;
        private readonly IDevice _device;
        private readonly ValveControlManager _manager;

        public ValveControlManagerTests(DeviceFixture fixture)
        {
            _simulator = fixture.Device;
            _simulator.SetValue(PreAction, false);
            _simulator.SetValue(TargetPosition, 0);
            _device = DeviceFactory.CreateInstance();
            // The device must be connected before the manager is built on it.
            _device.Connect(true);
            _manager = new ValveControlManager(_device, DisplayElementType.PositionControls);
        }

        /// <summary>
        /// Other tests share the stand-in and expect its presets.
        /// </summary>
        public void Dispose()
        {
            _device.Disconnect();
            _simulator.SetValue(ButtonValues, 0, 0);
            // The third argument is the index within the button values parameter. Indexes 0 to 2
            // get back their presets 0, 50 and 100.
            _simulator.SetValue(ButtonValues, 50, 1);
            _simulator.SetValue(ButtonValues, 100, 2);
        }

        [Fact]
        public void TargetIsWrittenAfterThePreActionAndValuesFollowTheDevice()
        {
            bool currentChanged = false;
            _manager.CurrentValueChanged += (sender, args) => currentChanged = true;

            // Setting the target first writes true to the pre-action and then writes the target
            // value.
            _manager.TargetValue = 42;
            _simulator.SetValue(ActualPosition, 7.5);
            // The current value changes only after the display element is refreshed from the
            // device.
            _device.UpdateDisplayElement(DisplayElementType.PositionControls);

            Assert.Equal(true, _simulator.GetValue(PreAction));
            // The target is stored as a float on the device even though it was set from an int.
            Assert.Equal(42f, _simulator.GetValue(TargetPosition));
            Assert.Equal(7.5, _manager.CurrentValue);
            Assert.True(currentChanged);
            Assert.Equal(0, _manager.MinValue);
            Assert.Equal(100, _manager.MaxValue);
        }

        [Fact]
        public void TargetIsNotWrittenWhenThePreActionFails()
        {
            // A restarting valve does not answer for half a second, so the pre-action write fails.
            _device.Write(_device.GetParameterFromId(_device.GetRestartParameterId()), new ParameterValue(true));

            // The setter lets the DeviceException from the failed pre-action write through.
            Assert.Throws<DeviceException>(() => _manager.TargetValue = 42);

            // The target still holds the 0 set in the constructor, so nothing was written after
            // the failed pre-action.
            Assert.Equal(0f, _simulator.GetValue(TargetPosition));
        }

        [Fact]
        public void PresetButtonValuesAreWrittenToTheDevice()
        {
            // Button values come back as doubles read from the device's float values.
            Assert.Equal(new[] { 0.0, 50.0, 100.0 }, _manager.GetButtonValues());

            _manager.SetButtonValues(new[] { 10.0, 20.5, 90.0 });

            // The doubles are written as floats. 20.5 can be stored exactly as a float, so reading
            // back gives the same numbers.
            Assert.Equal(new object[] { 10f, 20.5f, 90f }, Enumerable.Range(0, 3).Select(index => _simulator.GetValue(ButtonValues, index)));
            Assert.Equal(new[] { 10.0, 20.5, 90.0 }, _manager.GetButtonValues());
        }
    }
}

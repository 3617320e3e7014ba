using System;
using System.Linq;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Business.Navigation;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.DeviceSimulator;
using QuavoVik.Presentation.Controls.Unit;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.Dialogs.GateAdjustment;
using QuavoVik.Presentation.Dialogs.PressureSensor.SensorSetup;
using Xunit;

namespace QuavoVik.Tests.Main.Dialogs8
{
    /// <summary>
    /// The valve dialogs' jobs from their 002 groups, through the WPF-free view models and classes
    /// the dialogs build, down to the device stand-in's table.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class ValveDialogJobTests : IDisposable
    {
        private readonly SimulatedDevice _simulator;
        private readonly IDevice _device;

        public ValveDialogJobTests(DeviceFixture fixture)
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
        public void CpaScalingShowsTheActiveSlotsAndWritesTheChosenUnit()
        {
            // As the CPA Scaling dialog builds its slots and writes a changed unit on OK.
            UnitViewModel[] units = Enumerable.Range(1, 5).Select(_device.GetScaleParameters).Where(slot => slot.IsActive).Select(slot => new UnitViewModel(slot)).ToArray();
            Assert.Equal(new[] { "Position", "Pressure" }, units.Select(unit => unit.Name));
            Assert.Equal(new[] { "%", "mbar" }, units.Select(unit => unit.SelectedUnit.Name));

            units[0].SelectedUnit = units[0].Units.Single(unit => unit.Name == "User specific");
            Assert.True(units[0].IsUserSpecific);
            _device.Write(units[0].ScaleParameters.Unit, new ParameterValue(units[0].SelectedUnit.Value));
            Assert.Equal((byte)1, _simulator.GetValue(0x1E040101));
        }

        [Fact]
        public void PressureSensorEditorsShowTheSensorsAndWriteAnEdit()
        {
            IPressureSensorParameters sensors = _device.GetPressureSensorParameters();
            var sensor1 = new SensorSetupViewModel(1, sensors.Sensor1, sensors.Unit);
            // Every sensor parameter but the filter type, which the valve lacks.
            Assert.Equal(18, sensor1.ViewModels.Count());
            Assert.Equal("mbar", ((FloatEditorViewModel)sensor1.ViewModels.Single(editor => editor.Name == "Zero Adjust Offset")).Unit);

            var selection = new EnumEditorViewModel(sensors.ZeroAdjustSensorSelection, 200, 150);
            selection.ValueChanged += (sender, args) => ((WizardEditorViewModel)sender).Write(_device);
            selection.SelectedItem = selection.Items.Single(item => item.Name == "Sensor 2");
            Assert.Equal((byte)2, _simulator.GetValue(0x12040100));
        }

        [Fact]
        public void AdaptiveLearnStartsAndGasFlowShowsTheValve()
        {
            IAdaptiveLearnParameters learn = _device.GetAdaptiveLearnParameters();
            var pressureLimit = new FloatEditorViewModel(learn.PressureLimit, 265, 150);
            pressureLimit.SetUnitParameter(learn.PressureUnit, null);
            Assert.Equal("mbar", pressureLimit.Unit);
            Assert.Equal("Idle", learn.Status.DisplayValue);
            Assert.Empty(learn.WarningInfo.GetBitmapStrings());
            // The gas flow recommendation's valve editors.
            Assert.Equal("Series 653", new EnumEditorViewModel(learn.ValveSeries, 210, 150).SelectedItem.Name);
            Assert.Equal("DN100", new EnumEditorViewModel(learn.NominalDiameter, 210, 150).SelectedItem.Name);

            _device.Write(learn.StartLearn, new ParameterValue(true));
            Assert.Equal(true, _simulator.GetValue(0x07501000));
        }

        [Fact]
        public void GateAdjustmentIsOfferedAndCalculatesOnTheValvesDiameter()
        {
            string[] menu = new Navigation(_device, null).Items.SelectMany(item => item.Children).Select(item => item.Name).ToArray();
            Assert.Contains("Adaptive Learn", menu);
            Assert.Contains("Gate Adjustment", menu);

            IGateAdjustmentParameters gate = _device.GetGateAdjustmentParameters();
            Assert.True(gate.IsHomingStatusCompletedSuccesfully());
            Assert.False(gate.IsIsolationStateIsolated());
            // As the dialog reads the diameter from its display text.
            var calculation = new GateAdjustmentCalculation(int.Parse(gate.NominalDiameter.DisplayValue.Substring(2)));
            Assert.Equal(51.5, calculation.DefaultMeasuredDistance);
            Assert.Equal(50, calculation.CalculateMeasuredDistanceMin(gate.HomeOffset.Value.ToDouble()), 3);
        }

        [Fact]
        public void PressureControlEditorsFollowTheControllers()
        {
            IPressureControllerParameters controllers = _device.GetPressureControllerParameters();
            var learnData = (EnumEditorViewModel)WizardEditorViewModel.Create(controllers.Controller2.LearnDataSelection, controllers.Controller2.Unit, 200, 150);
            Assert.Equal("Bank 2", learnData.SelectedItem.Name);
            Assert.Equal("mbar", ((FloatEditorViewModel)WizardEditorViewModel.Create(controllers.Controller4.Slope, controllers.Controller4.Unit, 200, 150)).Unit);

            var selector = new EnumEditorViewModel(controllers.ControllerSelector, 200, 150);
            selector.ValueChanged += (sender, args) => ((WizardEditorViewModel)sender).Write(_device);
            selector.SelectedItem = selector.Items.Last();
            Assert.Equal((byte)4, _simulator.GetValue(0x07100000));
        }

        [Fact]
        public void LearnDataFromTheValveIsDecoded()
        {
            // As Adaptive Learn Data's "Load from valve" does, for bank 1.
            LearnData learnData = _device.ReadLearnData();
            var bank = new LearnBankDataModel(learnData.LearnBanks[0].Name, learnData.LearnBanks[0].Data.Value);
            double[] pressures = bank.GetPressureValues(learnData.ScalingFactor);
            double[] positions = bank.GetPositionValues();

            Assert.Equal("Available", bank.Status);
            Assert.Equal(60, pressures.Length);
            Assert.Equal(new[] { 0.0, 100.0 }, new[] { positions.First(), Math.Round(positions.Last(), 4) });
            Assert.Equal(1000, pressures[0]);
            Assert.True(pressures.Zip(pressures.Skip(1)).All(pair => pair.First > pair.Second));
            Assert.Equal(0.5f, bank.TimeConstant * learnData.PressureFullScale, 4);
        }
    }
}

/*
 * Drives the dialogs' view models against a simulated valve and reads the results back from the
 * simulator's parameter table. Each test opens its own connection through DeviceFactory and closes
 * it in Dispose. The SimulatedDevice comes from the shared DeviceFixture, so a test that changes a
 * value or a visibility state sets it back before it ends. The collection attribute keeps these
 * tests from running in parallel over that shared simulator. Handlers wired in the tests repeat
 * what the dialogs do, so writes reach the simulator as they would from the application.
 */
using System;
using System.IO;
using System.Linq;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Business.Navigation;
using QuavoVik.Communication;
using QuavoVik.Communication.Diagnostic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.DeviceSimulator;
using QuavoVik.Presentation.Controls.ParameterEditor;
using QuavoVik.Presentation.Controls.ParameterList;
using QuavoVik.Presentation.Controls.ParameterTree;
using QuavoVik.Presentation.Controls.Unit;
using QuavoVik.Presentation.Controls.ValveButtons;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Dialogs.GateAdjustment;
using QuavoVik.Presentation.Dialogs.PressureSensor.SensorSetup;
using Xunit;
using EnumEditorViewModel = QuavoVik.Presentation.Controls.Wizards.EnumEditorViewModel;
using FloatEditorViewModel = QuavoVik.Presentation.Controls.Wizards.FloatEditorViewModel;

namespace QuavoVik.Tests.Main.Dialogs
{
    /// <summary>
    /// The parameter, status content, pressure and valve dialogs' jobs through their tree, list,
    /// editor and WPF-free view models, and the main window's valve buttons, down to the device
    /// stand-in's table.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class DialogJobTests : IDisposable
    {
        /// <summary>
        /// Parameter ids as the simulator stores them; GetValue, SetValue and SetState address its
        /// table by these.
        /// </summary>
        private const uint TargetPosition = 0x11020000;
        private const uint TargetPressure = 0x07020000;
        private const uint StatusMembers = 0x1E010102;
        private const uint ControlMode = 0x0F020000;
        private const uint PositionControlsVisible = 0x1E010401;
        private const uint PreAction = 0x1E010404;

        private readonly SimulatedDevice _simulator;
        private readonly IDevice _device;

        /// <summary>
        /// xUnit passes in the collection's fixture. The connection is made before any test body
        /// runs, and every call below goes through it.
        /// </summary>
        public DialogJobTests(DeviceFixture fixture)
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
        public void ParametersEditorSavesTheSelectedGroupsEdits()
        {
            var tree = new ParameterTreeViewModel();
            int selections = 0;
            // Counts SelectedItemChanged, so the test can show that CreateViewModels selects the
            // given group exactly once.
            tree.SelectedItemChanged += (sender, args) => selections++;
            IParameterTree parameterTree = _device.GetParameterTree();
            IParameterTreeItem group = parameterTree.GetChildren(null).Single(item => item.Name == "Position Control");
            tree.CreateViewModels(parameterTree, group);
            Assert.Equal(1, selections);
            Assert.True(tree.SelectedItem.IsSelected);
            // Descendants covers the whole tree. Integer Format is still found as a node but is
            // hidden.
            Assert.False(tree.Items.SelectMany(item => item.Descendants).Single(item => item.Name == "Integer Format").IsVisible);

            var editor = new ParameterEditorViewModel(_device, tree.SelectedItem.ParameterTreeItem, false, new EditorSettings(_device, false, false));
            // The editor holds only these two parameters of the selected group, in this order.
            Assert.Equal(new[] { "Actual Position", "Target Position" }, editor.ParameterViewModels.Select(item => item.Name));
            var target = (Presentation.Controls.ParameterEditor.FloatEditorViewModel)editor.ParameterViewModels.Last();
            target.Value = 150;
            Assert.True(editor.SaveCommand.CanExecute(null));
            editor.SaveCommand.Execute(null);

            // The edit of 150 is stored as 100, because the editor clamps an edit into the
            // parameter's limits before saving. HasChanged clears once the save has written the
            // value.
            Assert.Equal(100f, _simulator.GetValue(TargetPosition));
            Assert.False(editor.HasChanged);

            // A parameter for the main window only shows in the tree with show-all.
            _simulator.SetState(TargetPosition, (int)ParameterState.VisibleMainWindowOnly);
            // The changed state reaches the device model only through
            // CheckForParameterStatusUpdates, so that call comes before UpdateStatus re-evaluates
            // visibility. The argument of UpdateStatus is show-all.
            _device.CheckForParameterStatusUpdates();
            ParameterTreeItemViewModel node = tree.SelectedItem.Children.Last();
            tree.UpdateStatus(false);
            Assert.False(node.IsVisible);
            tree.UpdateStatus(true);
            Assert.True(node.IsVisible);
            // Set back because the simulator outlives this test.
            _simulator.SetState(TargetPosition, (int)ParameterState.VisibleAll);
        }

        [Fact]
        public void ParametersEditorSavesAGroupStartingWithAnArrayAndNothingForAnEmptyOne()
        {
            IParameterTree parameterTree = _device.GetParameterTree();
            // Walks a path of names from the root, a null parent, down one level per name. A
            // missing or repeated name makes Single throw.
            Func<string[], IParameterTreeItem> group = names => names.Aggregate((IParameterTreeItem)null, (parent, name) => parameterTree.GetChildren(parent).Single(item => item.Name == name));
            var settings = new EditorSettings(_device, false, false);
            // With its Visible entry hidden, the Position Controls group starts with its two arrays.
            _simulator.SetState(PositionControlsVisible, (int)ParameterState.NotVisible);
            _device.CheckForParameterStatusUpdates();
            var editor = new ParameterEditorViewModel(_device, group(new[] { "Display", "Elements", "Position Controls" }), false, settings);
            // Reset right after the editor is built, since only construction needed the hidden
            // state.
            _simulator.SetState(PositionControlsVisible, (int)ParameterState.VisibleAll);
            // An array parameter appears as a tree item with the text <Array>, not as an editor
            // with a value.
            Assert.Equal("<Array>", ((TreeItemViewModel)editor.ParameterViewModels.First()).Text);
            var preAction = (Presentation.Controls.ParameterEditor.EnumEditorViewModel)editor.ParameterViewModels.Last();
            preAction.SelectedItem = preAction.Items.Last();
            // As the Return key does.
            editor.SaveCommand.Execute(null);
            // Choosing the last enum entry writes true. The value is set back to false for the
            // other tests.
            Assert.Equal(true, _simulator.GetValue(PreAction));
            _simulator.SetValue(PreAction, false);

            // Both number formats are hidden, so the Number group has no editors.
            var empty = new ParameterEditorViewModel(_device, group(new[] { "Parameter", "String Format", "Number" }), false, settings);
            Assert.Empty(empty.ParameterViewModels);
            // Saving a group that has no editors must finish without throwing.
            empty.SaveCommand.Execute(null);
        }

        [Fact]
        public void StatusContentWritesTheMemberSlots()
        {
            IDisplayElement status = _device.GetDisplayElement(DisplayElementType.ValveStatus);
            // The list starts from the status element's current members.
            var list = new ParameterListViewModel(_device, status.Parameters);
            // As the Status Content dialog does on every change of the list.
            list.ListChanged += (sender, args) => _device.WriteMemberIdValues(DisplayElementType.ValveStatus, list.ParameterList);

            list.AddParameter(_device.GetParameterFromId(TargetPosition));
            // The added id lands in member slot 3 of StatusMembers, and the display element's
            // parameter list follows it by name.
            Assert.Equal(TargetPosition, _simulator.GetValue(StatusMembers, 3));
            Assert.Equal("Target Position", status.Parameters[3].Name);

            // Removing the entry added above writes slot 3 back as 0, while the list still holds
            // four entries.
            list.RemoveCommand.Execute(null);
            Assert.Equal(0u, _simulator.GetValue(StatusMembers, 3));
            Assert.Equal(4, list.ParameterList.Count());
        }

        [Fact]
        public void ValveButtonWritesItsControlModeValue()
        {
            var buttons = new ValveButtonsViewModel(_device);
            // As the main window's Close button does.
            buttons.ButtonCommand.Execute(buttons.Buttons.Single(button => button.Name == "Close"));
            // Close writes control mode 3, and the simulator is then set back to 2.
            Assert.Equal((byte)3, _simulator.GetValue(ControlMode));
            _simulator.SetValue(ControlMode, 2);
        }

        [Fact]
        public void WizardEditorsWriteEachEditInTheDeviceUnit()
        {
            // The unit parameter is read first so the editor can show its current unit, mbar.
            IParameter unit = _device.GetParameterFromId(0x1E040201);
            _device.Read(unit);
            var editor = (FloatEditorViewModel)WizardEditorViewModel.Create(_device.GetParameterFromId(TargetPressure), unit, 200, 150);
            // As the pressure dialogs do for each of their editors.
            editor.ValueChanged += (sender, args) => ((WizardEditorViewModel)sender).Write(_device);
            Assert.Equal("mbar", editor.Unit);

            editor.Text = "250";
            Assert.Equal(250f, _simulator.GetValue(TargetPressure));
            Assert.False(editor.HasChanged);
            // Text that is not a number is refused, and the last accepted text comes back.
            editor.Text = "no number";
            Assert.Equal("250", editor.Text);
        }

        [Fact]
        public void ExportNamesTheFileAfterTheSerialNumberAndListsEveryParameter()
        {
            // GetDefaultFileName puts the serial number and an underscore in front of the name,
            // giving SIM-0001_Parameters.csv for this device.
            string path = Path.Combine(Path.GetTempPath(), FileDialog.GetDefaultFileName("Parameters.csv", _device.GetSerialNumber()));
            // The type the Parameter Features dialog exports with.
            new ParameterInformation(ParameterInformationType.Full).Write(_device, path);
            string[] lines = File.ReadAllLines(path);
            // The file is deleted before any assertion, so a failed assertion leaves no temporary
            // file behind.
            File.Delete(path);

            Assert.EndsWith("SIM-0001_Parameters.csv", path);
            // The column header is on the second line. Each row starts with the name, then the
            // dotted path through the tree.
            Assert.StartsWith("Name;Full Name;DataType;Value;Min;Max;", lines[1]);
            Assert.Contains(lines, line => line.StartsWith("Target Position;Position Control.Target Position;"));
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
            // Writing the unit is a separate step that uses the selected unit's value; choosing
            // User specific writes 1.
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

            // With Write wired to ValueChanged, the selection alone writes sensor 2's value, which
            // is 2.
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
            // The pressure unit parameter gives the limit editor its unit text.
            pressureLimit.SetUnitParameter(learn.PressureUnit, null);
            Assert.Equal("mbar", pressureLimit.Unit);
            Assert.Equal("Idle", learn.Status.DisplayValue);
            // No warning bits are set, so no bitmap strings are produced.
            Assert.Empty(learn.WarningInfo.GetBitmapStrings());
            // The gas flow recommendation's valve editors.
            Assert.Equal("Series 653", new EnumEditorViewModel(learn.ValveSeries, 210, 150).SelectedItem.Name);
            Assert.Equal("DN100", new EnumEditorViewModel(learn.NominalDiameter, 210, 150).SelectedItem.Name);

            // Starting the learn is a plain boolean write to StartLearn.
            _device.Write(learn.StartLearn, new ParameterValue(true));
            Assert.Equal(true, _simulator.GetValue(0x07501000));
        }

        [Fact]
        public void GateAdjustmentIsOfferedAndCalculatesOnTheValvesDiameter()
        {
            // Collects the menu names one level below the top items; both dialogs must be offered
            // for this valve.
            string[] menu = new Navigation(_device, null).Items.SelectMany(item => item.Children).Select(item => item.Name).ToArray();
            Assert.Contains("Adaptive Learn", menu);
            Assert.Contains("Gate Adjustment", menu);

            IGateAdjustmentParameters gate = _device.GetGateAdjustmentParameters();
            Assert.True(gate.IsHomingStatusCompletedSuccessfully());
            Assert.False(gate.IsIsolationStateIsolated());
            // As the dialog reads the diameter from its display text.
            var calculation = new GateAdjustmentCalculation(int.Parse(gate.NominalDiameter.DisplayValue.Substring(2)));
            Assert.Equal(51.5, calculation.DefaultMeasuredDistance);
            // The minimum measured distance for the valve's home offset is compared to 3 decimal
            // places.
            Assert.Equal(50, calculation.CalculateMeasuredDistanceMin(gate.HomeOffset.Value.ToDouble()), 3);
        }

        [Fact]
        public void PressureControlEditorsFollowTheControllers()
        {
            IPressureControllerParameters controllers = _device.GetPressureControllerParameters();
            // Create picks the editor type from the parameter: an enum editor for the learn data
            // selection, a float editor with a unit for the slope.
            var learnData = (EnumEditorViewModel)WizardEditorViewModel.Create(controllers.Controller2.LearnDataSelection, controllers.Controller2.Unit, 200, 150);
            Assert.Equal("Bank 2", learnData.SelectedItem.Name);
            Assert.Equal("mbar", ((FloatEditorViewModel)WizardEditorViewModel.Create(controllers.Controller4.Slope, controllers.Controller4.Unit, 200, 150)).Unit);

            var selector = new EnumEditorViewModel(controllers.ControllerSelector, 200, 150);
            selector.ValueChanged += (sender, args) => ((WizardEditorViewModel)sender).Write(_device);
            // The ValueChanged handler writes the last selector entry, 4, as soon as it is
            // selected.
            selector.SelectedItem = selector.Items.Last();
            Assert.Equal((byte)4, _simulator.GetValue(0x07100000));
        }

        [Fact]
        public void LearnDataFromTheValveIsDecoded()
        {
            // As Adaptive Learn Data's "Load from valve" does, for bank 1.
            LearnData learnData = _device.ReadLearnData();
            // Bank 1's raw data is decoded. Pressures need the learn data's scaling factor, while
            // positions need none.
            var bank = new LearnBankDataModel(learnData.LearnBanks[0].Name, learnData.LearnBanks[0].Data.Value);
            double[] pressures = bank.GetPressureValues(learnData.ScalingFactor);
            double[] positions = bank.GetPositionValues();

            Assert.Equal("Available", bank.Status);
            Assert.Equal(60, pressures.Length);
            Assert.Equal(new[] { 0.0, 100.0 }, new[] { positions.First(), Math.Round(positions.Last(), 4) });
            Assert.Equal(1000, pressures[0]);
            // Zip pairs each pressure with the next one, so the 60 points must fall strictly from
            // 1000.
            Assert.True(pressures.Zip(pressures.Skip(1)).All(pair => pair.First > pair.Second));
            // The bank's time constant times the pressure full scale must equal 0.5 to 4 decimal
            // places.
            Assert.Equal(0.5f, bank.TimeConstant * learnData.PressureFullScale, 4);
        }
    }
}

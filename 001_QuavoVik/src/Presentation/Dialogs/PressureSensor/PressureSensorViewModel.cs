/*
 * Shows a device's pressure sensor parameters as editor view models for two sensors, zero
 * adjustment and crossover settings. When any editor raises ValueChanged, that editor's value is
 * written to the device at once and the device is asked to check for parameter status updates.
 * Each device ParameterChanged event refreshes the state of every editor. A one-second
 * DispatcherTimer rereads the pressure sensor parameters and refreshes every editor's value. Save
 * writes only editors flagged HasChanged, and closing the dialog offers to do so when any are
 * flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.Dialogs.PressureSensor.SensorSetup;
using QuavoVik.Presentation.Helpers;
using System.Windows;
using System.Windows.Threading;

namespace QuavoVik.Presentation.Dialogs.PressureSensor
{
    class PressureSensorViewModel : LocalRemoteBaseViewModel
    {
        readonly IDevice _device;

        private readonly List<WizardEditorViewModel> _viewModels;
        /// <summary>
        /// Created in the constructor and started by InitializeTimer; OnDispose stops it and
        /// removes its Tick handler.
        /// </summary>
        private readonly DispatcherTimer _timer;

        public SensorSetupViewModel Sensor1 { get; private set; }

        public SensorSetupViewModel Sensor2 { get; private set; }

        public EnumEditorViewModel ZeroAdjustSensorSelection { get; private set; }

        public FloatEditorViewModel ZeroAdjustTargetPressure { get; private set; }

        public ButtonEditorViewModel ZeroAdjustExecute { get; private set; }

        public EnumEditorViewModel CrossoverMode { get; private set; }

        public FloatEditorViewModel CrossoverThresholdHigh { get; private set; }

        public FloatEditorViewModel CrossoverThresholdLow { get; private set; }

        public FloatEditorViewModel CrossoverDelay { get; private set; }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// Builds a new array on each call, holding the seven dialog-level editors; the per-sensor
        /// editors come from Sensor1.ViewModels and Sensor2.ViewModels instead.
        /// </summary>
        private IEnumerable<WizardEditorViewModel> ViewModels
        {
            get
            {
                return new WizardEditorViewModel[] { ZeroAdjustSensorSelection, ZeroAdjustTargetPressure, ZeroAdjustExecute, CrossoverMode, CrossoverThresholdHigh, CrossoverThresholdLow, CrossoverDelay, };
            }
        }

        public PressureSensorViewModel(IDevice device)
            : base(device, "Pressure Sensor")
        {
            _device = device;
            _device.ParameterChanged += Device_OnParameterChanged;

            // This single read supplies the parameter object each editor is built on, and its Unit
            // is shared by both sensors and the target pressure.
            var pressureSensorParameters = _device.GetPressureSensorParameters();

            AddHelpToolBarButton(HelpTopic.PressureSensor);

            Sensor1 = new SensorSetupViewModel(1, pressureSensorParameters.Sensor1, pressureSensorParameters.Unit);
            Sensor2 = new SensorSetupViewModel(2, pressureSensorParameters.Sensor2, pressureSensorParameters.Unit);

            ZeroAdjustSensorSelection = new EnumEditorViewModel(pressureSensorParameters.ZeroAdjustSensorSelection, 200, 150);
            ZeroAdjustTargetPressure = new FloatEditorViewModel(pressureSensorParameters.ZeroAdjustTargetPressure, 200, 150);
            ZeroAdjustTargetPressure.SetUnitParameter(pressureSensorParameters.Unit);
            ZeroAdjustExecute = new ButtonEditorViewModel(pressureSensorParameters.ZeroAdjustExecute, 1);

            CrossoverMode = new EnumEditorViewModel(pressureSensorParameters.CrossoverMode, 200, 150);
            CrossoverThresholdHigh = new FloatEditorViewModel(pressureSensorParameters.CrossoverThresholdHigh, 200, 150);
            CrossoverThresholdLow = new FloatEditorViewModel(pressureSensorParameters.CrossoverThresholdLow, 200, 150);
            // The crossover delay shows a fixed "s" unit rather than following the pressure unit
            // parameter.
            CrossoverDelay = new FloatEditorViewModel(pressureSensorParameters.CrossoverDelay, 200, 150) { Unit = "s" };

            // Holds sensor 1, sensor 2, then the dialog-level editors; every refresh, save check
            // and save prompt iterates this one list.
            _viewModels = new List<WizardEditorViewModel>();
            _viewModels.AddRange(Sensor1.ViewModels);
            _viewModels.AddRange(Sensor2.ViewModels);
            _viewModels.AddRange(ViewModels);

            // Handlers are attached only after all editors exist, so the combined list is complete
            // before any write can happen.
            foreach (var viewModel in _viewModels)
                viewModel.ValueChanged += Parameter_OnValueChanged;

            _timer = new DispatcherTimer();
            InitializeTimer();

            SerialNumber = device.GetSerialNumber();
        }

        /// <summary>
        /// The device's event holds a reference to this handler, so it is detached here along with
        /// stopping the timer.
        /// </summary>
        protected override void OnDispose()
        {
            _device.ParameterChanged -= Device_OnParameterChanged;
            _timer.Stop();
            _timer.Tick -= Timer_OnTick;
            base.OnDispose();
        }

        /// <summary>
        /// The event arguments are ignored, so any parameter change refreshes the state of all
        /// editors.
        /// </summary>
        private void Device_OnParameterChanged(object sender, ParameterChangedEventArgs args)
        {
            foreach (var viewModel in _viewModels)
                viewModel.UpdateState();
        }

        /// <summary>
        /// Only editors from _viewModels are subscribed, so the sender is always a
        /// WizardEditorViewModel and a change is written without waiting for Save.
        /// </summary>
        private void Parameter_OnValueChanged(object sender, EventArgs args)
        {
            ((WizardEditorViewModel)sender).Write(_device);
            _device.CheckForParameterStatusUpdates();
        }

        private void InitializeTimer()
        {
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += Timer_OnTick;
            _timer.Start();
        }

        /// <summary>
        /// The returned parameters are discarded; each tick requests the parameters from the device
        /// first and then calls UpdateValue on every editor.
        /// </summary>
        private void Timer_OnTick(object sender, EventArgs args)
        {
            _device.GetPressureSensorParameters();
            foreach (var model in _viewModels)
                model.UpdateValue();
        }

        #region Save

        private ICommand _saveCommand;

        /// <summary>
        /// Created once on first access; CanSave enables it only while at least one editor reports
        /// HasChanged.
        /// </summary>
        public ICommand SaveCommand { get { return _saveCommand = _saveCommand ?? new BaseCommand(action => Save(), canSave => CanSave()); } }

        private void Save()
        {
            foreach (var viewModel in _viewModels.Where(item => item.HasChanged))
                viewModel.Write(_device);
        }

        private bool CanSave()
        {
            return _viewModels.Any(item => item.HasChanged);
        }

        #endregion Save

        /// <summary>
        /// The arguments are not used, so closing is never cancelled; answering No leaves changed
        /// values unsaved.
        /// </summary>
        public override void OnClosing(CancelEventArgs args)
        {
            PromptSaveParameterChanges();
        }

        private void PromptSaveParameterChanges()
        {
            if (_viewModels.Any(item => item.HasChanged)
                && MessageBox.Show("Do you want to save the parameter changes?", "CPA", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                Save();
        }
    }
}

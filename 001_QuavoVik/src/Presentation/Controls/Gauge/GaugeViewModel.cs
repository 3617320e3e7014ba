using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using QuavoVik.Business.ValveControl;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.Gauge
{
    /// <summary>
    /// Gauge of one valve control (position or pressure): the current value within the target's
    /// limits, the target to set, and preset buttons whose values can be edited and stored in the
    /// valve.
    /// </summary>
    internal class GaugeViewModel : BaseViewModel
    {
        private readonly IValveControl _valveControl;
        private IList<GaugePresetViewModel> _presets;
        private bool _isEnabled;
        private ICommand _presetCommand;
        private ICommand _savePresetsCommand;

        public GaugeViewModel(IValveControl valveControl, Color color)
        {
            _valveControl = valveControl;
            Brush = new SolidColorBrush(color);
            _valveControl.CurrentValueChanged += ValveControl_OnCurrentValueChanged;
            _valveControl.TargetValueChanged += ValveControl_OnTargetValueChanged;
            _valveControl.UnitChanged += ValveControl_OnUnitChanged;
            ReadPresets();
        }

        public Brush Brush { get; private set; }

        public string Name
        {
            get { return _valveControl.CurrentParameterName; }
        }

        public double CurrentValue
        {
            get { return _valveControl.CurrentValue; }
        }

        /// <summary>
        /// Setting it writes the target to the valve.
        /// </summary>
        public double TargetValue
        {
            get { return _valveControl.TargetValue; }
            set { _valveControl.TargetValue = value; }
        }

        public double MinValue
        {
            get { return _valveControl.MinValue; }
        }

        public double MaxValue
        {
            get { return _valveControl.MaxValue; }
        }

        public string Unit
        {
            get { return _valveControl.Unit; }
        }

        public IEnumerable<GaugePresetViewModel> Presets
        {
            get { return _presets; }
        }

        /// <summary>
        /// The command parameter is the preset value, which becomes the target.
        /// </summary>
        public ICommand PresetCommand
        {
            get { return _presetCommand = _presetCommand ?? new BaseCommand(presetValue => TargetValue = (double)presetValue); }
        }

        /// <summary>
        /// Stores the edited preset values in the valve.
        /// </summary>
        public ICommand SavePresetsCommand
        {
            get { return _savePresetsCommand = _savePresetsCommand ?? new BaseCommand(obj => _valveControl.SetButtonValues(_presets.Select(item => item.Value).ToList())); }
        }

        /// <summary>
        /// The target and the presets can be set only in Local mode.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        private void ReadPresets()
        {
            _presets = _valveControl.GetButtonValues().Select(value => new GaugePresetViewModel { Value = value }).ToList();
            OnPropertyChanged(() => Presets);
        }

        private void ValveControl_OnCurrentValueChanged(object sender, EventArgs args)
        {
            OnPropertyChanged(() => CurrentValue);
        }

        private void ValveControl_OnTargetValueChanged(object sender, EventArgs args)
        {
            OnPropertyChanged(() => TargetValue);
        }

        /// <summary>
        /// Raised after the valve's limits or attributes changed, which may bring new parameters,
        /// limits, unit and presets.
        /// </summary>
        private void ValveControl_OnUnitChanged(object sender, EventArgs args)
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => MinValue);
            OnPropertyChanged(() => MaxValue);
            OnPropertyChanged(() => Unit);
            OnPropertyChanged(() => CurrentValue);
            OnPropertyChanged(() => TargetValue);
            ReadPresets();
        }
    }

    /// <summary>
    /// One preset value of a gauge.
    /// </summary>
    internal class GaugePresetViewModel
    {
        public double Value { get; set; }
    }
}

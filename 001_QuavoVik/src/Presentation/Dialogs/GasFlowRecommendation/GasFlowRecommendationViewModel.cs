using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Windows.Controls;
using QuavoVik.Business.AdaptiveLearn;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Dialogs.GasFlowRecommendation
{
    /// <summary>  
    /// Gas flow recommendation dialog: provides valve data parameters, the recommended
    /// gas flow and a working point table with calculated conductances.
    /// </summary>
    internal class GasFlowRecommendationViewModel : DialogViewModel
    {
        #region fields
        private string _pressureUnit;
        private readonly IDevice _device;
        private readonly List<WizardEditorViewModel> _viewModels;
        private readonly WorkingPointTableViewModel _workingPointTable;
        private readonly IAdaptiveLearnParameters _adaptiveLearnParameters;
        private readonly DispatcherTimer _timer;
        private const int TextWidth = 210;
        #endregion

        #region construction and destruction
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="device"></param>
        public GasFlowRecommendationViewModel(IDevice device)
            : base("Gas Flow Recommendation")
        {
            _device = device;

            // This parameter set is fetched once and kept. The editors, the table limits and the
            // minimum conductance checks all read from it.
            _adaptiveLearnParameters = _device.GetAdaptiveLearnParameters();

            ValveSeries = new EnumEditorViewModel(_adaptiveLearnParameters.ValveSeries, TextWidth, 150);
            ValveVariant = new EnumEditorViewModel(_adaptiveLearnParameters.ValveVariant, TextWidth, 150);
            NominalDiameter = new EnumEditorViewModel(_adaptiveLearnParameters.NominalDiameter, TextWidth, 150);
            MinConductance = new FloatEditorViewModel(_adaptiveLearnParameters.MinConductance, TextWidth, 150) { AlwaysShow = true, ShowEditCheckBox = true };
            RecommendedGasFlow = new FloatEditorViewModel(_adaptiveLearnParameters.RecommendedGasFlow, 100, 150) { AlwaysShow = true, HideName = true, FormatString = "F3" };

            _workingPointTable = new WorkingPointTableViewModel(_adaptiveLearnParameters.PressureScalingFactor, _adaptiveLearnParameters.PressureLimit);
            // The table must be loaded before the recommended gas flow takes its unit and
            // conversion factor from SelectedFlowUnit below.
            _workingPointTable.Load();

            // Set unit of recommended gas flow
            RecommendedGasFlow.Unit = _workingPointTable.SelectedFlowUnit.Name;
            RecommendedGasFlow.UnitConversionFactor = _workingPointTable.SelectedFlowUnit.ConversionFactor;
            // init viewModels list for easy handling
            _viewModels = new List<WizardEditorViewModel>();
            // RecommendedGasFlow is in this list too, so it is written on change, refreshed on
            // every tick and considered by Save.
            _viewModels.AddRange(new WizardEditorViewModel[] {
                ValveSeries,
                ValveVariant,
                NominalDiameter,
                MinConductance,
                RecommendedGasFlow
            });

            foreach (var item in _viewModels)
            {
                // Each edit is written to the device straight away, independent of the Save
                // command.
                item.ValueChanged += Parameter_OnValueChanged;
            }

            _timer = new DispatcherTimer();
            // The timer starts polling here, still inside the constructor. The first tick comes
            // one second later on the dispatcher thread.
            InitializeTimer();
            // The unit is cached so that each tick can detect a change on the device and rescale
            // the table.
            _pressureUnit = _adaptiveLearnParameters.PressureUnit.DisplayValue;

            SerialNumber = _device.GetSerialNumber();
        }

        protected override void OnDispose()
        {
            // A running DispatcherTimer stays referenced by its dispatcher. Stopping it and
            // detaching the handler ends device polling after dispose.
            _timer.Stop();
            _timer.Tick -= Timer_OnTick;

            base.OnDispose();
        }

        public override void OnClosing(System.ComponentModel.CancelEventArgs args)
        {
            // The table is saved on every close, and closing is never cancelled here.
            _workingPointTable.Save();
        }
        #endregion

        #region properties

        /// <summary>
        /// Provides editor ViewModel for "ValveSeries" parameter.
        /// </summary>
        public EnumEditorViewModel ValveSeries { get; private set; }

        /// <summary>
        /// Provides editor ViewModel for "ValveVariant" parameter.
        /// </summary>
        public EnumEditorViewModel ValveVariant { get; private set; }

        /// <summary>
        /// Provides editor ViewModel for "NominalDiameter" parameter.
        /// </summary>
        public EnumEditorViewModel NominalDiameter { get; private set; }

        /// <summary>
        /// Provides editor ViewModel for "MinConductance" parameter.
        /// </summary>
        public FloatEditorViewModel MinConductance { get; private set; }

        /// <summary>
        /// Provides editor ViewModel for "RecommendedGasFlow" parameter.
        /// </summary>
        public FloatEditorViewModel RecommendedGasFlow { get; private set; }

        /// <summary>
        /// Provides delete command for DataGrid row deletion.
        /// must be set by view because it holds two implementation depending on data grid source.
        /// </summary>
        public ICommand DeleteRowCommand { get; set; }

        /// <summary>
        /// Provides selectedIndex of DataGrid when context menu appears.
        /// </summary>
        public int SelectedIndex { get; set; }

        public IEnumerable<FlowUnit> FlowUnits => _workingPointTable.FlowUnits;

        /// <summary>
        /// Gets or sets selected flow unit
        /// </summary>
        public FlowUnit SelectedFlowUnit
        {
            get => _workingPointTable.SelectedFlowUnit;
            set
            {
                _workingPointTable.SelectedFlowUnit = value;
                // Unit and conversion factor follow the table's unit, so the recommended gas flow
                // uses the same unit as the gas flow column. A null value throws here.
                RecommendedGasFlow.UnitConversionFactor = value.ConversionFactor;
                RecommendedGasFlow.Unit = value.Name;
                // The heading text formats SelectedFlowUnit, so it is raised together with it.
                OnPropertyChanged(() => GasflowHeadingText);
                OnPropertyChanged(() => SelectedFlowUnit);
            }
        }

        /// <summary>
        /// Gets whole list of working points in table.
        /// </summary>
        public IEnumerable<WorkingPointViewModel> WorkingPoints => _workingPointTable.WorkingPoints;

        /// <summary>
        /// Gets header text of pressure column inlcuding pressure unit
        /// </summary>
        public string PressureHeadingText => $"Pressure [{_pressureUnit}]";

        /// <summary>
        /// Gets header text of gas flow column.
        /// </summary>
        public string GasflowHeadingText => $"Gas Flow [{_workingPointTable.SelectedFlowUnit}]";

        /// <summary>
        /// Gets header text of conductance column.
        /// </summary>
        public string ConductanceHeadingText => "Conductance [l/s]";

        /// <summary>
        /// Gets serial number of current device
        /// </summary>
        public string SerialNumber { get; }
        #endregion

        #region private helpers
        /// <summary>
        /// Called when value of a wizard editor has been changed.
        /// </summary>
        private void Parameter_OnValueChanged(object sender, EventArgs args)
        {
            ((WizardEditorViewModel)sender).Write(_device);
        }

        /// <summary>
        /// Initializes and starts periodic timers.
        /// </summary>
        private void InitializeTimer()
        {
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += Timer_OnTick;
            _timer.Start();
        }

        /// <summary>
        /// Called when periodic timer has elapsed.
        /// </summary>
        private void Timer_OnTick(object sender, EventArgs args)
        {
            // This freshly fetched set supplies only the pressure unit and scaling factor used
            // below.
            var parameters = _device.GetAdaptiveLearnParameters();

            foreach (var item in _viewModels)
            {
                // Re-reads each editor so that values changed on the device show up.
                item.UpdateValue();
            }

            // Update table header pressure unit
            if (_pressureUnit != parameters.PressureUnit.DisplayValue)
            {
                // On a unit change, the header is raised and the table is rescaled with the new
                // scaling factor.
                _pressureUnit = parameters.PressureUnit.DisplayValue;
                OnPropertyChanged(() => PressureHeadingText);
                _workingPointTable.RefreshPressureUnit(parameters.PressureScalingFactor);
            }

            // The visibility depends on table rows and the device minimum conductance. Neither
            // raises a change for it, so it is raised on every tick.
            OnPropertyChanged(() => WorkingPointTableWarningVisibility);
            // The table minimum is written to the device before the table is refreshed below.
            UpdateWorkingPointTableMinConductance();
           
            _workingPointTable.Refresh(_adaptiveLearnParameters.MinConductance.Value.ToDouble());
        }

        /// <summary>
        /// Checks the smallest conductance inside the working point table
        /// and write it to wpt.
        /// </summary>
        private void UpdateWorkingPointTableMinConductance()
        {
            // Rows without a conductance are skipped, and an empty result becomes 0. Example:
            // null, 12.5 and 8.0 give 8.0.
            double? minConductance = null;
            foreach (var item in WorkingPoints)
            {
                if (!item.Conductance.HasValue)
                {
                    continue;
                }

                if (minConductance is null || item.Conductance.Value < minConductance.Value)
                {
                    minConductance = item.Conductance.Value;
                }
            }

            if (!minConductance.HasValue)
            {
                minConductance = 0;
            }

            // Writes only when the difference exceeds 0.00001, so an unchanged value is not
            // written to the device every second.
            if (Math.Abs(_adaptiveLearnParameters.MinConductanceWpt.Value.ToDouble() - minConductance.Value) > 0.00001)
            {
                _device.Write(_adaptiveLearnParameters.MinConductanceWpt, new ParameterValue(minConductance.Value));
            }
        }

        #region commands
        /// <summary>
        /// Gets visibility of text line indicating the working point table conductance warning.
        /// </summary>
        public Visibility WorkingPointTableWarningVisibility
        {
            get
            {
                var minConductance = _adaptiveLearnParameters.MinConductance.Value.ToDouble();
                // Rows with zero or negative pressure or flow are ignored. A null conductance
                // compares false, so it never triggers the warning.
                if (WorkingPoints.Any(item => (item.Pressure > 0) && (item.Gasflow > 0) && (item.Conductance < minConductance)))
                {
                    return Visibility.Visible;
                }

                // Hidden rather than Collapsed keeps the line's layout space.
                return Visibility.Hidden;
            }
        }

        private ICommand _clearTableCommand;
        /// <summary>
        /// Gets command used to clear working point table.
        /// </summary>
        public ICommand ClearTableCommand
        {
            get
            {
                if (_clearTableCommand == null)
                {
                    _clearTableCommand = new BaseCommand(ClearTable, (canExecute) => { return true; });
                }
                return _clearTableCommand;
            }
        }

        private void ClearTable(object args)
        {
            _workingPointTable.Clear();
        }

        private ICommand _insertRowCommand;
        public ICommand InsertRowCommand
        {
            get
            {
                if (_insertRowCommand == null)
                {
                    _insertRowCommand = new BaseCommand(InsertRow, (canExecute) => { return true; });
                }
                return _insertRowCommand;
            }
        }

        private void InsertRow(object args)
        {
            // Inserts at the index recorded when the context menu opened.
            _workingPointTable.InsertRow(SelectedIndex);
        }

        private ICommand _saveCommand;
        /// <summary>
        /// Gets command used to save edited infos.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new BaseCommand((action) => { Save(); },
                              (canSave) => { return CanSave(); });
                }
                return _saveCommand;
            }
        }

        private void Save()
        {
            // Only editors with pending changes are written. Edits are already written on
            // ValueChanged as well.
            var viewModels = _viewModels.Where((item) => { return item.HasChanged; }).ToList();
            foreach (var item in viewModels)
            {
                item.Write(_device);
            }
        }

        private bool CanSave()
        {
            // Save is enabled only while at least one editor reports a change.
            return _viewModels.Any((item) => { return item.HasChanged; });
        }
        #endregion
        #endregion
    }
}

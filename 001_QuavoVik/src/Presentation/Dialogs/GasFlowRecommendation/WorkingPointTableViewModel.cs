/*
 * Holds the editable table of gas flow working points, shown in the selected flow unit and the
 * current pressure unit. It converts them to and from a WorkingPointTable in base units for
 * persistence. A shown pressure equals the stored value times the pressure scaling factor, and a
 * shown flow equals the stored value times the unit's conversion factor. Changing the flow unit or
 * the pressure factor rescales every row in place. Each row gets this object as its calculation,
 * which provides conductance and the pressure cap.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuavoVik.Business.AdaptiveLearn;
using QuavoVik.Communication.Parameters;
using QuavoVik.Data;

namespace QuavoVik.Presentation.Dialogs.GasFlowRecommendation
{
    internal class WorkingPointTableViewModel : IWorkingPointCalculation
    {
        private readonly ObservableCollection<WorkingPointViewModel> _workingPoints;
        private readonly FlowUnits _flowUnits;
        private readonly IParameter _pressureLimit;

        private FlowUnit _selectedFlowUnit;
        private double _pressureScalingFactor;

        public WorkingPointTableViewModel(
            double pressureScalingFactor,
            IParameter pressureLimit)
        {
            _workingPoints = new ObservableCollection<WorkingPointViewModel>();
            _workingPoints.CollectionChanged += WorkingPoints_OnCollectionChanged;
            _flowUnits = new FlowUnits();
            _pressureLimit = pressureLimit;
            // The flow unit is set while the collection is still empty, so the rescale in the
            // setter touches no rows, even though the old unit is null.
            SelectedFlowUnit = _flowUnits.Default;
            _pressureScalingFactor = pressureScalingFactor;
        }

        public IEnumerable<WorkingPointViewModel> WorkingPoints => _workingPoints;

        public FlowUnit SelectedFlowUnit
        {
            get { return _selectedFlowUnit; }
            set
            {
                var oldUnit = _selectedFlowUnit;
                _selectedFlowUnit = value;
                OnGasflowUnitChanged(oldUnit, _selectedFlowUnit);
            }
        }

        public IEnumerable<FlowUnit> FlowUnits => _flowUnits.Units;

        public void Clear()
        {
            _workingPoints.Clear();
        }

        public void Load()
        {
            var workingPointTable = AdaptiveLearnPersistence.Load();
            FromModel(workingPointTable);
        }

        public void Save()
        {
            AdaptiveLearnPersistence.Save(ToModel());
        }

        private void FromModel(WorkingPointTable workingPointTable)
        {
            // The unit is found before it is set, so rows present are never converted to no unit.
            FlowUnit flowUnit = _flowUnits.Units.FirstOrDefault(item => item.Name == workingPointTable.FlowUnit);
            if (flowUnit == null)
            {
                flowUnit = _flowUnits.Default;
            }
            // Rows from the table are appended and existing rows are kept. Setting the unit first
            // also rescales any rows already present.
            SelectedFlowUnit = flowUnit;

            foreach (var workingPoint in workingPointTable.WorkingPoints)
            {
                WorkingPointViewModel workingPointViewModel = new WorkingPointViewModel
                {
                    Pressure = workingPoint.Pressure * _pressureScalingFactor,
                    Gasflow = workingPoint.Gasflow * _selectedFlowUnit.ConversionFactor,
                    Calculation = this,
                };

                _workingPoints.Add(workingPointViewModel);
            }
        }

        private WorkingPointTable ToModel()
        {
            WorkingPointTable workingPointTable = new WorkingPointTable();

            workingPointTable.FlowUnit = SelectedFlowUnit.Name;

            foreach (var workingPoint in WorkingPoints)
            {
                // This is the inverse of FromModel: with a factor of 1000, a shown 500 is stored
                // as 0.5.
                var pressure = workingPoint.Pressure / _pressureScalingFactor;
                var gasflow = workingPoint.Gasflow / _selectedFlowUnit.ConversionFactor;
                workingPointTable.Add(pressure, gasflow);
            }

            return workingPointTable;
        }

        public double? CalculateConductance(WorkingPointViewModel workingPoint)
        {
            var conductance = default(double?);

            // Conductance is computed in base units, so the result does not depend on the units
            // currently shown.
            var pressure = workingPoint.Pressure / _pressureScalingFactor;
            var gasflow = workingPoint.Gasflow / SelectedFlowUnit.ConversionFactor;

            // Pressures within 1e-10 of zero give null instead of dividing by zero. Otherwise a
            // flow of 2.0 over a pressure of 0.5 gives 4.0.
            if (System.Math.Abs(pressure) > 1.0E-10)
            {
                conductance = gasflow / pressure;
            }

            return conductance;
        }

        public double CheckPressureLimits(double pressure)
        {
            // Values above 1.33 times the limit parameter are capped. For a limit of 100, an input
            // of 150 becomes 133 and 120 passes unchanged.
            var pressureLimit = 1.33 * _pressureLimit.Value.ToDouble();
            if (pressure > pressureLimit)
            {
                pressure = pressureLimit;
            }

            return pressure;
        }


        private void OnGasflowUnitChanged(FlowUnit oldUnit, FlowUnit newUnit)
        {
            foreach (var workingPointViewModel in _workingPoints)
            {
                // Each flow is converted back to base units, then into the new unit. With factors
                // 1 and 60, a flow of 2 becomes 120.
                workingPointViewModel.Gasflow = (workingPointViewModel.Gasflow / oldUnit.ConversionFactor) * newUnit.ConversionFactor;
            }
        }

        public void Refresh(double minConductance)
        {
            foreach (var workingPoint in _workingPoints)
            {
                // Each row's warning flag is recomputed against the given minimum, so earlier
                // warnings are cleared as well as set.
                workingPoint.ConductanceWarning = workingPoint.Conductance < minConductance;
            }
        }

        private void WorkingPoints_OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // Only Add events are handled. Rows added by InsertRow or by FromModel get this object
            // as their calculation here.
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach(WorkingPointViewModel workingPoint in args.NewItems)
                {
                    workingPoint.Calculation = this;
                }
            }
        }

        public void RefreshPressureUnit(double newScalingFactor)
        {
            var oldScalingFactor = _pressureScalingFactor;
            _pressureScalingFactor = newScalingFactor;
            foreach (var workingPoint in _workingPoints)
            {
                // The same base-unit round trip as the flow units: with old factor 1 and new
                // factor 1000, 0.5 becomes 500.
                workingPoint.Pressure = (workingPoint.Pressure / oldScalingFactor) * newScalingFactor;
            }
        }

        public void InsertRow(int index)
        {
            // A negative index appends, so -1 with 3 rows inserts at position 3. An index above
            // Count makes Insert throw ArgumentOutOfRangeException.
            _workingPoints.Insert(index < 0 ? _workingPoints.Count : index, new WorkingPointViewModel());
        }
    }
}

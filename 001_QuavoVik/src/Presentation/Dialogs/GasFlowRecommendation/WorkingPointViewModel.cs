/*
 * Holds one row of the working point table: a pressure and gas flow entered by the user and a
 * conductance derived from them by the attached calculation. Setting pressure, gas flow or the
 * calculation recomputes the conductance, and while no calculation is attached the conductance
 * keeps its last value, null at first.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using QuavoVik.Business;
using QuavoVik.Business.AdaptiveLearn;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.Dialogs;

namespace QuavoVik.Presentation.Dialogs.GasFlowRecommendation
{
    /// <summary>
    /// ViewModel for a working point location.
    /// </summary>
    internal class WorkingPointViewModel : ViewModels.BaseViewModel
    {
        private double _pressure;
        private double _gasflow;
        private double? _conductance;
        private bool _conductanceWarning;
        private IWorkingPointCalculation _calculation;

        /// <summary>
        /// Pressure value of current working point.
        /// </summary>
        public double Pressure
        {
            get => _pressure;
            set
            {
                if (Calculation != null)
                {
                    // With a calculation attached, the pressure is passed through its limit check
                    // first; a pressure set before the calculation is attached is not re-checked
                    // later.
                    _pressure = Calculation.CheckPressureLimits(value);
                }
                else
                {
                    _pressure = value;
                }

                OnPropertyChanged(() => Pressure);
                // Refresh runs after the change is raised, so the conductance follows the new
                // pressure.
                Refresh();
            }
        }

        /// <summary>
        /// Gas flow of current working point.
        /// </summary>
        public double Gasflow
        {
            get => _gasflow;
            set
            {
                _gasflow = value;
                OnPropertyChanged(() => Gasflow);
                Refresh();
            }
        }

        /// <summary>
        /// Conductance caluclated from P and Q
        /// </summary>
        public double? Conductance
        {
            get => _conductance;
            set
            {
                _conductance = value;
                OnPropertyChanged(() => Conductance);
            }
        }

        /// <summary>
        /// Only stored and raised here; nothing in this class sets it.
        /// </summary>
        public bool ConductanceWarning
        {
            get => _conductanceWarning;
            set
            {
                _conductanceWarning = value;
                OnPropertyChanged(() => ConductanceWarning);
            }
        }

        public IWorkingPointCalculation Calculation
        {
            get => _calculation;
            set
            {
                _calculation = value;
                // Attaching a calculation computes the conductance at once from the current
                // values.
                Refresh();
            }
        }

        private void Refresh()
        {
            if (Calculation != null)
            {
                Conductance = Calculation.CalculateConductance(this);
            }
        }
    }
}

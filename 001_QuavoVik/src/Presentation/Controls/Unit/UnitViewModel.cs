/*
 * Shows one IScaleParameters group: the unit choices from its Unit parameter, the current unit
 * found among them, and float editors for the user-specific minimum and maximum. Changing
 * SelectedUnit also raises IsUserSpecific, so the view can show or hide the range editors as the
 * unit changes.
 */
using System.Collections.Generic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.Unit
{
    /// <summary>
    /// One scale slot: its unit and, for the user-specific unit, the range. Nothing is written
    /// here; the dialog writes on OK.
    /// </summary>
    internal class UnitViewModel : BaseViewModel
    {
        private ParameterEnumValue _selectedUnit;

        public UnitViewModel(IScaleParameters scaleParameters)
        {
            ScaleParameters = scaleParameters;
            // Uses the wizard enum helpers, so a unit parameter with no enum values would offer
            // False and True.
            Units = EnumEditorViewModel.GetItems(scaleParameters.Unit);
            // GetItem returns null when the current value matches no unit; IsUserSpecific is then
            // false.
            _selectedUnit = EnumEditorViewModel.GetItem(Units, scaleParameters.Unit.Value);
            UserSpecificMin = new FloatEditorViewModel(scaleParameters.UserSpecificMin, 100, 100);
            UserSpecificMax = new FloatEditorViewModel(scaleParameters.UserSpecificMax, 100, 100);
        }

        public IScaleParameters ScaleParameters { get; private set; }

        public string Name
        {
            get { return ScaleParameters.GroupName; }
        }

        public IEnumerable<ParameterEnumValue> Units { get; private set; }

        public ParameterEnumValue SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                _selectedUnit = value;
                OnPropertyChanged(() => SelectedUnit);
                OnPropertyChanged(() => IsUserSpecific);
            }
        }

        public bool IsUserSpecific
        {
            // The check asks the scale parameters by unit name, so it follows the selection before
            // anything is written.
            get { return _selectedUnit != null && ScaleParameters.IsUserSpecific(_selectedUnit.Name); }
        }

        public FloatEditorViewModel UserSpecificMin { get; private set; }

        public FloatEditorViewModel UserSpecificMax { get; private set; }
    }
}

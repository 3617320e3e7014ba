/*
 * Reads scale parameters for unit slots 1 to 5 from the device and wraps each active slot in a
 * UnitViewModel. The five UnitN properties expose the active slots by their position in the list.
 * The OK command writes each unit's chosen unit, and its user-specific minimum and maximum where
 * the chosen unit is user-specific, back to the device and then closes. The close command closes
 * without writing anything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.Unit;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.CpaScaling
{
    internal class CpaScalingViewModel : DialogViewModel
    {
        /// <summary>
        /// Read once in the constructor, after the unit view models are created.
        /// </summary>
        public string SerialNumber { get; private set; }

        private readonly IDevice _device;

        /// <summary>
        /// Number of slots that are queried, numbered from 1, and the number of UnitN properties.
        /// </summary>
        const int UnitsCount = 5;
        private readonly List<UnitViewModel> _units;

        #region Constructor

        public CpaScalingViewModel(IDevice device)
            : base("CPA Scaling")
        {
            _device = device;

            // Sets capacity only; the list can end up with fewer items.
            _units = new List<UnitViewModel>(UnitsCount);

            CreateViewModels();
            AddHelpToolBarButton(HelpTopic.Scaling);

            SerialNumber = device.GetSerialNumber();
        }

        /// <summary>
        /// Queries the slots in ascending order, so list order follows slot order with the inactive
        /// slots left out.
        /// </summary>
        void CreateViewModels()
        {
            for (int unit = 1; unit <= UnitsCount; unit++)
            {
                var scaleParameters = _device.GetScaleParameters(unit);

                // Only active slots are added, so list positions can differ from slot numbers, and
                // if fewer than five are active the later UnitN properties are null.
                if (scaleParameters.IsActive)
                {
                    _units.Add(new UnitViewModel(scaleParameters));
                }
            }
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// ElementAtOrDefault returns null past the end of the list. For example, with three active
        /// slots, Unit4ViewModel and Unit5ViewModel are null.
        /// </summary>
        public UnitViewModel Unit1ViewModel { get { return _units.ElementAtOrDefault(0); } }

        public UnitViewModel Unit2ViewModel { get { return _units.ElementAtOrDefault(1); } }

        public UnitViewModel Unit3ViewModel { get { return _units.ElementAtOrDefault(2); } }

        public UnitViewModel Unit4ViewModel { get { return _units.ElementAtOrDefault(3); } }

        public UnitViewModel Unit5ViewModel { get { return _units.ElementAtOrDefault(4); } }

        #endregion //Properties

        #region Close/Ok Command

        #region CloseCommand

        private ICommand _closeCommand;

        /// <summary>
        /// Returns the Close Command.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new BaseCommand(
                        CloseWindow,
                        (canExecute) => { return true; });
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Closes the same way as OK, but writes nothing to the device.
        /// </summary>
        private void CloseWindow(object args)
        {
            Close(true);
        }

        #endregion //CloseCommand

        #region OkCommand

        private ICommand _okCommand;

        /// <summary>
        /// Returns the Ok Command.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new BaseCommand(
                        Save,
                        (canExecute) => { return true; });
                }
                return _okCommand;
            }
        }

        /// <summary>
        /// Writes the units in list order and closes only after every write has returned. If a
        /// device write throws, the remaining units are not written and the dialog stays open.
        /// </summary>
        private void Save(object args)
        {
            foreach (var unit in _units)
            {
                Write(unit);
            }

            Close(true);
        }

        /// <summary>
        /// Writes the unit parameter only when its stored value, read as a signed 32-bit integer,
        /// differs from the selection. For example, stored 2 and selected 2 means no write. The
        /// user-specific minimum and maximum are written whenever the selected unit is
        /// user-specific, even if they have not changed.
        /// </summary>
        private void Write(UnitViewModel viewModel)
        {
            var scaleParameters = viewModel.ScaleParameters;
            var unitParameter = scaleParameters.Unit;

            if (unitParameter.Value.ToSInt32() != viewModel.SelectedUnit.Value)
            {
                _device.Write(unitParameter, new ParameterValue(viewModel.SelectedUnit.Value));
            }

            if (scaleParameters.IsUserSpecific(viewModel.SelectedUnit.Name))
            {
                _device.Write(scaleParameters.UserSpecificMin, new ParameterValue(viewModel.UserSpecificMin.Value));
                _device.Write(scaleParameters.UserSpecificMax, new ParameterValue(viewModel.UserSpecificMax.Value));
            }
        }

        #endregion //OkCommand

        #endregion //Close/Ok Command
    }
}

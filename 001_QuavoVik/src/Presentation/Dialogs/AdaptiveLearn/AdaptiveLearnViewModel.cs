/*
 * Drives the adaptive learn dialog for one device. The constructor reads the device's adaptive
 * learn parameter set once, wraps three of its parameters in editor view models whose edits are
 * written to the device as soon as they change, and starts a one-second dispatcher timer. Each
 * tick refreshes the editors, the learn status and the warning list, and re-raises the computed
 * properties that depend on them. A status value of 1 means a learn is running; it switches the
 * learn button between start and terminate, locks editing, and makes closing the dialog ask for
 * termination first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Dialogs.AdaptiveLearn
{
    /// <summary>  
    /// Adaptive learn dialog: provides access to the adaptive learn parameters,
    /// starts or terminates the learn procedure and shows its status and warnings.
    /// </summary>
    internal class AdaptiveLearnViewModel : LocalRemoteBaseViewModel
    {
        #region fields
        private readonly IDevice _device;
        private readonly List<WizardEditorViewModel> _viewModels;
        /// <summary>
        /// Parameter set fetched once in the constructor; every status, warning and conductance
        /// read in this class goes through this instance.
        /// </summary>
        private readonly IAdaptiveLearnParameters _adaptiveLearnParameters;
        /// <summary>
        /// Polls once per second on the dispatcher thread it was created on; stopped and unhooked
        /// in OnDispose.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Passed as the second constructor argument to each editor created here.
        /// </summary>
        private const int TextWidth = 265;
        #endregion

        #region construction and destruction
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="device"></param>
        public AdaptiveLearnViewModel(IDevice device)
            : base(device, "Adaptive Learn")
        {
            _device = device;
            _adaptiveLearnParameters = _device.GetAdaptiveLearnParameters();

            // The pressure limit editor is tied to the pressure unit parameter through
            // SetUnitParameter; the second argument is null.
            PressureLimit = new FloatEditorViewModel(_adaptiveLearnParameters.PressureLimit, TextWidth, 150);
            PressureLimit.SetUnitParameter(_adaptiveLearnParameters.PressureUnit, null);
            OpenSpeed = new FloatEditorViewModel(_adaptiveLearnParameters.OpenSpeed, TextWidth, 150);
            BankSelection = new EnumEditorViewModel(_adaptiveLearnParameters.BankSelection, TextWidth, 150);
            
            // Initial status is read here so the view has values before the first tick, one second
            // after construction.
            StatusText = _adaptiveLearnParameters.Status.DisplayValue;
            StatusValue = _adaptiveLearnParameters.Status.Value.ToSInt32();

            // init viewModels list for easy handling
            _viewModels = new List<WizardEditorViewModel>();
            // Collects the editors so subscription, per-tick refresh and saving treat all three
            // alike.
            _viewModels.AddRange(new WizardEditorViewModel[] {
                PressureLimit, 
                OpenSpeed,
                BankSelection
            });

            foreach (var item in _viewModels)
            {
                // Each edit is written to the device at once through Parameter_OnValueChanged,
                // without waiting for Save.
                item.ValueChanged += Parameter_OnValueChanged;
            }

            // The timer is created before InitializeTimer, which sets its interval, hooks Tick and
            // starts it.
            _timer = new DispatcherTimer();
            InitializeTimer();

            Warnings = GetWarningStrings(_adaptiveLearnParameters.WarningInfo);
            AddHelpToolBarButton(HelpTopic.AdaptiveLearn);
            SerialNumber = device.GetSerialNumber();
        }

        protected override void OnDispose()
        {
            // Stopping and removing the Tick handler keeps the timer from calling back into a
            // disposed view model.
            _timer.Stop();
            _timer.Tick -= Timer_OnTick;

            base.OnDispose();
        }

        public override void OnClosing(CancelEventArgs args)
        {
            // Closing proceeds when no learn runs; during a learn, TerminateLearn asks for
            // confirmation and a Cancel answer keeps the dialog open by cancelling the close.
            if (IsLearnInProgress() && !TerminateLearn())
            {
                args.Cancel = true;
            }
        }
        #endregion

        #region properties



        /// <summary>
        /// Provides editor ViewModel for "PressureLimit" parameter.
        /// </summary>
        public FloatEditorViewModel PressureLimit { get; private set; }

        /// <summary>
        /// Provides editor ViewModel for "OpenSpeed" parameter.
        /// </summary>
        public FloatEditorViewModel OpenSpeed { get; private set; }

        /// <summary>
        /// Provides editor ViewModel for "BankSelection" parameter.
        /// </summary>
        public EnumEditorViewModel BankSelection { get; private set; }

        /// <summary>
        /// Gets serial number of current device
        /// </summary>
        public string SerialNumber { get; }

        private string _statusText;
        /// <summary>
        /// Gets or sets statustext of learn procedure.
        /// </summary>
        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                OnPropertyChanged(() => StatusText);
            }
        }

        private int _statusValue;
        /// <summary>
        /// Gets or sets statusValue of learn procedure.
        /// </summary>
        public int StatusValue
        {
            get => _statusValue;
            set
            {
                _statusValue = value;
                OnPropertyChanged(() => StatusValue);
            }
        }





        private IEnumerable<string> _warnings;
        /// <summary>
        /// Provides warnings that have occurred during learn procedure.
        /// </summary>
        public IEnumerable<string> Warnings
        {
            get => _warnings;
            set
            {
                _warnings = value;
                OnPropertyChanged(() => Warnings);
            }
        }

        /// <summary>
        /// Provides visibility of texted line indicating conductance warning.
        /// </summary>
        public Visibility ConductanceWarningVisibility
        {
            get
            {
                // Shown when the device's minimum conductance is below 0.0001: 0 gives Visible,
                // 0.001 gives Collapsed.
                if (_adaptiveLearnParameters.MinConductance.Value.ToDouble() < 0.0001)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets text of learn command button.
        /// </summary>
        public string LearnButtonText
        {
            get
            {
                // Computed from the current status rather than stored, so Timer_OnTick raises its
                // change each second.
                if (IsLearnInProgress())
                {
                    return "Terminate Learn";
                }

                return "Start Learn";
            }
        }

        /// <summary>
        /// Gets flag indicating if ui should be editable.
        /// </summary>
        public bool CanEditParameters
        {
            get
            {
                return !IsLearnInProgress();
            }
        }
        #endregion

        #region private helpers
        /// <summary>
        /// Called when value of a wizard editor has been changed.
        /// </summary>
        private void Parameter_OnValueChanged(object sender, EventArgs args)
        {
            ((WizardEditorViewModel)sender).Write(_device);
            // ConductanceWarningVisibility is computed without a backing field, so its change is
            // raised after each write for the view to re-read it.
            OnPropertyChanged(() => ConductanceWarningVisibility);
        }

        #region commands
        private ICommand _learnCommand;
        /// <summary>
        /// Gets command used to start or terminate the learn procedure.
        /// </summary>
        public ICommand LearnCommand
        {
            get
            {
                if (_learnCommand == null)
                {
                    // Always executable; Learn decides per call whether to start or terminate from
                    // the current status.
                    _learnCommand = new BaseCommand(Learn,
                              (canExecute) => { return true; });
                }
                return _learnCommand;
            }
        }

        private void Learn(object args)
        {
            if (!IsLearnInProgress())
            {
                // Requests the start by writing true to the StartLearn parameter; no confirmation
                // is asked for starting, only for terminating.
                _device.Write(_adaptiveLearnParameters.StartLearn, new ParameterValue(true));
            }
            else
            {
                TerminateLearn();
            }
        }

        private ICommand _terminateLearnCommand;
        /// <summary>
        /// Gets command used to terminate the learn procedure.
        /// </summary>
        public ICommand TerminateLearnCommand
        {
            get
            {
                if (_terminateLearnCommand == null)
                {
                    // Enabled only while the status reports a learn in progress; the confirmation
                    // result is ignored here.
                    _terminateLearnCommand = new BaseCommand((action) => { TerminateLearn(); },
                              (canExecute) => { return IsLearnInProgress(); });
                }
                return _terminateLearnCommand;
            }
        }

        private bool TerminateLearn()
        {
            var executed = false;
            // Asks the user first; only an OK answer writes the close control mode, and the return
            // value tells OnClosing whether termination was requested.
            if (MessageBox.Show($"Are you sure you want to terminate the learn procedure?{Environment.NewLine}Learn parameters will remain unchanged.",
                "Adaptive Learn", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
            {
                _device.Write(_adaptiveLearnParameters.ControlMode, new ParameterValue((int)ControlMode.Close));
                executed = true;
            }
            return executed;
        }

        /// <summary>
        /// Provides flag indicating if learn procedure is in progress.
        /// </summary>
        /// <returns></returns>
        private bool IsLearnInProgress()
        {
            // Status value 1 marks a running learn; any other value counts as not running.
            return _adaptiveLearnParameters.Status.Value.ToSInt32() == 1;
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
            // Reload paramters
            _device.GetAdaptiveLearnParameters();

            // The returned set is not kept; the status, warnings and conductance below are read
            // from the instance stored in the constructor.
            foreach (var item in _viewModels)
            {
                item.UpdateValue();
            }

            StatusText = _adaptiveLearnParameters.Status.DisplayValue;
            StatusValue = _adaptiveLearnParameters.Status.Value.ToSInt32();
            Warnings = GetWarningStrings(_adaptiveLearnParameters.WarningInfo);

            // These three properties are computed, so they are re-raised every tick to pick up the
            // new status and conductance.
            OnPropertyChanged(() => ConductanceWarningVisibility);
            OnPropertyChanged(() => LearnButtonText);
            OnPropertyChanged(() => CanEditParameters);
        }

        private IEnumerable<string> GetWarningStrings(IParameter parameter)
        {
            // Expands the warning bitmap parameter into its strings; an empty result becomes a
            // single "-" so the list never shows blank.
            var strings = parameter.GetBitmapStrings().ToArray();
            if (!strings.Any())
            {
                strings = new[] { "-" };
            }
            return strings;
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
            // Only editors flagged as changed are written, and the list is materialized before any
            // write so the set is fixed first.
            var viewModels = _viewModels.Where((item) => { return item.HasChanged; }).ToList();
            foreach (var item in viewModels)
            {
                item.Write(_device);
            }
        }

        private bool CanSave()
        {
            // Save stays disabled until at least one editor reports a change.
            return _viewModels.Any((item) => { return item.HasChanged; });
        }


        private ICommand _showGasFlowRecommendationCommand;
        /// <summary>
        /// Gets command used to show gas flow recommendation dialog.
        /// </summary>
        public ICommand ShowGasFlowRecommendationCommand
        {
            get
            {
                if (_showGasFlowRecommendationCommand == null)
                {
                    _showGasFlowRecommendationCommand = new BaseCommand(ShowGasFlowRecommendationDialog,
                              (canExecute) => { return true; });
                }
                return _showGasFlowRecommendationCommand;
            }
        }

        private void ShowGasFlowRecommendationDialog(object args)
        {
            // Opens the gas flow recommendation dialog for the same device, passing null as the
            // third argument.
            DialogFactory.Instance.Show(DialogType.GasFlowRecommendation, _device, null);
        }
        #endregion
        #endregion
    }
}

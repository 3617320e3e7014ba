/*
 * Builds the main window's parts from a device and an optional data manager. The navigation, the
 * help button and the valve combo box are always created. The Local, Remote and key buttons and
 * the panel view models exist only when the device was connected at construction, and each panel
 * also needs its display element to be visible. Device events then keep things current: access
 * mode enables the manual controls and toolbar buttons, control mode sets an error background, and
 * limit or attribute changes refresh the control panels. The commands are created on first read,
 * and OnDispose detaches the event handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuavoVik.Business.ValveControl;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Presentation.Controls.Chart;
using QuavoVik.Presentation.Controls.LedDisplay;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Controls.ValveButtons;
using QuavoVik.Presentation.Controls.ValveComboBox;
using QuavoVik.Presentation.Controls.ValveStatus;
using QuavoVik.Presentation.Controls.Gauge;
using QuavoVik.Presentation.Controls.Navigation;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Properties;

namespace QuavoVik.Presentation.ViewModels
{
    internal class MainWindowViewModel : DisposableViewModel
    {
        private readonly IDevice _device;
        private readonly IDataManager _dataManager;

        /// <summary>
        /// Any of these panel view models can stay null: a panel whose display element is hidden is
        /// never created, and none are created when the device was not connected. Every later use
        /// checks for null.
        /// </summary>
        private ValveStatusViewModel _valveStatusViewModel;
        private ValveButtonsViewModel _valveButtonsViewModel;
        private LedDisplayViewModel _ledDisplayViewModel;
        private GaugeViewModel _positionViewModel;
        private GaugeViewModel _pressureViewModel;
        private NavigationViewModel _navigationViewModel;
        private ChartViewModel _chartViewModel;

        /// <summary>
        /// The managers are kept apart from the gauge view models so that RefreshControlPanels can
        /// refresh them after a limit or attribute change.
        /// </summary>
        private ValveControlManager _positionManager;
        private ValveControlManager _pressureManager;

        private ToolBarButtonViewModel _toolbarButtonLocal;
        private ToolBarButtonViewModel _toolbarButtonRemote;
        private ToolBarButtonViewModel _toolbarButtonKey;
        private ToolBarButtonViewModel _toolbarButtonHelp;

        private ValveComboBoxViewModel _valveComboBoxViewModel;

        private ICommand _helpCommand;
        private ICommand _setScanRateCommand;
        private ICommand _helpAboutCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindowViewModel(IDevice device, IDataManager dataManager)
        {
            _device = device;
            _dataManager = dataManager;
            // The data manager is optional. Scan rate text, scan rate changes, SetScanRate and
            // closing all check for null.
            if (_dataManager != null)
            {
                _dataManager.ScanRateChanged += DataManager_OnScanRateChanged;
            }

            // Connection state is read once here. Nothing in this class creates or removes panels
            // or buttons later if it changes.
            bool isConnected = device.IsConnected();
            // These two calls must come before UpdateAccessMode and UpdateControlMode. Those
            // methods write to the navigation view model and the toolbar buttons without a null
            // check.
            CreateNavigationViewModel();
            CreateToolBarButtons(isConnected);

            if (isConnected)
            {
                CreateViewModels();

                // Each handler is attached before the matching update call, and the update runs
                // once straight away. This way the panels show the current access and control mode
                // without waiting for the first event.
                _device.AccessModeChanged += Device_OnAccessModeChanged;
                UpdateAccessMode();
                _device.ControlModeChanged += Device_OnControlModeChanged;
                UpdateControlMode();
                _device.ParameterChanged += Device_OnParameterChanged;
            }

            // Created last and whatever the connection state, so the combo box exists even when no
            // panels do.
            _valveComboBoxViewModel = new ValveComboBoxViewModel(_device);
        }

        /// <summary>
        /// Only the LED display and combo box view models are disposed. Event handlers attached to
        /// the device and data manager are detached.
        /// </summary>
        protected override void OnDispose()
        {
            if (_dataManager != null)
            {
                _dataManager.ScanRateChanged -= DataManager_OnScanRateChanged;
            }

            _device.AccessModeChanged -= Device_OnAccessModeChanged;
            _device.ControlModeChanged -= Device_OnControlModeChanged;
            _device.ParameterChanged -= Device_OnParameterChanged;

            if (_ledDisplayViewModel != null)
            {
                _ledDisplayViewModel.Dispose();
            }

            if (_valveComboBoxViewModel != null)
            {
                _valveComboBoxViewModel.Dispose();
            }
        }

        /// <summary>
        /// Visibility is asked of the device once per element type. Position and pressure each get
        /// their own ValveControlManager for their element type. The gauge view model uses it, and
        /// the field keeps it for refreshing. The chart is given the data manager, which may be
        /// null.
        /// </summary>
        private void CreateViewModels()
        {
            if (IsElementVisible(DisplayElementType.ValveStatus))
            {
                _valveStatusViewModel = new ValveStatusViewModel(_device);
            }

            if (IsElementVisible(DisplayElementType.Buttons))
            {
                _valveButtonsViewModel = new ValveButtonsViewModel(_device);
            }

            if (IsElementVisible(DisplayElementType.LedDisplay))
            {
                _ledDisplayViewModel = new LedDisplayViewModel(_device);
            }

            if (IsElementVisible(DisplayElementType.PositionControls))
            {
                _positionManager = new ValveControlManager(_device, DisplayElementType.PositionControls);
                _positionViewModel = new GaugeViewModel(_positionManager, Color.FromArgb(0xff, 0x00, 0x79, 0xdc));
            }

            if (IsElementVisible(DisplayElementType.PressureControls))
            {
                _pressureManager = new ValveControlManager(_device, DisplayElementType.PressureControls);
                _pressureViewModel = new GaugeViewModel(_pressureManager, Color.FromArgb(0xff, 0x00, 0xc8, 0x00));
            }

            if (IsElementVisible(DisplayElementType.Chart))
            {
                _chartViewModel = new ChartViewModel(_device, _dataManager);
            }
        }

        /// <summary>
        /// Local and Remote each run SetAccessMode with their own mode. The key button has no
        /// command and only shows its image. The help button always exists, because
        /// UpdateControlMode sets its background.
        /// </summary>
        void CreateToolBarButtons(bool isConnected)
        {
            if (isConnected)
            {
                ICommand accessModeCommandLocal = new BaseCommand(action =>
                {
                    SetAccessMode(AccessMode.Local);
                }, canExecute =>
                {
                    return _device != null;
                });
                _toolbarButtonLocal = new ToolBarButtonViewModel("Local", accessModeCommandLocal, ToolbarButtonImage.None, Dock.Left);

                ICommand accessModeCommandRemote = new BaseCommand(action =>
                {
                    SetAccessMode(AccessMode.Remote);
                }, canExecute =>
                {
                    return _device != null;
                });
                _toolbarButtonRemote = new ToolBarButtonViewModel("Remote", accessModeCommandRemote, ToolbarButtonImage.None, Dock.Left);
                _toolbarButtonKey = new ToolBarButtonViewModel(string.Empty, null, ToolbarButtonImage.LocalRemote, Dock.Left);
            }

            // Reading HelpCommand here creates the lazy command. The help button and any binding
            // to HelpCommand therefore share one instance.
            _toolbarButtonHelp = new ToolBarButtonViewModel(string.Empty, HelpCommand, ToolbarButtonImage.Help, Dock.Left);
        }

        private void CreateNavigationViewModel()
        {
            var navigation = new Business.Navigation.Navigation(_device, _dataManager);
            _navigationViewModel = new NavigationViewModel(navigation);
        }

        /// <summary>
        /// Only used while building the panels. RefreshControlPanels refreshes the device's display
        /// elements but does not call this again, so a panel hidden at start stays absent.
        /// </summary>
        private bool IsElementVisible(DisplayElementType elementType)
        {
            IDisplayElement element = _device.GetDisplayElement(elementType);
            return element.Visible;
        }

        public ValveStatusViewModel ValveStatusViewModel
        {
            get
            {
                return _valveStatusViewModel;
            }
        }

        public ValveButtonsViewModel ValveButtonsViewModel
        {
            get
            {
                return _valveButtonsViewModel;
            }
        }

        public LedDisplayViewModel LedDisplayViewModel
        {
            get
            {
                return _ledDisplayViewModel;
            }
        }

        public GaugeViewModel PositionViewModel
        {
            get
            {
                return _positionViewModel;
            }
        }

        public GaugeViewModel PressureViewModel
        {
            get
            {
                return _pressureViewModel;
            }
        }

        public NavigationViewModel NavigationViewModel
        {
            get
            {
                return _navigationViewModel;
            }
        }

        public ChartViewModel ChartViewModel
        {
            get
            {
                return _chartViewModel;
            }
        }

        public string CompanyLogo
        {
            get
            {
                return AssemblyInfo.CompanyLogo;
            }
        }

        public string Version
        {
            get
            {
                // The version and its type are joined with no separator between them.
                return string.Format("Version {0}{1}", AssemblyInfo.Version, AssemblyInfo.VersionType);
            }
        }

        public ToolBarButtonViewModel ToolBarButtonLocal
        {
            get
            {
                return _toolbarButtonLocal;
            }
        }

        public ToolBarButtonViewModel ToolBarButtonKey
        {
            get
            {
                return _toolbarButtonKey;
            }
        }

        public ToolBarButtonViewModel ToolBarButtonRemote
        {
            get
            {
                return _toolbarButtonRemote;
            }
        }

        public ToolBarButtonViewModel ToolBarButtonHelp
        {
            get
            {
                return _toolbarButtonHelp;
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                // Created on the first read and then reused. CanExecute is always true, so the
                // help command is never disabled.
                if (_helpCommand == null)
                {
                    _helpCommand = new BaseCommand(action =>
                    {
                        ShowHelp();
                    }, canExecute =>
                    {
                        return true;
                    });
                }

                return _helpCommand;
            }
        }

        public ValveComboBoxViewModel ValveComboBoxViewModel
        {
            get
            {
                return _valveComboBoxViewModel;
            }
        }

        private void SetAccessMode(AccessMode mode)
        {
            _device.SetAccessMode(mode);
        }

        private void Device_OnAccessModeChanged(object sender, EventArgs args)
        {
            UpdateAccessMode();
        }

        private void UpdateAccessMode()
        {
            AccessMode mode = _device.GetAccessMode();
            // Any mode other than Local disables the manual controls, including the Locked mode.
            var isLocal = mode == AccessMode.Local;

            if (_valveButtonsViewModel != null)
            {
                _valveButtonsViewModel.IsEnabled = isLocal;
            }

            if (_positionViewModel != null)
            {
                _positionViewModel.IsEnabled = isLocal;
            }

            if (_pressureViewModel != null)
            {
                _pressureViewModel.IsEnabled = isLocal;
            }

            // Traced: Remote makes only the Remote button active, leaves both buttons enabled and
            // disables the manual controls. Locked makes neither button active.
            _toolbarButtonLocal.IsActive = (mode == AccessMode.Local);
            _toolbarButtonRemote.IsActive = (mode == AccessMode.Remote);
            // Both buttons stay enabled while the mode is known, so the user can switch from
            // either one. They are disabled only for Locked.
            _toolbarButtonLocal.IsEnabled = (mode != AccessMode.Locked);
            _toolbarButtonRemote.IsEnabled = (mode != AccessMode.Locked);
        }

        private void Device_OnControlModeChanged(object sender, EventArgs args)
        {
            UpdateControlMode();
        }

        private void UpdateControlMode()
        {
            Brush controlErrorBrush;
            // The brush comes from the application resources only in error control mode. Otherwise
            // null is passed, which clears any earlier error background on all three targets.
            controlErrorBrush = _device.IsErrorControlMode() ? (Brush)Application.Current.Resources["ErrorControlMode"] : null;
            if (_valveStatusViewModel != null)
            {
                _valveStatusViewModel.SetErrorBackground(controlErrorBrush);
            }
            _navigationViewModel.ErrorBackground = controlErrorBrush;
            _toolbarButtonHelp.Background = controlErrorBrush;
        }

        public string ScanRateText
        {
            get
            {
                string text = string.Empty;
                if (_dataManager != null)
                {
                    int scanRate = _dataManager.ScanRate;
                    // For example, 0 gives "Scan Rate: No limit" and 250 gives "Scan Rate: 250ms".
                    // Without a data manager the text stays empty.
                    text = "Scan Rate: " + (scanRate == 0 ? "No limit" : string.Format("{0}ms", scanRate));
                }
                return text;
            }
        }

        public ICommand SetScanRateCommand
        {
            get
            {
                if (_setScanRateCommand == null)
                {
                    _setScanRateCommand = new BaseCommand(SetScanRate, canExecute =>
                    {
                        return true;
                    });
                }

                return _setScanRateCommand;
            }
        }

        private void SetScanRate(object args)
        {
            // The command parameter is converted with Convert.ToInt32, so a string parameter such
            // as "500" becomes 500 and a null parameter becomes 0, which the text shows as no
            // limit.
            int scanRate = Convert.ToInt32(args);
            if (_dataManager != null)
            {
                _dataManager.ScanRate = scanRate;
            }
            // Raised even when there is no data manager. If the manager also raises
            // ScanRateChanged for this change, the text is notified twice and reads the same value
            // both times.
            OnPropertyChanged(() => ScanRateText);
        }

        private void DataManager_OnScanRateChanged(object sender, EventArgs args)
        {
            OnPropertyChanged(() => ScanRateText);
        }

        private void Device_OnParameterChanged(object sender, ParameterChangedEventArgs args)
        {
            // Other parameter changes are ignored here. Only a change in limits or attributes
            // alters the control panels.
            if (args.LimitsChanged || args.AttributesChanged)
            {
                RefreshControlPanels();
            }
        }

        private void RefreshControlPanels()
        {
            // The device's display elements are refreshed before the managers. Managers for
            // elements that were hidden at start are null and are skipped.
            _device.RefreshDisplayElements();
            if (_positionManager != null)
            {
                _positionManager.Refresh();
            }

            if (_pressureManager != null)
            {
                _pressureManager.Refresh();
            }
        }

        public ICommand HelpAboutCommand
        {
            get
            {
                if (_helpAboutCommand == null)
                {
                    _helpAboutCommand = new BaseCommand(HelpAbout, canExecute =>
                    {
                        return true;
                    });
                }

                return _helpAboutCommand;
            }
        }

        private void HelpAbout(object args)
        {
            // The dialog receives the same device and data manager; the data manager may be null.
            DialogFactory.Instance.Show(DialogType.HelpAbout, _device, _dataManager);
        }

        private void ShowHelp()
        {
            HelpTopic topic;
            // The && stops at a disconnected device, so error control mode is only asked of a
            // connected one. The error topic is chosen only when both are true.
            if (_device.IsConnected() && _device.IsErrorControlMode())
            {
                topic = HelpTopic.MainError;
            }
            else
            {
                topic = HelpTopic.MainNormal;
            }

            WebHelp.ShowHelpTopic(topic);
        }

        /// <summary>
        /// Only acts while recording is on. Recording is switched off first, then the record dialog
        /// is shown. Without a data manager nothing happens.
        /// </summary>
        public void OnClosing()
        {
            if (_dataManager != null)
            {
                if (_dataManager.IsRecording)
                {
                    _dataManager.IsRecording = false;
                    _dataManager.ShowRecordDialog(false, false);
                }
            }
        }
    }
}

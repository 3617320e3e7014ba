/*
 * Builds a menu tree once, in the constructor, from the device's connection state and reported
 * functions, and runs the command of a chosen item. Items with an action call a method here; all
 * others have DialogFactory show their dialog type with the shared device and data manager. The
 * tree is never rebuilt, so a later change in connection or functions only shows up in a new
 * instance. The update tool path locks the USB device around its modal dialog and can restart the
 * application with a device chosen afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Data;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Update.Presentation.Update;

namespace QuavoVik.Business.Navigation
{
    internal class Navigation : INavigation
    {
        /// <summary>
        /// The device and data manager are kept so they can be passed to every dialog and action;
        /// the device is also queried while the menu is built.
        /// </summary>
        private readonly IDevice _device;
        private readonly IDataManager _dataManager;
        private readonly List<INavigationItem> _items;

        /// <summary>
        /// These are the menu captions; ExecuteCommand does not use them, because it dispatches on
        /// action or dialog type.
        /// </summary>
        private const string MenuParameters = "Parameters";
        private const string MenuInformation = "Information";
        private const string MenuPressure = "Pressure";
        private const string MenuPressureControl = "Pressure Control";
        private const string MenuPressureSensor = "Pressure Sensor";
        private const string MenuAdaptiveLearn = "Adaptive Learn";
        private const string MenuAdaptiveLearnData = "Adaptive Learn Data";
        private const string MenuTools = "Tools";
        private const string MenuChartAnalyzer = "Chart Analyzer";
        private const string MenuTerminal = "Terminal";
        private const string MenuSequencer = "Sequencer";
        private const string MenuTraceLog = "Trace Log";
        private const string MenuUpdateTool = "Update Tool";
        private const string MenuDiagnosticFile = "Diagnostic File";
        private const string MenuCpaScaling = "CPA Scaling";
        private const string MenuAbout = "About";
        private const string MenuGateAdjustment = "Gate Adjustment";

        public Navigation(IDevice device, IDataManager dataManager)
        {
            _device = device;
            _dataManager = dataManager;
            _items = new List<INavigationItem>();
            InitializeItems();
        }

        public IEnumerable<INavigationItem> Items
        {
            get { return _items; }
        }

        private void InitializeItems()
        {
            // When connected, the top-level order is Parameters, Information, an optional Pressure
            // group, Tools, CPA Scaling and About. When disconnected, there are only Pressure,
            // Tools and About.
            if (_device.IsConnected())
            {
                // Device functions are read once here, so flags that change later do not alter the
                // menu.
                DeviceFunctions deviceFunctions = _device.GetDeviceFunctions();
                _items.Add(new NavigationItem(MenuParameters, DialogType.Parameters));
                _items.Add(new NavigationItem(MenuInformation, DialogType.Information));

                if (deviceFunctions.HasPressureSensor)
                {
                    NavigationItem pressureItem = new NavigationItem(MenuPressure);
                    pressureItem.Add(new NavigationItem(MenuPressureControl, DialogType.PressureControl));
                    pressureItem.Add(new NavigationItem(MenuPressureSensor, DialogType.PressureSensor));
                    if (deviceFunctions.HasAdaptiveLearn)
                    {
                        pressureItem.Add(new NavigationItem(MenuAdaptiveLearn, DialogType.AdaptiveLearn));
                    }
                    // Adaptive Learn Data is added whenever a pressure sensor exists, even when
                    // Adaptive Learn itself is not.
                    pressureItem.Add(new NavigationItem(MenuAdaptiveLearnData, DialogType.AdaptiveLearnData));
                    _items.Add(pressureItem);
                }

                NavigationItem toolsItem = new NavigationItem(MenuTools);
                toolsItem.Add(new NavigationItem(MenuChartAnalyzer, ShowChartAnalyzerDialog));
                toolsItem.Add(new NavigationItem(MenuTerminal, DialogType.Terminal));
                toolsItem.Add(new NavigationItem(MenuSequencer, DialogType.Sequencer));
                if (deviceFunctions.HasTraceLog)
                {
                    toolsItem.Add(new NavigationItem(MenuTraceLog, DialogType.TraceLog));
                }
                toolsItem.Add(new NavigationItem(MenuUpdateTool, ShowUpdateToolDialog));
                // Only the diagnostic file item sets HasErrorBackground.
                toolsItem.Add(new NavigationItem(MenuDiagnosticFile, CreateDiagnosticFile) { HasErrorBackground = true });
                if (deviceFunctions.HasGateAdjustment)
                {
                    toolsItem.Add(new NavigationItem(MenuGateAdjustment, DialogType.GateAdjustment));
                }
                _items.Add(toolsItem);

                _items.Add(new NavigationItem(MenuCpaScaling, DialogType.CpaScaling));
                _items.Add(new NavigationItem(MenuAbout, DialogType.HelpAbout));
            }
            else
            {
                // Without a connection, no device functions are queried. Trace Log is listed
                // unconditionally here, while the connected branch requires HasTraceLog.
                NavigationItem pressureItem = new NavigationItem(MenuPressure);
                pressureItem.Add(new NavigationItem(MenuAdaptiveLearnData, DialogType.AdaptiveLearnData));
                _items.Add(pressureItem);

                NavigationItem toolsItem = new NavigationItem(MenuTools);
                toolsItem.Add(new NavigationItem(MenuChartAnalyzer, ShowChartAnalyzerDialog));
                toolsItem.Add(new NavigationItem(MenuUpdateTool, ShowUpdateToolDialog));
                toolsItem.Add(new NavigationItem(MenuTraceLog, DialogType.TraceLog));
                _items.Add(toolsItem);

                _items.Add(new NavigationItem(MenuAbout, DialogType.HelpAbout));
            }
        }

        public void ExecuteCommand(INavigationItem item)
        {
            // The cast expects every item to be a NavigationItem; any other INavigationItem throws
            // InvalidCastException. An action takes precedence, and the return keeps the dialog
            // from opening as well.
            NavigationItem navItem = (NavigationItem)item;
            if (navItem.Action != null)
            {
                navItem.Action();
                return;
            }
            ShowDialog(navItem.DialogType);
        }

        private void ShowDialog(DialogType dialogType)
        {
            DialogFactory.Instance.Show(dialogType, _device, _dataManager);
        }

        private void CreateDiagnosticFile()
        {
            // The default name combines the serial number with DiagnosticFile.csv. When SaveFile
            // returns null, no file is written.
            string serialNumber = _device.GetSerialNumber();
            string fileName = FileDialog.GetDefaultFileName("DiagnosticFile.csv", serialNumber);
            string fullFileName = FileDialog.SaveFile(FileDialogType.DiagnosticFile, fileName);
            if (fullFileName != null)
                ParameterInformationService.CreateDiagnosticFile(_device, fullFileName);
        }

        private void ShowUpdateToolDialog()
        {
            var deviceInfo = _device.GetDeviceInfo();
            var deviceService = Communication.UsbDeviceService.Instance;
            // The lock comes before the modal dialog, and the unlock runs only after ShowDialog
            // returns, so the device stays locked while the dialog is open.
            deviceService.LockDevice(deviceInfo);
            var viewModel = new UpdateViewModel(_device, false, () => { WebHelp.ShowHelpTopic(HelpTopic.UpdateTool); });
            viewModel.InitialDirectory = ApplicationConfig.Instance.FileDialog.GetPath(FileDialogType.UpdateTool);
            var view = new UpdateView(viewModel) {Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false};
            view.ShowDialog();
            deviceService.UnlockDevice(deviceInfo);
            // The directory last used in the dialog is stored for the next opening. RestartOnClose
            // is still read after Dispose.
            ApplicationConfig.Instance.FileDialog.SetPath(FileDialogType.UpdateTool.ToString(), viewModel.InitialDirectory);
            viewModel.Dispose();
            if (viewModel.RestartOnClose)
            {
                // The device list is read after unlocking, and the previous device info is kept if
                // its serial number is still present.
                var deviceInfos = deviceService.GetDevices();
                // After an update the valve may come back under another serial number; then the
                // first device found is used, or, while none is found yet, the default device as at
                // program start, which waits for a valve to connect.
                if (deviceInfos.FirstOrDefault(item => item.SerialNumber == deviceInfo.SerialNumber) == null)
                {
                    deviceInfo = deviceInfos.FirstOrDefault() ?? Communication.DeviceInfo.Default;
                }
                ((App)Application.Current).Restart(deviceInfo);
            }
        }

        private void ShowChartAnalyzerDialog()
        {
            // Opens the chart analyzer through its own factory method instead of the generic
            // ShowDialog path.
            DialogFactory.Instance.ShowChartAnalyzer(_device, _dataManager, false);
        }
    }
}

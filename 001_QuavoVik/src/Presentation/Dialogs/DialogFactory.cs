/*
 * Turns a dialog request into a window. One table maps each DialogType to a factory that builds
 * its view model from the device and data manager. A second table maps each view model's runtime
 * type to a factory for its view. Every dialog goes through CreateWindow, which pairs the two in a
 * DialogWindow and makes the main window its owner when that window is visible. Modal dialogs
 * block until they close and report the window's Result. The chart analyzer and help are modeless
 * and tracked in _openWindows, so a new one replaces the old and Close can shut it by type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.Dialogs.AdaptiveLearnData;
using QuavoVik.Presentation.Dialogs.ChartAnalyzer;
using QuavoVik.Presentation.Dialogs.ChartAnalyzerSettings;
using QuavoVik.Presentation.Dialogs.ChartContent;
using QuavoVik.Presentation.Dialogs.ChartSettings;
using QuavoVik.Presentation.Dialogs.CommunicationError;
using QuavoVik.Presentation.Dialogs.Connect;
using QuavoVik.Presentation.Dialogs.Help;
using QuavoVik.Presentation.Dialogs.HelpAbout;
using QuavoVik.Presentation.Dialogs.Manual;
using QuavoVik.Presentation.Dialogs.Record;
using QuavoVik.Presentation.Dialogs.Sequencer;
using QuavoVik.Presentation.Dialogs.Terminal;
using QuavoVik.Presentation.Dialogs.TraceLog;
using QuavoVik.Presentation.Dialogs.WriteLearnData;

namespace QuavoVik.Presentation.Dialogs
{
    /// <summary>
    /// Creates the dialogs and shows each in a DialogWindow with its view. Dialogs are modal,
    /// except the chart analyzer and the help, which stay open beside the main window.
    /// </summary>
    internal class DialogFactory
    {
        /// <summary>
        /// Created on the first access to Instance and kept for the rest of the run.
        /// </summary>
        private static DialogFactory _instance;

        /// <summary>
        /// View models of the dialogs that Show opens, by dialog type.
        /// </summary>
        private readonly Dictionary<DialogType, Func<IDevice, IDataManager, DialogViewModel>> _viewModels;

        /// <summary>
        /// Views by the type of their view model.
        /// </summary>
        private readonly Dictionary<Type, Func<FrameworkElement>> _views;

        /// <summary>
        /// Modeless windows that are still open, at most one per dialog type; an entry is removed
        /// when its window closes.
        /// </summary>
        private readonly Dictionary<DialogType, Window> _openWindows;

        public static DialogFactory Instance
        {
            get
            {
                // The tables below are built on the first access, not at program start.
                if (_instance == null)
                {
                    _instance = new DialogFactory();
                }
                return _instance;
            }
        }

        private DialogFactory()
        {
            // Each factory receives both arguments even when it ignores one. A DialogType not
            // listed here makes Show throw KeyNotFoundException. ChartAnalyzer, Help, Record, the
            // chart settings, WriteLearnData and CommunicationError are opened through their own
            // methods instead.
            _viewModels = new Dictionary<DialogType, Func<IDevice, IDataManager, DialogViewModel>>
            {
                { DialogType.ChartContent, (device, dataManager) => new ChartContentViewModel(device) },
                { DialogType.Terminal, (device, dataManager) => new TerminalViewModel(device) },
                { DialogType.Sequencer, (device, dataManager) => new SequencerViewModel(device, dataManager) },
                { DialogType.AdaptiveLearnData, (device, dataManager) => new AdaptiveLearnDataViewModel(device) },
                { DialogType.TraceLog, (device, dataManager) => new TraceLogViewModel(device, dataManager) },
                { DialogType.Connect, (device, dataManager) => CreateConnectViewModel(device) },
                { DialogType.HelpAbout, (device, dataManager) => new HelpAboutViewModel() },
                { DialogType.HelpNotAvailable, (device, dataManager) => new HelpNotAvailableViewModel() },
                { DialogType.Manual, (device, dataManager) => new ManualViewModel() },
                { DialogType.Parameters, (device, dataManager) => new Parameters.ParametersViewModel(device) },
                { DialogType.ParameterFeatures, (device, dataManager) => new ParameterFeatures.ParameterFeaturesViewModel(device) },
                { DialogType.Information, (device, dataManager) => new Information.InformationViewModel(device) },
                { DialogType.CpaScaling, (device, dataManager) => new CpaScaling.CpaScalingViewModel(device) },
                { DialogType.ValveStatusContent, (device, dataManager) => new ValveStatusContent.ValveStatusContentViewModel(device) },
                { DialogType.PressureControl, (device, dataManager) => new PressureControl.PressureControlViewModel(device) },
                { DialogType.PressureSensor, (device, dataManager) => new PressureSensor.PressureSensorViewModel(device) },
                { DialogType.AdaptiveLearn, (device, dataManager) => new AdaptiveLearn.AdaptiveLearnViewModel(device) },
                { DialogType.GasFlowRecommendation, (device, dataManager) => new GasFlowRecommendation.GasFlowRecommendationViewModel(device) },
                { DialogType.GateAdjustment, (device, dataManager) => new GateAdjustment.GateAdjustmentViewModel(device) },
            };
            // Keys are exact runtime types, so a view model derived from a listed type finds no
            // view. Every view model that any method of this class shows needs an entry here, or
            // CreateWindow throws.
            _views = new Dictionary<Type, Func<FrameworkElement>>
            {
                { typeof(ChartAnalyzerViewModel), () => new ChartAnalyzerView() },
                { typeof(ChartAnalyzerSettingsViewModel), () => new ChartAnalyzerSettingsView() },
                { typeof(ChartSettingsViewModel), () => new ChartSettingsView() },
                { typeof(ChartContentViewModel), () => new ChartContentView() },
                { typeof(RecordViewModel), () => new RecordView() },
                { typeof(TerminalViewModel), () => new TerminalView() },
                { typeof(SequencerViewModel), () => new SequencerView() },
                { typeof(AdaptiveLearnDataViewModel), () => new AdaptiveLearnDataView() },
                { typeof(WriteLearnDataViewModel), () => new WriteLearnDataView() },
                { typeof(TraceLogViewModel), () => new TraceLogView() },
                { typeof(ConnectViewModel), () => new ConnectView() },
                { typeof(CommunicationErrorViewModel), () => new CommunicationErrorView() },
                { typeof(HelpAboutViewModel), () => new HelpAboutView() },
                { typeof(HelpViewModel), () => new HelpView() },
                { typeof(HelpNotAvailableViewModel), () => new HelpNotAvailableView() },
                { typeof(ManualViewModel), () => new ManualView() },
                { typeof(Parameters.ParametersViewModel), () => new Parameters.ParametersView() },
                { typeof(ParameterFeatures.ParameterFeaturesViewModel), () => new ParameterFeatures.ParameterFeaturesView() },
                { typeof(Information.InformationViewModel), () => new Information.InformationView() },
                { typeof(CpaScaling.CpaScalingViewModel), () => new CpaScaling.CpaScalingView() },
                { typeof(ValveStatusContent.ValveStatusContentViewModel), () => new ValveStatusContent.ValveStatusContentView() },
                { typeof(PressureControl.PressureControlViewModel), () => new PressureControl.PressureControlView() },
                { typeof(PressureSensor.PressureSensorViewModel), () => new PressureSensor.PressureSensorView() },
                { typeof(AdaptiveLearn.AdaptiveLearnViewModel), () => new AdaptiveLearn.AdaptiveLearnView() },
                { typeof(GasFlowRecommendation.GasFlowRecommendationViewModel), () => new GasFlowRecommendation.GasFlowRecommendationView() },
                { typeof(GateAdjustment.GateAdjustmentViewModel), () => new GateAdjustment.GateAdjustmentView() },
            };
            _openWindows = new Dictionary<DialogType, Window>();
        }

        public void Show(DialogType dialogType, IDevice device, IDataManager dataManager)
        {
            // The modal result is discarded; callers that need it use the typed methods below.
            ShowModal(_viewModels[dialogType](device, dataManager));
        }

        /// <summary>
        /// Opens the analyzer beside the main window, replacing an open one, and returns its view
        /// model; recordData selects the recorded data instead of the live chart's.
        /// </summary>
        public ChartAnalyzerViewModel ShowChartAnalyzer(IDevice device, IDataManager dataManager, bool recordData)
        {
            // A new view model is built on every call, so the analyzer never carries over state
            // from a window it replaces.
            var viewModel = new ChartAnalyzerViewModel(device, dataManager, recordData);
            ShowModeless(DialogType.ChartAnalyzer, viewModel);
            return viewModel;
        }

        public void ShowHelp(HelpViewModel viewModel)
        {
            // Unlike Show, the caller supplies the view model.
            ShowModeless(DialogType.Help, viewModel);
        }

        /// <summary>
        /// Closes the open dialog of this type, if any.
        /// </summary>
        public void Close(DialogType dialogType)
        {
            Window window;
            // Nothing happens for a type with no open window. This includes every modal dialog,
            // because modal dialogs are never entered in _openWindows.
            if (_openWindows.TryGetValue(dialogType, out window))
            {
                // Closing raises Closed, and the handler added in ShowModeless removes the entry.
                // If the view model cancels the close, the entry stays and the window remains
                // open.
                window.Close();
            }
        }

        public RecordDialogResult ShowRecordDialog(RecordViewModel viewModel)
        {
            ShowModal(viewModel);
            // This is the RecordDialogResult the view model set, read after the window has closed;
            // the window's bool Result is ignored here.
            return viewModel.Result;
        }

        public bool ShowChartSettingsDialog(ChartSettingsViewModel viewModel)
        {
            // True only when the view model closed the window with true; closing it any other way
            // gives false.
            return ShowModal(viewModel);
        }

        public bool ShowChartAnalyzerSettingsDialog(ChartAnalyzerSettingsViewModel viewModel)
        {
            return ShowModal(viewModel);
        }

        public void ShowWriteLearnDataDialog(IDevice device, LearnDataModel learnData)
        {
            // Returns nothing, so the caller cannot tell how the learn data dialog ended.
            ShowModal(new WriteLearnDataViewModel(device, learnData));
        }

        /// <summary>
        /// Returns false when the user gives up; otherwise deviceInfo holds the valve to connect to.
        /// </summary>
        public bool CreateCommunicationErrorWindow(IDevice device, ref DeviceInfo deviceInfo)
        {
            // The view model starts from the given deviceInfo. Whatever it holds when the dialog
            // closes is copied back through the ref argument, even when false is returned.
            var viewModel = new CommunicationErrorViewModel(deviceInfo);
            bool result = ShowModal(viewModel);
            deviceInfo = viewModel.DeviceInfo;
            return result;
        }

        private static ConnectViewModel CreateConnectViewModel(IDevice device)
        {
            // The variable is declared before it is assigned so the lambda can capture it. The
            // callback therefore must not run before the constructor returns, because viewModel is
            // still null until then.
            ConnectViewModel viewModel = null;
            // The view model calls back once connected or started offline, which closes the dialog.
            viewModel = new ConnectViewModel(device, () => viewModel.Close(true));
            return viewModel;
        }

        private bool ShowModal(DialogViewModel viewModel)
        {
            DialogWindow window = CreateWindow(viewModel);
            // ShowDialog blocks until the window closes. By then OnClosed has disposed the view
            // model, but the window's Result can still be read.
            window.ShowDialog();
            return window.Result;
        }

        private void ShowModeless(DialogType dialogType, DialogViewModel viewModel)
        {
            // The old window is closed before the new entry is stored because its Closed handler
            // removes this type's entry; if that handler ran later, it would drop the new window's
            // entry.
            Close(dialogType);
            DialogWindow window = CreateWindow(viewModel);
            _openWindows[dialogType] = window;
            // The handler captures dialogType and removes whatever entry the type has when it
            // runs.
            window.Closed += (sender, args) => _openWindows.Remove(dialogType);
            window.Show();
        }

        private DialogWindow CreateWindow(DialogViewModel viewModel)
        {
            // The view is looked up by the view model's runtime type before the window is
            // constructed, so an unlisted type throws KeyNotFoundException and no window is
            // created.
            var window = new DialogWindow(viewModel, _views[viewModel.GetType()]());
            Window owner = Application.Current.MainWindow;
            // A hidden or absent main window leaves the dialog without an owner, so it is not kept
            // above the main window or closed along with it.
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }
            return window;
        }
    }
}

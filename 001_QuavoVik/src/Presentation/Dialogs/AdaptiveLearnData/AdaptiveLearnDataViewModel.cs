/*
 * Backs the learn data dialog. It holds one learn data model, read either from the device or from
 * a file the user picks, and draws each available learn bank as a chart series. It can save that
 * model to a file, to the valve or to the clipboard. LoadFromValve and Load each replace the
 * shared model, then rebuild the chart, the bank table and the file path; an empty path marks the
 * valve as the source. Pressures are scaled by the unit last read from the valve, or by the
 * default mbar unit with factor 1.0. A device unit change reloads from the valve only while no
 * file is loaded, and OnDispose removes that subscription.
 */
using System;
using System.Windows;
using System.Windows.Input;
using C1.WPF.C1Chart;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.ChartLegend;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.AdaptiveLearnData
{
    internal class AdaptiveLearnDataViewModel : DialogViewModel
    {
        private readonly IDevice _device;
        private readonly ChartData _chartData;
        /// <summary>
        /// This is the fallback unit with factor 1.0. It is used until LoadFromValve sets
        /// _valvePressureUnit.
        /// </summary>
        private readonly LearnDataPressureUnit _defaultPressureUnit;

        private LearnDataModel _learnDataModel;
        private LearnDataPressureUnit _valvePressureUnit;

        private ChartLegendViewModel _chartLegendViewModel;
        private LearnBankViewModel _learnBankViewModel;
        private string _pressureAxisText;
        private string _learnDataFilePath;

        public string SerialNumber { get; private set; }

        /// <summary>
        /// The device must not be null, because IsConnected, AddToolBarButtons and GetSerialNumber
        /// all call it directly.
        /// </summary>
        public AdaptiveLearnDataViewModel(IDevice device)
            : base("Adaptive Learn Data")
        {
            CanResize = true;
            MinWidth = 1000;
            MinHeight = 700;

            _device = device;

            AddToolBarButtons();

            _defaultPressureUnit = new LearnDataPressureUnit("mbar", 1.0);
            _pressureAxisText = $"Pressure [{_defaultPressureUnit.Name}]";

            _chartData = new ChartData();

            // When no device is connected, no model exists yet, so every CanSave-gated command
            // stays disabled until a file is loaded.
            if (_device.IsConnected())
            {
                LoadFromValve();
            }

            if (_device != null)
            {
                _device.PressureUnitChanged += OnPressureUnitChanged;
            }

            SerialNumber = device.GetSerialNumber();

        }

        protected override void OnDispose()
        {
            if (_device != null)
            {
                _device.PressureUnitChanged -= OnPressureUnitChanged;
            }

            base.OnDispose();
        }

        private void AddToolBarButtons()
        {
            AddToolBarButton(new ToolBarButtonViewModel("Load from File", new BaseCommand(action => LoadFromFile(), canExecute => true), ToolbarButtonImage.Load));
            // CanSave disables saving until a model exists.
            AddToolBarButton(new ToolBarButtonViewModel("Save to File", new BaseCommand(action => SaveToFile(), CanSave), ToolbarButtonImage.Save));
            // The connection is checked only once, at construction, so the valve buttons do not
            // appear or disappear later.
            if (_device.IsConnected())
            {
                AddToolBarButton(new ToolBarButtonViewModel("Load from Valve", new BaseCommand(action => LoadFromValve(), canExecute => true), ToolbarButtonImage.Upload));
                AddToolBarButton(new ToolBarButtonViewModel("Save to Valve", new BaseCommand(action => SaveToValve(), CanSave), ToolbarButtonImage.Download));
            }
            AddHelpToolBarButton(HelpTopic.AdaptiveLearnData);
        }

        public ChartData ChartData => _chartData;

        public ChartLegendViewModel ChartLegendViewModel
        {
            get => _chartLegendViewModel;
            set
            {
                _chartLegendViewModel = value;
                OnPropertyChanged(() => ChartLegendViewModel);
            }
        }

        public LearnBankViewModel LearnBankViewModel
        {
            get => _learnBankViewModel;
            set
            {
                _learnBankViewModel = value;
                OnPropertyChanged(() => LearnBankViewModel);
            }
        }

        public string PressureAxisText
        {
            get => _pressureAxisText;
            set
            {
                _pressureAxisText = value;
                OnPropertyChanged(() => PressureAxisText);
            }
        }

        public string LearnDataFilePath
        {
            get => _learnDataFilePath;
            set
            {
                _learnDataFilePath = value;
                OnPropertyChanged(() => LearnDataFilePath);
            }
        }

        private void LoadFromValve()
        {
            // The new model is always marked Valve-sourced, which drops any file data loaded
            // before it.
            var learnData = _device.ReadLearnData();
            _valvePressureUnit = new LearnDataPressureUnit(learnData.PressureUnit, learnData.ScalingFactor);
            _learnDataModel = new LearnDataModel(LearnDataSource.Valve, learnData.PressureFullScale);

            foreach (var learnBank in learnData.LearnBanks)
            {
                var learnBankData = new LearnBankDataModel(learnBank.Name, learnBank.Data.Value);
                _learnDataModel.AddLearnBank(learnBankData);
            }

            InitializeChartData(_learnDataModel);

            LearnBankViewModel = new LearnBankViewModel(_learnDataModel);
            // The empty path tells OnPressureUnitChanged that the valve is the current source.
            LearnDataFilePath = string.Empty;
        }

        private void InitializeChartData(LearnDataModel learnData)
        {
            var colorIndex = 0;
            // Load never resets _valvePressureUnit, so after one valve read that unit's factor
            // also scales data loaded from a file.
            var pressureUnit = _valvePressureUnit ?? _defaultPressureUnit;
            var lineColors = ApplicationConfig.Instance.LineColors;

            // The old series are cleared first and colorIndex restarts at 0, so bank order alone
            // decides the colors on every reload.
            _chartData.Children.Clear();
            foreach (var learnBank in learnData.AvailableLearnBanks)
            {
                var series = new XYDataSeries();
                series.XValuesSource = learnBank.GetPositionValues();
                series.ValuesSource = learnBank.GetPressureValues(pressureUnit.ScalingFactor);
                series.Label = learnBank.Name;
                series.ConnectionStroke = new System.Windows.Media.SolidColorBrush(lineColors.GetColor(colorIndex++));
                series.ConnectionStrokeThickness = 1;
                series.SymbolSize = new Size(5, 5);
                // The symbols reuse the line brush, so the points and line of a bank share one
                // color.
                series.SymbolStroke = series.ConnectionStroke;
                series.SymbolFill = series.ConnectionStroke;
                _chartData.Children.Add(series);
            }

            PressureAxisText = $"Pressure [{pressureUnit.Name}]";
            // The legend is rebuilt over the new series collection, so it lists only the current
            // banks.
            ChartLegendViewModel = new ChartLegendViewModel(_chartData.Children);
        }

        private void SaveToValve()
        {
            // A file model is passed to the write dialog, but a valve model is passed as null. In
            // the valve case the valve is read again after the dialog call returns, so the chart
            // shows its current data.
            LearnDataModel learnDataToWrite = null;
            // _learnDataModel is dereferenced without a check; the command's CanSave gate keeps it
            // non-null here.
            if (_learnDataModel.Source == LearnDataSource.File)
            {
                learnDataToWrite = _learnDataModel;
            }

            DialogFactory.Instance.ShowWriteLearnDataDialog(_device, learnDataToWrite);

            if (_learnDataModel.Source == LearnDataSource.Valve)
            {
                LoadFromValve();
            }
        }

        private void SaveToFile()
        {
            // The suggested file name is derived from "LearnData.csv" and the device serial
            // number.
            var fileName = FileDialog.GetDefaultFileName("LearnData.csv", SerialNumber);

            var filePath = FileDialog.SaveFile(
                FileDialogType.LearnData,
                fileName);

            // A null path skips saving entirely.
            if (filePath != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    var learnDataPersistence = new LearnDataPersistence();
                    learnDataPersistence.Save(filePath, _learnDataModel);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error writing to file: " + ex.Message, "CPA");
                }

                // This reset comes after the catch, so the cursor is restored even after a write
                // error has been reported.
                Mouse.OverrideCursor = null;
            }
        }

        private bool CanSave(object args)
        {
            return (_learnDataModel != null);
        }

        private void LoadFromFile()
        {
            var filePath = FileDialog.LoadFile(FileDialogType.LearnData);

            if (filePath != null)
            {
                Load(filePath);
            }
        }

        /// <summary>
        /// A null result also clears _learnDataModel. The previous chart stays on screen, but
        /// CanSave becomes false, for Save to Valve and Copy too.
        /// </summary>
        private void Load(string filePath)
        {
            var persistence = new LearnDataPersistence();
            _learnDataModel = persistence.Load(filePath);
            if (_learnDataModel != null)
            {
                InitializeChartData(_learnDataModel);
                LearnBankViewModel = new LearnBankViewModel(_learnDataModel);
                // Only a successful load sets the path, which stops later device unit changes from
                // reloading the valve over the file data.
                LearnDataFilePath = filePath;
            }
            else
            {
                MessageBox.Show("No learn data found in the file.", "CPA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The view assigns this delegate when the view model becomes its data context. Until then
        /// a zoom request does nothing.
        /// </summary>
        public Action<ZoomMode> RequestZoom;
        private ICommand _zoomCommand;

        public ICommand ZoomCommand => _zoomCommand ?? (_zoomCommand = new BaseCommand(Zoom, canExecute => true));
        private void Zoom(object args)
        {
            // The command parameter must be a ZoomMode; any other value throws at this cast.
            var zoom = (ZoomMode)args;
            RequestZoom?.Invoke(zoom);
        }

        private ICommand _saveToClipboardCommand;
        public ICommand SaveToClipboardCommand =>
            _saveToClipboardCommand ??
            (_saveToClipboardCommand = new BaseCommand(SaveToClipboard, CanSave));

        private void SaveToClipboard(object args)
        {
            var persistence = new LearnDataPersistence();
            // The clipboard copy uses the same unit choice as the chart, so copied values match
            // the plot.
            var pressureUnit = _valvePressureUnit ?? _defaultPressureUnit;

            persistence.SaveToClipboard(_learnDataModel, pressureUnit);
        }

        private void OnPressureUnitChanged(object sender, EventArgs args)
        {
            // While a file is loaded, a device unit change leaves the chart and its axis text
            // unchanged.
            if (string.IsNullOrEmpty(LearnDataFilePath))
            {
                // Valve is the actual source
                LoadFromValve();
            }
        }
    }
}

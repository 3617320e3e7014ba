using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.WPF.C1Chart;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.Chart;
using QuavoVik.Presentation.Controls.ChartColors;
using QuavoVik.Presentation.Controls.ChartLegend;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Dialogs.ChartAnalyzerSettings;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.ChartAnalyzer
{
    /// <summary>
    /// Shows recorded data, a copy of the live chart or chart data loaded from a file, with zoom,
    /// cursor and delta values, title and comment, and saves it as text or as a picture. Times are
    /// seconds from the first sample.
    /// </summary>
    internal class ChartAnalyzerViewModel : DialogViewModel
    {
        private readonly Data.ChartSettings _chartSettings;
        private RecordData _recordData;
        private ChartData _chartData;
        private ChartLegendViewModel _chartLegendViewModel;

        /// <summary>
        /// recordData chooses the data of the last recording; otherwise the live chart is copied.
        /// </summary>
        public ChartAnalyzerViewModel(IDevice device, IDataManager dataManager, bool recordData)
            : base("Chart Analyzer")
        {
            CanResize = true;
            MinWidth = 800;
            MinHeight = 600;

            _chartSettings = ApplicationConfig.Instance.Chart;
            // The analyzer's axes are its own, so zooming here leaves the live chart alone.
            AxisX = new AxisViewModel(new AxisSettings("Time [s]"));
            Axis1 = new AxisViewModel(new AxisSettings(_chartSettings.Axis1.Name) { AllowLog = true, IsLog = _chartSettings.Axis1.IsLog });
            Axis2 = new AxisViewModel(new AxisSettings(_chartSettings.Axis2.Name) { AllowLog = true, IsLog = _chartSettings.Axis2.IsLog });

            AddToolBarButton(new ToolBarButtonViewModel("Load", new BaseCommand(args => Load()), ToolbarButtonImage.Load));
            AddToolBarButton(new ToolBarButtonViewModel("Save", new BaseCommand(args => Save()), ToolbarButtonImage.Save));
            AddToolBarButton(new ToolBarButtonViewModel("Copy", new BaseCommand(args => new ChartDataPersistence(_recordData).SaveToClipboard()), ToolbarButtonImage.None));
            AddToolBarButton(new ToolBarButtonViewModel("Paste", new BaseCommand(args => LoadFromClipboard()), ToolbarButtonImage.None));
            AddToolBarButton(new ToolBarButtonViewModel("Settings", new BaseCommand(args => ShowSettings()), ToolbarButtonImage.Settings));
            AddZoomButton("Zoom X", ZoomMode.X);
            AddZoomButton("Zoom Y", ZoomMode.Y);
            AddZoomButton("Zoom XY", ZoomMode.XY);
            AddZoomButton("Zoom Y1", ZoomMode.Y1);
            AddZoomButton("Zoom Y2", ZoomMode.Y2);
            AddZoomButton("Auto Y", ZoomMode.None);
            AddZoomButton("Undo", ZoomMode.Undo);
            AddZoomButton("Redo", ZoomMode.Redo);
            AddZoomButton("Reset", ZoomMode.Reset);
            AddHelpToolBarButton(HelpTopic.ChartAnalyzer);

            SetRecordData(recordData ? dataManager.LoadRecordData() : new RecordData(device, dataManager));
        }

        private void AddZoomButton(string text, ZoomMode zoomMode)
        {
            AddToolBarButton(new ToolBarButtonViewModel(text, new BaseCommand(args => RequestZoom(zoomMode)), ToolbarButtonImage.None));
        }

        #region View

        public Action<ZoomMode> RequestZoom { get; set; }

        /// <summary>
        /// Whether the axis (0 time, 1 left, 2 right) is zoomed in.
        /// </summary>
        public Func<int, bool> RequestZoomState { get; set; }

        public Func<RenderTargetBitmap> RequestBitmap { get; set; }

        public Axis C1AxisX { get; set; }

        public Axis C1Axis1 { get; set; }

        public Axis C1Axis2 { get; set; }

        public AxisViewModel AxisX { get; private set; }

        public AxisViewModel Axis1 { get; private set; }

        public AxisViewModel Axis2 { get; private set; }

        public ChartData ChartData
        {
            get { return _chartData; }
        }

        public ChartLegendViewModel ChartLegendViewModel
        {
            get { return _chartLegendViewModel; }
        }

        public IEnumerable<ParameterData> ParameterData
        {
            get { return _recordData.ParameterData; }
        }

        public string ChartTitle
        {
            get { return _recordData.ChartTitle; }
            set { _recordData.ChartTitle = value; }
        }

        public string ChartComment
        {
            get { return _recordData.ChartComment; }
            set { _recordData.ChartComment = value; }
        }

        public Visibility CommentVisibility => _chartSettings.ShowComment ? Visibility.Visible : Visibility.Collapsed;

        public Visibility CursorValuesVisibility => _chartSettings.ShowCursorValues ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DeltaValuesVisibility => _chartSettings.ShowDeltaValues ? Visibility.Visible : Visibility.Collapsed;

        public Brush GridStroke => _chartSettings.ShowGrid ? Brushes.LightGray : null;

        #endregion

        /// <summary>
        /// Shows new data: the chart series, the legend with the series' visibility, and the axes,
        /// fixed where the data brings its own axis limits and auto-scaled otherwise.
        /// </summary>
        private void SetRecordData(RecordData recordData)
        {
            _recordData = recordData;
            ApplyAxisSettings(AxisX, recordData.AxisX);
            ApplyAxisSettings(Axis1, recordData.Axis1);
            ApplyAxisSettings(Axis2, recordData.Axis2);
            InitializeChartData();
            CalculateAxisAutoScale(false);
            OnPropertyChanged(() => ParameterData);
            OnPropertyChanged(() => ChartTitle);
            OnPropertyChanged(() => ChartComment);
        }

        private static void ApplyAxisSettings(AxisViewModel axis, AxisSettings settings)
        {
            AxisSettings axisSettings = axis.AxisSettings;
            if (settings != null)
            {
                axisSettings.Update(false, settings.Min, settings.Max, settings.IsLog);
            }
            else
            {
                axisSettings.Update(true, axisSettings.Min, axisSettings.Max, axisSettings.IsLog);
            }
        }

        /// <summary>
        /// One series per data series in the same order; series of the right axis name it by the
        /// x:Name of that axis in the view.
        /// </summary>
        private void InitializeChartData()
        {
            _chartData = new ChartData();
            foreach (var series in _recordData.DataSeries)
            {
                var dataSeries = new XYDataSeries
                {
                    ConnectionStrokeThickness = 1,
                    XValuesSource = _recordData.TimeSeconds,
                    ValuesSource = series.Values,
                    Label = series.Name,
                    ConnectionStroke = new SolidColorBrush(series.Color),
                    Tag = series
                };
                if (series.DisplayAxis == DisplayAxis.Right)
                {
                    dataSeries.AxisY = "AxisRight";
                }
                if (_chartSettings.ShowDataPoints)
                {
                    dataSeries.SymbolSize = new Size(5, 5);
                    dataSeries.SymbolStroke = dataSeries.ConnectionStroke;
                    dataSeries.SymbolFill = dataSeries.ConnectionStroke;
                }
                _chartData.Children.Add(dataSeries);
            }

            _chartLegendViewModel = new ChartLegendViewModel(_chartData.Children);
            // Series hidden in the live chart stay hidden here.
            _chartLegendViewModel.UpdateVisibleStates(_recordData.DataSeries);
            _chartLegendViewModel.VisibleStateChanged += (sender, args) => CalculateAxisAutoScale(true);
            OnPropertyChanged(() => ChartData);
            OnPropertyChanged(() => ChartLegendViewModel);
        }

        /// <summary>
        /// Sets the limits of the auto-scaled axes from the visible series: with visibleRange from
        /// the data in the time range shown, with the value axes' zoom reset so the new limits show
        /// whole; otherwise from all data, the time axis included.
        /// </summary>
        public void CalculateAxisAutoScale(bool visibleRange)
        {
            double minTime = double.NegativeInfinity;
            double maxTime = double.PositiveInfinity;
            if (visibleRange)
            {
                AxisValues timeRange = AxisValues.Calculate(C1AxisX);
                minTime = timeRange.Min;
                maxTime = timeRange.Max;
            }
            else if (AxisX.AutoScale && _recordData.TimeSeconds.Any())
            {
                AxisX.Min = _recordData.TimeSeconds.First();
                // A single sample still gets a range of one second.
                AxisX.Max = Math.Max(_recordData.TimeSeconds.Last(), AxisX.Min + 1);
            }

            AutoScale(Axis1, DisplayAxis.Left, minTime, maxTime, visibleRange ? C1Axis1 : null);
            AutoScale(Axis2, DisplayAxis.Right, minTime, maxTime, visibleRange ? C1Axis2 : null);
        }

        private void AutoScale(AxisViewModel axis, DisplayAxis displayAxis, double minTime, double maxTime, Axis c1Axis)
        {
            if (axis.AutoScale)
            {
                var series = _recordData.DataSeries.Where(item => item.Visible && item.DisplayAxis == displayAxis);
                ChartAutoScale.SetAxisLimits(axis, series, _recordData, minTime, maxTime);
                if (c1Axis != null)
                {
                    c1Axis.Scale = 1;
                    c1Axis.Value = 0.5;
                }
            }
        }

        #region Save and load

        /// <summary>
        /// A ".png", ".jpg" or ".bmp" file gets a picture of the chart, any other file the data.
        /// </summary>
        private void Save()
        {
            string filePath = FileDialog.SaveFile(FileDialogType.ChartAnalyzer, null);
            if (filePath != null)
            {
                switch (Path.GetExtension(filePath).ToLowerInvariant())
                {
                    case ".png":
                        SavePicture(filePath, new PngBitmapEncoder());
                        break;
                    case ".jpg":
                        SavePicture(filePath, new JpegBitmapEncoder());
                        break;
                    case ".bmp":
                        SavePicture(filePath, new BmpBitmapEncoder());
                        break;
                    default:
                        Save(filePath);
                        break;
                }
            }
        }

        /// <summary>
        /// Saves the visible series. Zoomed or fixed axes are saved with the range shown, and a
        /// zoomed time axis keeps only the rows in its range.
        /// </summary>
        public void Save(string filePath)
        {
            _recordData.AxisX = GetShownAxis(0, C1AxisX, AxisX);
            _recordData.Axis1 = GetShownAxis(1, C1Axis1, Axis1);
            _recordData.Axis2 = GetShownAxis(2, C1Axis2, Axis2);
            new ChartDataPersistence(_recordData).SaveToFile(filePath);
        }

        private AxisSettings GetShownAxis(int index, Axis c1Axis, AxisViewModel axis)
        {
            if (!RequestZoomState(index) && axis.AutoScale)
            {
                return null;
            }

            AxisValues values = AxisValues.Calculate(c1Axis);
            var settings = new AxisSettings();
            settings.Update(false, values.Min, values.Max, axis.IsLog);
            return settings;
        }

        public void SavePicture(string filePath, BitmapEncoder encoder)
        {
            encoder.Frames.Add(BitmapFrame.Create(RequestBitmap()));
            using (FileStream stream = File.Create(filePath))
            {
                encoder.Save(stream);
            }
        }

        private void Load()
        {
            string filePath = FileDialog.LoadFile(FileDialogType.ChartAnalyzer);
            if (filePath != null)
            {
                var recordData = new RecordData();
                Load(recordData, () => new ChartDataPersistence(recordData).LoadFromFile(filePath));
            }
        }

        private void LoadFromClipboard()
        {
            var recordData = new RecordData();
            Load(recordData, () => new ChartDataPersistence(recordData).LoadFromClipboard());
        }

        /// <summary>
        /// A file that cannot be read leaves the data shown as it is.
        /// </summary>
        private void Load(RecordData recordData, Action load)
        {
            try
            {
                load();
                RequestZoom(ZoomMode.Reset);
                SetRecordData(recordData);
            }
            catch (FileFormatException ex)
            {
                MessageBox.Show(ex.Message, "Chart Analyzer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// The dialog opens with the limits the axes are drawn with, so OK without changes leaves
        /// the view as it is.
        /// </summary>
        private void ShowSettings()
        {
            ChartAutoScale.StoreDrawnLimits(AxisX.AxisSettings, C1AxisX);
            ChartAutoScale.StoreDrawnLimits(Axis1.AxisSettings, C1Axis1);
            ChartAutoScale.StoreDrawnLimits(Axis2.AxisSettings, C1Axis2);
            var colors = _recordData.DataSeries.Select((series, index) => new ChartColorItemViewModel(
                series.Name, series.Color, color => UpdateChartColor(index, color))).ToArray();
            var viewModel = new ChartAnalyzerSettingsViewModel(
                new[] { AxisX.AxisSettings, Axis1.AxisSettings, Axis2.AxisSettings },
                new ChartColorsViewModel(colors),
                VisibilitySettingsChanged);
            if (DialogFactory.Instance.ShowChartAnalyzerSettingsDialog(viewModel))
            {
                CalculateAxisAutoScale(false);
            }
        }

        /// <summary>
        /// A hidden series takes the new colour when it is shown again.
        /// </summary>
        private void UpdateChartColor(int index, Color color)
        {
            var series = _recordData.DataSeries[index];
            series.Color = color;
            if (series.Visible)
            {
                _chartData.Children[index].ConnectionStroke = new SolidColorBrush(color);
            }
            _chartLegendViewModel.UpdateColors();
        }

        private void VisibilitySettingsChanged()
        {
            InitializeChartData();
            OnPropertyChanged(() => CommentVisibility);
            OnPropertyChanged(() => CursorValuesVisibility);
            OnPropertyChanged(() => DeltaValuesVisibility);
            OnPropertyChanged(() => GridStroke);
        }

        #endregion
    }
}

/*
 * Drives the live chart. Each NewData event from the data manager recomputes the time window,
 * trims and thins the samples and sets the X and Y axis limits, all inside one chart batch opened
 * and closed through RequestChartUpdate. InitializeChartData builds one chart series per
 * ValveDataSeries, in the same order and tagged with its source, and FilterData relies on that
 * order to feed values by index. The legend view model is rebuilt with the series and keeps the
 * old items' visibility. Commands cover start and stop, recording, clearing, analysis and the
 * content and settings dialogs, which write back into the shared chart settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF.C1Chart;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.ChartColors;
using QuavoVik.Presentation.Controls.ChartLegend;
using QuavoVik.Presentation.Controls.StatusButton;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Dialogs.ChartSettings;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;
using Color = System.Windows.Media.Color;

namespace QuavoVik.Presentation.Controls.Chart
{
    internal class ChartViewModel : BaseViewModel
    {
        private readonly IDevice _device;
        private readonly IDataManager _dataManager;

        private ChartData _chartData;
        private readonly AxisViewModel _axis1ViewModel, _axis2ViewModel;
        private readonly StatusButtonViewModel _recordButtonViewModel;
        private readonly ChartSettings _chartSettings;
        /// <summary>
        /// Static, so every ChartViewModel shares one legend; InitializeChartData reads the
        /// previous legend before replacing it, so visibility carries over.
        /// </summary>
        private static ChartLegendViewModel _chartLegendViewModel;
        private double _axisXMin, _axisXMax;
        private IEnumerable _axisXLabels;

        public bool ScrollEnabled { get; set; }

        /// <summary>
        /// Upper bound on the number of points handed to ChartFilter when thinning samples for
        /// display.
        /// </summary>
        private const int MaxDisplayDataPoints = 30000;

        public ChartViewModel(IDevice device, IDataManager dataManager)
        {
            _device = device;
            _dataManager = dataManager;
            _dataManager.DataSeriesChanged += DataSeriesChanged;
            _dataManager.NewData += UpdateChart;
            _dataManager.RunningStateChanged += RunningStateChanged;
            _chartData = new ChartData();
            InitializeChartData();
            _chartSettings = ApplicationConfig.Instance.Chart;
            _axis1ViewModel = new AxisViewModel(ApplicationConfig.Instance.Chart.Axis1);
            _axis2ViewModel = new AxisViewModel(ApplicationConfig.Instance.Chart.Axis2);
            // Recording can always be toggled; the button's active state is also set again from
            // the data manager after every chart update.
            _recordButtonViewModel = new StatusButtonViewModel("Record",
                new BaseCommand(RecordData, (canExecute) =>
                {
                    return true;
                }));
        }

        private void InitializeChartData()
        {
            // Clearing first keeps exactly one chart series per ValveDataSeries, in the data
            // manager's order.
            _chartData.Children.Clear();

            foreach (ValveDataSeries series in _dataManager.ChartData.DataSeries)
            {
                var dataSeries = new XYDataSeries
                {
                    ConnectionStrokeThickness = 1,
                    RenderMode = RenderMode.Bitmap
                };

                // Only right-axis series get an AxisY name; left-axis ones leave it unset, which
                // LegendItemViewModel reads as the left axis.
                if (series.DisplayAxis == DisplayAxis.Right)
                {
                    dataSeries.AxisY = "AxisRight";
                }
                dataSeries.Label = series.Name;
                dataSeries.ConnectionStroke = new SolidColorBrush(series.Color);
                // The Tag links the chart series back to its source; the legend and
                // UpdateChartColors read it from there.
                dataSeries.Tag = series;
                _chartData.Children.Add(dataSeries);
            }

            // Taken before the property is replaced, so visibility can be copied across by
            // parameter id.
            var oldViewModel = ChartLegendViewModel;
            // Chart items may change when the old view model is visible
            ChartLegendViewModel = new ChartLegendViewModel(_chartData.Children);
            if (oldViewModel != null)
            {
                ChartLegendViewModel.UpdateVisibleStates(oldViewModel);
            }
        }

        public ChartData ChartData
        {
            get
            {
                // Each read replaces the stored ChartData with a fresh one and rebuilds all its
                // series and the legend, so the instance returned is the one later updates write
                // into.
                _chartData = new ChartData();
                InitializeChartData();
                return _chartData;
            }
        }

        public ChartLegendViewModel ChartLegendViewModel
        {
            get
            {
                return _chartLegendViewModel;
            }
            set
            {
                _chartLegendViewModel = value;
                OnPropertyChanged(() => ChartLegendViewModel);
            }
        }

        public StatusButtonViewModel RecordButtonViewModel
        {
            get { return _recordButtonViewModel; }
        }

        private void UpdateChart(object sender, EventArgs args)
        {
            // Opens a chart batch; every axis and data change below is applied before the closing
            // ChartUpdate(true).
            ChartUpdate(false);
            DateTime endTime = DateTime.Now;
            DateTime roundedEndTime;
            if (ScrollEnabled)
            {
                roundedEndTime = endTime;
            }
            else
            {
                // Without scrolling, the end is cut to the whole second and moved to the next even
                // second: 12:00:03.4 becomes 12:00:04 and 12:00:04.7 becomes 12:00:06, so the
                // right edge stays put for two seconds at a time.
                roundedEndTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, endTime.Second);
                roundedEndTime = roundedEndTime.AddSeconds(roundedEndTime.Second % 2 == 0 ? 2 : 1);
            }

            // The window reaches back ChartTimeRange from the end; if the first sample is newer,
            // the window starts there instead. With no samples FirstOrDefault gives
            // DateTime.MinValue, so the computed start is kept.
            DateTime startTime = roundedEndTime.Subtract(_chartSettings.ChartTimeRange);
            if (_dataManager.ChartData.TimeStamps.FirstOrDefault() > startTime)
            {
                startTime = _dataManager.ChartData.TimeStamps.First();
            }

            // Keeps the X range at least one second wide, so a single sample at the end time still
            // gets a non-zero span.
            if (roundedEndTime - startTime < TimeSpan.FromSeconds(1))
            {
                roundedEndTime = roundedEndTime.AddSeconds(1);
            }

            // The limits are OLE Automation dates, a count of days held in a double.
            AxisXMax = roundedEndTime.ToOADate();
            AxisXMin = startTime.ToOADate();

            // Given the window start after the limits are set and before FilterData reads the
            // remaining samples.
            _dataManager.ChartData.TrimStart(startTime);

            FilterData();

            // Y limits are recomputed only for axes in auto-scale mode; manual limits from
            // AxisSettings stay as they are.
            CalculateAxisMinMax(_axis1ViewModel, DisplayAxis.Left);
            CalculateAxisMinMax(_axis2ViewModel, DisplayAxis.Right);

            // Just two labels, the start and end times, placed at the two ends of the axis.
            AxisXLabels = new KeyValuePair<object, double>[]
            {
                new KeyValuePair<object, double>(startTime.ToLongTimeString(), AxisXMin),
                new KeyValuePair<object, double>(roundedEndTime.ToLongTimeString(), AxisXMax),
            };
            ChartUpdate(true);
            _recordButtonViewModel.IsActive = _dataManager.IsRecording;
        }

        private void FilterData()
        {
            // The same step is used for the time stamps and for every series, so the thinned X and
            // Y lists stay paired by index.
            int step = ChartFilter.CalculateFilterStep(_dataManager.ChartData.Count, MaxDisplayDataPoints);

            IList<DateTime> times = ChartFilter.FilterArray(_dataManager.ChartData.TimeStamps, step);

            int i = 0;
            foreach (ValveDataSeries rawSeries in _dataManager.ChartData.DataSeries)
            {
                IList<double> values = ChartFilter.FilterArray(rawSeries.Values, step);

                // Children[i] matches the i-th DataSeries because InitializeChartData builds them
                // in that order, and DataSeriesChanged rebuilds them.
                var dataSeries = (XYDataSeries)_chartData.Children[i++];
                dataSeries.XValuesSource = times;
                dataSeries.ValuesSource = values;
            }
        }

        private void CalculateAxisMinMax(AxisViewModel axis, DisplayAxis displayAxis)
        {
            if (axis.AutoScale)
            {
                // Hidden series are left out, so the automatic range fits only what is drawn on
                // this axis.
                var series = _dataManager.ChartData.DataSeries
                    .Where((item) => item.Visible && item.DisplayAxis == displayAxis);
                ChartAutoScale.SetAxisLimits(axis, series);
            }
        }

        private void DataSeriesChanged(object sender, EventArgs args)
        {
            InitializeChartData();
        }

        public double AxisXMin
        {
            get { return _axisXMin; }
            set
            {
                _axisXMin = value;
                OnPropertyChanged(() => AxisXMin);
            }
        }

        public double AxisXMax
        {
            get { return _axisXMax; }
            set
            {
                _axisXMax = value;
                OnPropertyChanged(() => AxisXMax);
            }
        }

        public IEnumerable AxisXLabels
        {
            get { return _axisXLabels; }
            set
            { 
                _axisXLabels = value;
                OnPropertyChanged(() => AxisXLabels);
            }
        }

        public AxisViewModel Axis1
        {
            get
            {
               return _axis1ViewModel;
            }
        }

        public AxisViewModel Axis2
        {
            get
            {
                return _axis2ViewModel;
            }
        }

        private ICommand _clearCommand;
        public ICommand ClearCommand
        {
            get
            {
                if (_clearCommand == null)
                {
                    _clearCommand = new BaseCommand(Clear, CanClear);
                }
                return _clearCommand;
            }
        }

        private void Clear(object parameter)
        {
            _dataManager.Clear();
        }

        private bool CanClear(object parameter)
        {
            return true;
        }

        private ICommand _analyzeCommand;
        public ICommand AnalyzeCommand
        {
            get
            {
                if (_analyzeCommand == null)
                {
                    _analyzeCommand = new BaseCommand(Analyze, CanAnalyze);
                }
                return _analyzeCommand;
            }
        }

        private void Analyze(object args)
        {
            DialogFactory.Instance.ShowChartAnalyzer(_device, _dataManager, false);
        }

        private bool CanAnalyze(object args)
        {
            return true;
        }

        // Use RequestChartUpdate action to call ChartUpdate method from ChartView. ChartView.ChartUpdate method calls C1Charts BeginUpdate and EndUpdate methods.
        public Action<bool> RequestChartUpdate; 
        private void ChartUpdate(bool update)
        {
            // While no ChartView is attached nothing happens, and updates only change the bound
            // values.
            if (RequestChartUpdate != null)
            {
                RequestChartUpdate(update);
            }
        }

        private void RecordData(object args)
        {
            // The command toggles, asking for the opposite of the data manager's current recording
            // state.
            bool isRecording = !_dataManager.IsRecording;
            RecordData(isRecording);
        }

        private void RecordData(bool isRecording)
        {
            _dataManager.IsRecording = isRecording;
            _recordButtonViewModel.IsActive = isRecording;
            // Stopping a recording shows the record dialog.
            if (!isRecording)
            {
                _dataManager.ShowRecordDialog(false, true);
            }
        }

        private ICommand _chartContentCommand;
        public ICommand ChartContentCommand
        {
            get
            {
                if (_chartContentCommand == null)
                {
                    _chartContentCommand = new BaseCommand(ShowChartContentDialog, (canExecute) =>
                    {
                        // The chart content can't be changed while a recording runs.
                        return !_dataManager.IsRecording;
                    });
                }
                return _chartContentCommand;
            }
        }

        private void ShowChartContentDialog(object args)
        {
            DialogFactory.Instance.Show(DialogType.ChartContent, _device, null);
        }

        public double MinHeight
        {
            get
            {
                const int MinHeight1080P = 380;
                const int MinHeight768P = 320;
                // 380 by default, or 320 when the primary screen is at most 768 units high.
                int minHeight = MinHeight1080P;
                if (SystemParameters.PrimaryScreenHeight <= 768)
                {
                    minHeight = MinHeight768P;
                }
                return minHeight;
            }
        }

        private ICommand _startStopCommand;
        public ICommand StartStopCommand
        {
            get
            {
                if (_startStopCommand == null)
                {
                    _startStopCommand = new BaseCommand(StartStop, (canExecute) =>
                        {
                            return true;
                        });
                }
                return _startStopCommand;
            }
        }

        private void StartStop(object args)
        {
            // Toggles between running and stopped; RunningStateChanged then refreshes
            // StartStopText.
            if (_dataManager.IsRunning)
            {
                _dataManager.Stop();
            }
            else
            {
                _dataManager.Start();
            }
        }

        private void RunningStateChanged(object sender, EventArgs args)
        {
            OnPropertyChanged(() => StartStopText);
        }

        public string StartStopText
        {
            get
            {
                if (_dataManager.IsRunning)
                {
                    return "Stop";
                }
                return "Start";
            }
        }

        private ICommand _chartSettingsCommand;
        public ICommand ChartSettingsCommand
        {
            get
            {
                if (_chartSettingsCommand == null)
                {
                    _chartSettingsCommand = new BaseCommand(ShowChartSettingsDialog, (canExecute) =>
                    {
                        return true;
                    });
                }
                return _chartSettingsCommand;
            }
        }

        public Action<AxisSettings[]> RequestAxisSettings;

        private void ShowChartSettingsDialog(object args)
        {
            var axisSettings = new []
            {
                ApplicationConfig.Instance.Chart.Axis1,
                ApplicationConfig.Instance.Chart.Axis2
            };

            // The ChartView copies the shown range into the auto-scaled axes, so the dialog starts
            // from the limits currently on screen.
            RequestAxisSettings(axisSettings);

            LineColorSettings settings = ApplicationConfig.Instance.LineColors;
            var parameterColors = new List<ChartColorItemViewModel>();
            // Ten colour slots are offered whatever the number of series; a slot with no series
            // only updates the config.
            for (int i = 0; i < 10; i++)
            {
                // A copy for each pass, because all closures made in a for loop share its single
                // loop variable.
                int indexCapture = i;
                var name = string.Format("Parameter {0}", i + 1);
                parameterColors.Add(new ChartColorItemViewModel(name,
                                                                settings.GetColor(i),
                                                                (color) =>
                                                                {
                                                                    UpdateChartColors(indexCapture, color);
                                                                }));
            }

            var chartColors = new ChartColorsViewModel(parameterColors);

            var viewModel = new ChartSettingsViewModel(axisSettings, chartColors, _chartSettings.ChartTimeRange, _chartSettings.RecordTimeRange);
            // Only the time ranges wait for confirmation here; colour changes go through the
            // callbacks given to each item.
            if (DialogFactory.Instance.ShowChartSettingsDialog(viewModel))
            {
                _chartSettings.ChartTimeRange = viewModel.SelectedChartTimeRange.TimeSpan;
                _chartSettings.RecordTimeRange = viewModel.SelectedRecordTimeRange.TimeSpan;
            }
        }

        /// <summary>
        /// Saves the color in the config, then updates the source series and, if it is shown, its
        /// stroke. The legend brushes are then refreshed from ValveDataSeries.Color.
        /// </summary>
        private void UpdateChartColors(int index, Color color)
        {
            ApplicationConfig.Instance.LineColors.SetColor(index, color);
            // A slot past the shown series, for example slot 5 with three series, is only saved in
            // the config.
            if (index < _chartData.Children.Count)
            {
                var dataSeries = _chartData.Children[index];
                var valveSeries = (ValveDataSeries)dataSeries.Tag;
                valveSeries.Color = color;
                // A hidden series stays transparent; the legend gives it the new colour when it
                // is shown again.
                if (valveSeries.Visible)
                {
                    dataSeries.ConnectionStroke = new SolidColorBrush(valveSeries.Color);
                }
                // Rebuilds the legend brushes from each source series' colour.
                _chartLegendViewModel.UpdateColors();
            }
        }
    }
}

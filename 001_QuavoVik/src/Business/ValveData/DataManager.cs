using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Data;

namespace QuavoVik.Business.ValveData
{
    /// <summary>
    /// Collects data points from the update thread into a queue and moves them to the chart, and to
    /// the recorder, on the UI thread every 100 ms.
    /// </summary>
    class DataManager : IDataManager
    {
        #region Private Data Members

        private readonly IDisplayElement _displayElement;
        private readonly DispatcherTimer _timer;
        private readonly UpdateThread _updateThread;
        private readonly ParameterNames _parameterNames;
        private readonly RecordDataManager _recordManager;

        private ValveData _chartData;
        private bool _isRecording;
        private bool _isRunning;
        private int _scanRate;

        private readonly Queue<ValveDataPoint> _newDataPoints;
        private readonly object _lockObject;

        #endregion

        #region ITraceLogManager

        public ITraceLogManager TraceLog { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="updateThread"> </param>
        public DataManager(IDevice device, UpdateThread updateThread)
        {
            _displayElement = device.GetDisplayElement(DisplayElementType.Chart);
            _displayElement.ParametersChanged += ParametersChanged;
            _parameterNames = ParameterNames.Instance;
            _chartData = InitializeValveData();

            _newDataPoints = new Queue<ValveDataPoint>();
            _lockObject = new object();

            _recordManager = new RecordDataManager(device, this);

            _updateThread = updateThread;
            _updateThread.NewValveData += NewValveData;

            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(100);
            _timer.Tick += OnUpdateData;
            _timer.Start();

            // Starts running with a 20 ms scan-rate value, but the update thread is not told until
            // ScanRate is set.
            _isRunning = true;
            _scanRate = 20;
        }

        /// <summary>
        /// Disposes the current instance.
        /// </summary>
        public void Dispose()
        {
            _displayElement.ParametersChanged -= ParametersChanged;

            _updateThread.NewValveData -= NewValveData;

            _timer.Stop();
            _timer.Tick -= OnUpdateData;

            _recordManager.Dispose();
        }

        /// <summary>
        /// Initializes the valve data of the chart.
        /// </summary>
        /// <returns>The valve data</returns>
        private ValveData InitializeValveData()
        {
            var valveData = new ValveData();

            var index = 0;
            foreach (var parameter in _displayElement.Parameters)
            {
                if (parameter != null)
                {
                    var label = _parameterNames.GetName(parameter.Id, parameter.Name);
                    // The first five chart slots use the first axis and the rest the second; null
                    // slots still count toward the index but get no series, and the colour uses
                    // only the number of series actually added.
                    var axis = index < 5 ? DisplayAxis.Left : DisplayAxis.Right;

                    var colorSettings = ApplicationConfig.Instance.LineColors;
                    var color = colorSettings.GetColor(valveData.DataSeries.Count());

                    // Each series keeps 1024 points.
                    valveData.AddDataSeries(new ValveDataSeries(label, axis, color, parameter.Id, 1024));
                }

                index++;
            }

            return valveData;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Called when new valve data is available to the update thread.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The new valve data.</param>
        private void NewValveData(object sender, NewValveDataEventArgs args)
        {
            // Runs on the update thread, so the queue is guarded by the lock; points are dropped
            // while neither running nor recording.
            if (_isRunning || _isRecording)
            {
                lock (_lockObject)
                {
                    _newDataPoints.Enqueue(args.DataPoint);
                }
            }
        }

        /// <summary>
        /// Gets called when new valve data points are available.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arg">The event arguments.</param>
        private void OnUpdateData(object sender, EventArgs arg)
        {
            lock (_lockObject)
            {
                while (_newDataPoints.Count > 0)
                {
                    var dataPoint = _newDataPoints.Dequeue();
                    _chartData.AddDataPoint(dataPoint);

                    // Recording happens inside the lock so that IsRecording cannot change between
                    // points of one batch.
                    if (_isRecording)
                    {
                        _recordManager.WriteDataPoint(dataPoint);
                    }
                }
            }

            // Points still reach the chart data while stopped but recording, yet no NewData is
            // raised for them.
            if (_isRunning)
            {
                OnNewData(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the parameter list of the chart has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event arguments.</param>
        private void ParametersChanged(object sender, EventArgs args)
        {
            lock (_lockObject)
            {
                // Queued points belong to the old series layout and are discarded before the chart
                // data is rebuilt.
                _newDataPoints.Clear();
            }

            _chartData = InitializeValveData();

            // Raise event after data is initialized
            OnDataSeriesChanged(EventArgs.Empty);
        }

        #endregion

        #region IDataManager Interface

        /// <summary>
        /// Gets the current valve data.
        /// </summary>
        public IValveData ChartData
        {
            get { return _chartData; }
        }

        /// <summary>
        /// Gets or sets the recording state of the data manager.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                lock (_lockObject)
                {
                    return _isRecording;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _isRecording = value;
                    // Recording implies running: a stopped chart is started (and cleared) first.
                    // Stopping a recording leaves the chart as it is.
                    if (_isRecording && _isRunning == false)
                    {
                        Start(); // start if not yet started
                    }

                    if (_isRecording)
                    {
                        _recordManager.StartRecording();
                    }
                    else
                    {
                        _recordManager.StopRecording();
                    }
                }
            }
        }

        /// <summary>
        /// Stops the current chart analysis.
        /// </summary>
        public void Stop()
        {
            _isRunning = false;
            OnRunningStateChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Starts a new chart analysis.
        /// </summary>
        public void Start()
        {
            // Starting always clears the chart data first.
            Clear();
            _isRunning = true;
            OnRunningStateChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Returns if the chart analysis is running.
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// Clears the internal chart data.
        /// </summary>
        public void Clear()
        {
            _chartData.Clear();
            OnNewData(EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the data series have changed.
        /// </summary>
        public event EventHandler DataSeriesChanged;

        private void OnDataSeriesChanged(EventArgs args)
        {
            if (DataSeriesChanged != null)
            {
                DataSeriesChanged(this, args);
            }
        }

        /// <summary>
        /// Raised when new data is avaliable.
        /// </summary>
        public event EventHandler NewData;

        private void OnNewData(EventArgs args)
        {
            if (NewData != null)
            {
                NewData(this, args);
            }
        }

        /// <summary>
        /// Gets or sets the current scan rate.
        /// </summary>
        public int ScanRate
        {
            get { return _scanRate; }
            set
            {
                _scanRate = value;
                // The value is interpreted as milliseconds between update-thread reads.
                _updateThread.SetScanRate(TimeSpan.FromMilliseconds(_scanRate));
                OnScanRateChanged(EventArgs.Empty);
            }
        }

        public event EventHandler ScanRateChanged;

        private void OnScanRateChanged(EventArgs args)
        {
            if (ScanRateChanged != null)
            {
                ScanRateChanged(this, args);
            }
        }

        /// <summary>
        /// Raised when the running state is changing.
        /// </summary>
        public event EventHandler RunningStateChanged;

        private void OnRunningStateChanged(EventArgs args)
        {
            if (RunningStateChanged != null)
            {
                RunningStateChanged(this, args);
            }
        }

        public void ShowRecordDialog(bool communicationError, bool canAnalyze)
        {
            _recordManager.ShowRecordDialog(this, communicationError, canAnalyze);
        }

        public RecordData LoadRecordData()
        {
            return _recordManager.LoadRecordData();
        }

        public bool IsTraceLogRunning
        {
            get { return (TraceLog != null && TraceLog.IsRunning); }
        }

        public void SaveTraceLogData()
        {
            // Callers must check IsTraceLogRunning first; with no trace log this throws.
            TraceLog.Save();
        }
        #endregion
    }

    public class NewValveDataEventArgs : EventArgs
    {
        public ValveDataPoint DataPoint { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public NewValveDataEventArgs(ValveDataPoint dataPoint)
        {
            DataPoint = dataPoint;
        }
    }
}

/*
 * Polls a device on a background thread at a configurable scan rate and turns chart readings into
 * data points. Each cycle reads the chart, refreshes one display element in a fixed round-robin
 * order, checks parameter status at most once a second and reads the trace log string when
 * enabled, then sleeps until the next scheduled cycle. New chart values are published through
 * NewValveData and device failures through CommunicationError, both raised on the update thread
 * itself. The run flag and the scan rate are shared with other threads and guarded by one lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Business.ValveData
{
    public class UpdateThread
    {
        // Update thread
        private readonly Thread _updateThread;
        private readonly IDevice _device;
        /// <summary>
        /// Visible display elements to refresh, one per cycle. The list is built once in the
        /// constructor, so later visibility changes do not alter it.
        /// </summary>
        private readonly List<DisplayElementType> _updateSequence;
        /// <summary>
        /// Position of the next element in the sequence; wraps to 0 after the last.
        /// </summary>
        private int _updateIndex;

        // Trace Log
        private readonly ITraceLogParameters _traceLog;

        // Thread
        private bool _runThread;
        /// <summary>
        /// Copied into the timer at the start of every cycle, so SetScanRate takes effect from the
        /// next cycle.
        /// </summary>
        private TimeSpan _scanRate;
        /// <summary>
        /// Guards _runThread and _scanRate, which callers write and the update thread reads.
        /// </summary>
        private readonly object _lockObject;

        // --- UpdateDisplayState ---
        private DateTime _nextStatusUpdateCheck;

        /// <summary>
        /// Starts at DateTime.MinValue with ticks -1 so the first chart reading counts as a new
        /// data point.
        /// </summary>
        private UpdateTime _lastUpdateTime;

        public UpdateThread(IDevice device)
        {
            _device = device;
            _updateSequence = new List<DisplayElementType>();
            InitializeUpdateSequence();

            _traceLog = device.GetTraceLogParameters();

            // Thread
            _scanRate = TimeSpan.FromMilliseconds(20.0);
            _lockObject = new object();
            _lastUpdateTime = new UpdateTime(DateTime.MinValue, -1);

            // With no visible display element and no visible chart the thread is never created or
            // started; a chart alone is polled without a display element update.
            if (_updateSequence.Count > 0 || IsElementVisible(DisplayElementType.Chart))
            {
                _updateThread = new Thread(ThreadProc);
                InitializeThread();
            }
        }

        /// <summary>
        /// The order here is the refresh order. For example, with status, buttons and LED display
        /// visible at a 20 ms scan rate, each element is refreshed every third cycle, about every
        /// 60 ms.
        /// </summary>
        private void InitializeUpdateSequence()
        {
            if (IsElementVisible(DisplayElementType.ValveStatus))
            {
                _updateSequence.Add(DisplayElementType.ValveStatus);
            }

            if (IsElementVisible(DisplayElementType.Buttons))
            {
                _updateSequence.Add(DisplayElementType.Buttons);
            }

            if (IsElementVisible(DisplayElementType.LedDisplay))
            {
                _updateSequence.Add(DisplayElementType.LedDisplay);
            }

            if (IsElementVisible(DisplayElementType.PositionControls))
            {
                _updateSequence.Add(DisplayElementType.PositionControls);
            }

            if (IsElementVisible(DisplayElementType.PressureControls))
            {
                _updateSequence.Add(DisplayElementType.PressureControls);
            }

            _updateIndex = 0;
        }

        private bool IsElementVisible(DisplayElementType elementType)
        {
            return _device.GetDisplayElement(elementType).Visible;
        }

        private void InitializeThread()
        {
            RunThread = true;
            _updateThread.Name = "Update Thread";
            // A background thread does not keep the process alive after the foreground threads
            // end.
            _updateThread.IsBackground = true;
            // Invariant culture keeps number formatting on this thread independent of the user's
            // locale.
            _updateThread.CurrentCulture = CultureInfo.InvariantCulture;
            _updateThread.CurrentUICulture = CultureInfo.InvariantCulture;
            _updateThread.Start();
        }

        private void ThreadProc()
        {
            // Created on the update thread so its start time and stopwatch begin when polling
            // begins.
            UpdateTimer updateTimer = new UpdateTimer();
            while (RunThread)
            {
                try
                {
                    lock (_lockObject)
                    {
                        updateTimer.ScanRate = _scanRate;
                    }

                    // The chart is read every cycle; the other steps follow in this fixed order.
                    UpdateChart(updateTimer);
                    UpdateDisplayElement();
                    CheckForParameterStatusUpdates();
                    UpdateTraceLog();

                    // Not reached when an exception is thrown; after a device error the reconnect
                    // waits, after any other error the handler below.
                    updateTimer.WaitForNextCycle();
                }
                catch (DeviceException)
                {
                    OnCommunicationError();
                }
                catch (Exception)
                {
                    // Any other error is swallowed and the loop keeps its timing; the steps are
                    // tried again on the next cycle.
                    updateTimer.WaitForNextCycle();
                }
            }
        }

        public void Stop()
        {
            // Only clears the flag; the loop ends after its current cycle, including any sleep,
            // and the thread is not joined.
            RunThread = false;
        }

        private void UpdateDisplayElement()
        {
            if (_updateSequence.Count == 0)
            {
                return;
            }
            DisplayElementType elementToUpdate = GetNextDisplayElement();
            _device.UpdateDisplayElement(elementToUpdate);
        }

        private DisplayElementType GetNextDisplayElement()
        {
            DisplayElementType elementType = _updateSequence[_updateIndex];
            _updateIndex++;
            // Wraps so the sequence repeats; for example, with 2 elements the indices run 0, 1, 0,
            // 1.
            if (_updateIndex >= _updateSequence.Count)
            {
                _updateIndex = 0;
            }

            return elementType;
        }

        private void UpdateChart(UpdateTimer updateTimer)
        {
            IDisplayElement chartElement = _device.GetDisplayElement(DisplayElementType.Chart);
            if (chartElement.Visible)
            {
                // Get items
                int valveTicks = _device.UpdateDisplayElement(DisplayElementType.Chart);
                // Moves the cycle time forward if the read ran past whole scan periods, so the
                // point is stamped near the actual read time rather than at a missed slot.
                updateTimer.AdjustCycleTimeForMissedCycles();

                DateTime cycleTime = updateTimer.CycleTime;
                UpdateTime updateTime = new UpdateTime(cycleTime, valveTicks);
                if (updateTime.IsNewDataPoint(_lastUpdateTime))
                {
                    // Create datapoint
                    var values = chartElement.Parameters
                        .Where(param => param != null)
                        .Select(param => param.Value.ToDouble());

                    // Convert infinity to NaN
                    values = values.Select(item => double.IsInfinity(item) ? double.NaN : item);

                    ValveDataPoint dataPoint = new ValveDataPoint
                                               {
                                                   Timestamp = cycleTime,
                                                   Values = values.ToArray()
                                               };

                    // Raised on the update thread; the cycle continues only after all handlers
                    // return.
                    OnNewValveData(new NewValveDataEventArgs(dataPoint));
                }

                // Stored even when the reading was not new, so the next comparison is always
                // against the latest reading.
                _lastUpdateTime = updateTime;
            }
        }

        private bool RunThread
        {
            get
            {
                lock (_lockObject)
                {
                    return _runThread;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _runThread = value;
                }
            }
        }

        public void SetScanRate(TimeSpan scanRate)
        {
            lock (_lockObject)
            {
                _scanRate = scanRate;
            }
        }

        public event EventHandler<NewValveDataEventArgs> NewValveData;

        private void OnNewValveData(NewValveDataEventArgs args)
        {
            NewValveData?.Invoke(this, args);
        }

        public event EventHandler CommunicationError;

        private void OnCommunicationError()
        {
            CommunicationError?.Invoke(this, EventArgs.Empty);
        }

        private void CheckForParameterStatusUpdates()
        {
            DateTime now = DateTime.Now;
            // Limits the device status check to once per second at any scan rate; at 20 ms that is
            // about one cycle in fifty.
            if (now > _nextStatusUpdateCheck)
            {
                _device.CheckForParameterStatusUpdates();
                _nextStatusUpdateCheck = now.AddSeconds(1);
            }
        }

        private void UpdateTraceLog()
        {
            // Reads the trace data string only when the device offers a trace log and its enable
            // parameter is set.
            if (_traceLog.Available)
            {
                if (_traceLog.Enable.Value.ToBool())
                {
                    _device.Read(_traceLog.DataString);
                }
            }
        }
    }
}

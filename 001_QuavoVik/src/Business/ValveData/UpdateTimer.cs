/*
 * Schedules update cycles on a fixed grid of ScanRate steps from construction time. Elapsed time
 * comes from a stopwatch, so wall-clock changes after construction do not shift the grid.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace QuavoVik.Business.ValveData
{
    class UpdateTimer
    {
        private readonly Stopwatch _stopwatch;
        private readonly DateTime _startTime;

        public TimeSpan ScanRate { get; set; }

        public DateTime CycleTime { get; set; }

        public UpdateTimer()
        {
            _startTime = DateTime.Now;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
            CycleTime = _startTime;
        }

        private DateTime GetCurrentTime()
        {
            TimeSpan elapsedTime = _stopwatch.Elapsed;
            // An out-of-range stopwatch reading is shown to the user on the UI thread, but the
            // time is still returned and used.
            if (elapsedTime < TimeSpan.Zero || elapsedTime > TimeSpan.FromDays(3650))
            {
                App app = (App)Application.Current;
                Exception exception = new Exception("Invalid timer value detected: " + elapsedTime);
                app.Dispatcher.Invoke(() => app.DisplayException(exception));
            }

            return _startTime.Add(elapsedTime);
        }

        public void WaitForNextCycle()
        {
            DateTime currentTime = GetCurrentTime();
            if (ScanRate == TimeSpan.Zero)
            {
                CycleTime = currentTime;
                return;
            }

            // Advances at least one step and skips any slots already passed. For example, with
            // ScanRate 20 ms, CycleTime 100 ms and now 145 ms, CycleTime becomes 160 ms and the
            // thread sleeps 15 ms.
            do
            {
                CycleTime += ScanRate;
            }
            while (CycleTime < currentTime);

            TimeSpan delay = CycleTime - currentTime;
            // Delays of 1 ms or less are not slept, so the next cycle starts at once.
            if (delay > TimeSpan.FromMilliseconds(1))
            {
                Thread.Sleep(delay);
            }
        }

        public void AdjustCycleTimeForMissedCycles()
        {
            if (ScanRate > TimeSpan.Zero)
            {
                DateTime currentTime = GetCurrentTime();
                // Leaves CycleTime at most one ScanRate behind now; for example, with 20 ms steps,
                // CycleTime 100 and now 170, it stops at 160.
                while (CycleTime < currentTime - ScanRate)
                {
                    CycleTime += ScanRate;
                }
            }
        }
    }
}

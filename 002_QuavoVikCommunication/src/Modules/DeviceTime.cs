/*
 * Turns device tick counts into timestamps by anchoring tick zero to a known read time and the
 * task cycle length in seconds.
 */
using System;
using System.Globalization;
using QuavoVik.Communication.Interface;

namespace QuavoVik.Communication.Modules
{
    internal class DeviceTime : IDeviceTime
    {
        private readonly DateTime _startTime;
        private readonly double _taskCycleTime;
        private const string TimeFormat = "yyyy/MM/dd HH:mm:ss.ff";

        /// <summary>
        /// Works back to the device start time: a read at 12:00:10 with 1000 ticks at 0.01 s per
        /// tick gives 12:00:10 minus 10 s, which is 12:00:00.
        /// </summary>
        public DeviceTime(DateTime readTime, uint ticks, double taskCycleTime)
        {
            var timeSpan = ticks * taskCycleTime;
            _startTime = readTime.AddSeconds(-timeSpan);
            _taskCycleTime = taskCycleTime;
        }

        /// <summary>
        /// Adds ticks times cycle time to the anchored start; 500 ticks at 0.01 s gives the start
        /// plus 5 s, formatted with invariant culture.
        /// </summary>
        public string GetDeviceTimeFromTicks(uint ticks)
        {
            var timeSpan = ticks * _taskCycleTime;
            var deviceTime = _startTime.AddSeconds(timeSpan);
            return deviceTime.ToString(TimeFormat, DateTimeFormatInfo.InvariantInfo);
        }
    }
}

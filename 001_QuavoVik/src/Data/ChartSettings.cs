/*
 * Holds the chart's display defaults: a visible time range of 30 seconds, a zero record range, two
 * axes that allow logarithmic scaling, and view flags of which only the grid starts switched on.
 */
using System;

namespace QuavoVik.Data
{
    public class ChartSettings
    {
        public TimeSpan ChartTimeRange { get; set; }
        public TimeSpan RecordTimeRange { get; set; }
        /// <summary>
        /// The two axes are created once in the constructor, and their private setters keep code
        /// outside this class from replacing them.
        /// </summary>
        public AxisSettings Axis1 { get; private set; }
        public AxisSettings Axis2 { get; private set; }
        public bool ShowComment { get; set; }
        public bool ShowCursorValues { get; set; }
        public bool ShowDeltaValues { get; set; }
        public bool ShowDataPoints { get; set; }
        public bool ShowGrid { get; set; }

        public ChartSettings()
        {
            ChartTimeRange = TimeSpan.FromSeconds(30);
            RecordTimeRange = TimeSpan.Zero;  // ALL data

            Axis1 = new AxisSettings("Axis 1") { AllowLog = true };
            Axis2 = new AxisSettings("Axis 2") { AllowLog = true };
            ShowComment = false;
            ShowCursorValues = false;
            ShowDeltaValues = false;
            ShowDataPoints = false;
            ShowGrid = true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using C1.WPF.C1Chart;
using QuavoVik.Business.ValveData;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.Chart;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Contains all the logic required to set the limits for a chart axis
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    internal class ChartAutoScale
    {
        /// <summary>
        /// Copies the range the chart actually drew into the settings, so the settings dialog opens
        /// with the current limits: those of an auto-scaled axis, or of one a zoom marked as fixed,
        /// hold older ones.
        /// </summary>
        /// <param name="settings">Axis settings</param>
        /// <param name="axis">Chart axis</param>
        public static void StoreDrawnLimits(AxisSettings settings, Axis axis)
        {
            settings.Min = axis.ActualMin;
            settings.Max = axis.ActualMax;
        }

        /// <summary>
        /// Sets the axis limits based on the specified axis data series
        /// </summary>
        /// <param name="axis">Chart axis</param>
        /// <param name="dataSeries">Axis data series</param>
        public static void SetAxisLimits(AxisViewModel axis, IEnumerable<ValveDataSeries> dataSeries)
        {
            // When there are no series at all, the axis falls back to 0 to 100.
            if (dataSeries.Any())
            {
                IEnumerable<double> items =
                    from item in dataSeries.SelectMany(item => item.Values)
                    where !Double.IsNaN(item)
                    select item;

                // If every value is NaN, the axis limits are left unchanged.
                if (items.Any())
                {
                    double min = items.Min();
                    double max = items.Max();
                    // Equal limits are spread by one unit on each side. For example, all values 5
                    // give 4 to 6, so the chart never gets a zero range.
                    if (Math.Abs(max - min) < 0.000001)
                    {
                        min--;
                        max++;
                    }

                    axis.Min = min;
                    axis.Max = max;
                    return;
                }
            }
            else
            {
                axis.Min = 0;
                axis.Max = 100;
            }
        }

        /// <summary>
        /// Sets the axis limits based on the specified axis data series and the specified time interval.
        /// </summary>
        /// <param name="axis">Chart axis</param>
        /// <param name="dataSeries">Axis data series</param>
        /// <param name="recordData">Record data</param>
        /// <param name="minTime">Start time</param>
        /// <param name="maxTime">End time</param>
        public static void SetAxisLimits(AxisViewModel axis, IEnumerable<ValveDataSeries> dataSeries, RecordData recordData, double minTime, double maxTime)
        {
            // The flag records whether any reading was taken. When none is taken, the axis falls
            // back to 0 to 100.
            double min = 0;
            double max = 0;
            bool hasValue = false;

            // Every series must have at least as many values as there are time stamps. Indexes are
            // shared across the series.
            for (int ii = 0; ii < recordData.TimeSeconds.Count; ii++)
            {
                double timeInSeconds = recordData.TimeSeconds[ii];

                // Only take reading if it is between min and max time
                if (timeInSeconds > minTime && timeInSeconds < maxTime)
                {
                    foreach (ValveDataSeries item in dataSeries)
                    {
                        // NaN values are skipped, as in the other overload.
                        double value = item.Values[ii];

                        if (Double.IsNaN(value))
                        {
                            continue;
                        }

                        if (!hasValue)
                        {
                            min = value;
                            max = value;
                            hasValue = true;
                        }
                        else
                        {
                            min = Math.Min(min, value);
                            max = Math.Max(max, value);
                        }
                    }
                }
            }

            if (hasValue)
            {
                // Avoid scale limits that are the same value.
                // This will kill the chart as it will attempt to divide by zero when drawing the minor gridlines.
                if (Math.Abs(max - min) < 0.000001)
                {
                    min--;
                    max++;
                }

                axis.Min = min;
                axis.Max = max;
            }
            else
            {
                axis.Min = 0;
                axis.Max = 100;
            }
        }
    }
}

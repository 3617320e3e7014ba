/*
 * A single chart sample: the cycle time it was read at and its values in series order.
 */
using System;

namespace QuavoVik.Business.ValveData
{
    public class ValveDataPoint
    {
        // Timestamp
        public DateTime Timestamp { get; set; }
        // Values
        public double[] Values { get; set; }

        public ValveDataPoint()
        {
        }

        public ValveDataPoint(DateTime timestamp, double[] values)
        {
            Timestamp = timestamp;
            Values = values;
        }
    }
}

/*
 * Pairs a cycle time with a device tick count so the chart reader can skip repeated samples.
 */
using System;

namespace QuavoVik.Business.ValveData
{
    class UpdateTime
    {
        public DateTime PcDateTime { get; private set; }

        public int ValveTicks { get; private set; }

        public UpdateTime(DateTime pcDateTime, int valveTicks)
        {
            PcDateTime = pcDateTime;
            ValveTicks = valveTicks;
        }

        /// <summary>
        /// A reading is not new if the cycle time is unchanged, or if the ticks are nonzero and
        /// unchanged. For example, ticks of 0 compare only the times, while ticks of 57 after 57
        /// count as a repeat.
        /// </summary>
        public bool IsNewDataPoint(UpdateTime compare)
        {
            bool result = true;

            if (PcDateTime == compare.PcDateTime)
            {
                result = false;
            }
            // Only check valve ticks on valve that use it.
            else if ((ValveTicks != 0) && (ValveTicks == compare.ValveTicks))
            {
                result = false;
            }

            return result;
        }
    }
}

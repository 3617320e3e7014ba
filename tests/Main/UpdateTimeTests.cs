/*
 * Tests when an update counts as a new chart point: both the time slot and the valve's tick
 * counter must have changed.
 */
using System;
using QuavoVik.Business.ValveData;
using Xunit;

namespace QuavoVik.Tests.Main
{
    public class UpdateTimeTests
    {
        [Fact]
        public void ChartPointIsNewOnlyForANewSlotAndNewValveTicks()
        {
            var time = new DateTime(2024, 1, 1, 12, 0, 0);
            var last = new UpdateTime(time, 5);

            // Same time slot with a new tick: not a new point.
            Assert.False(new UpdateTime(time, 6).IsNewDataPoint(last));
            // 20 ms later falls in a new slot, but the tick is unchanged: not a new point.
            Assert.False(new UpdateTime(time.AddMilliseconds(20), 5).IsNewDataPoint(last));
            Assert.True(new UpdateTime(time.AddMilliseconds(20), 6).IsNewDataPoint(last));
            // A valve that sends no ticks repeats 0, so only the slot counts.
            Assert.True(new UpdateTime(time.AddMilliseconds(20), 0).IsNewDataPoint(new UpdateTime(time, 0)));
        }
    }
}

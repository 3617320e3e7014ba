using System;
using QuavoVik.Presentation.Dialogs.GateAdjustment;
using Xunit;

namespace QuavoVik.Tests.Main.Dialogs
{
    /// <summary>
    /// The gate adjustment's window for the measured distance and the adapted home offset.
    /// </summary>
    public class GateAdjustmentCalculationTests
    {
        [Fact]
        public void WindowAndAdaptedHomeOffsetFollowTheNominalDiameter()
        {
            var calculation = new GateAdjustmentCalculation(200);

            Assert.Equal(37.5, calculation.CalculateMeasuredDistanceMin(0.099), 9);
            Assert.Equal(40.5, calculation.CalculateMeasuredDistanceMax(0.099), 9);
            Assert.Equal(0.069, calculation.CalculateHomeOffsetAdaptation(0.084, 39), 9);
            // The centre of the window measured gives back the default offset.
            Assert.Equal(0.084, calculation.CalculateHomeOffsetAdaptation(0.099, 39), 9);
        }

        [Fact]
        public void UnknownNominalDiameterIsRefused()
        {
            Assert.Throws<ArgumentException>(() => new GateAdjustmentCalculation(0));
        }
    }
}

using C1.WPF.C1Chart;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Holds axis values
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    internal class AxisValues
    {
        public double Min { get; private set; }
        public double Max { get; private set; }
        public double Range { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        private AxisValues(double min, double max, double range)
        {
            Min = min;
            Max = max;
            Range = range;
        }

        /// <summary>
        /// Factory method
        /// </summary>
        public static AxisValues Calculate(Axis axis)
        {
            // The visible span is the full span times Scale. For example, Min 0, Max 100 and Scale
            // 0.2 give a range of 20.
            double range = (axis.ActualMax - axis.ActualMin) * axis.Scale;
            // Value positions the window within the span that is left over. With Value 0.5 in that
            // example, min = 0 + 0.5 * (100 - 20) = 40 and max = 60.
            double min = axis.ActualMin + axis.Value * (axis.ActualMax - axis.ActualMin - range);
            double max = min + range;

            return new AxisValues(min, max, range);
        }
    }
}

using C1.WPF.C1Chart;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Scale and value of the chart axes at one step of the zoom history
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    internal class ZoomState
    {
        private readonly double _axisXScale;
        private readonly double _axisXValue;
        private readonly double _axisY1Scale;
        private readonly double _axisY1Value;
        private readonly double _axisY2Scale;
        private readonly double _axisY2Value;

        /// <summary>
        /// Constructor; axisY2 may be null when the chart has no second Y axis
        /// </summary>
        public ZoomState(Axis axisX, Axis axisY1, Axis axisY2)
        {
            _axisXScale = axisX.Scale;
            _axisXValue = axisX.Value;
            _axisY1Scale = axisY1.Scale;
            _axisY1Value = axisY1.Value;
            if (axisY2 != null)
            {
                _axisY2Scale = axisY2.Scale;
                _axisY2Value = axisY2.Value;
            }
        }

        /// <summary>
        /// Sets the axes back to this state
        /// </summary>
        public void Restore(Axis axisX, Axis axisY1, Axis axisY2)
        {
            axisX.Scale = _axisXScale;
            axisX.Value = _axisXValue;
            axisY1.Scale = _axisY1Scale;
            axisY1.Value = _axisY1Value;
            if (axisY2 != null)
            {
                axisY2.Scale = _axisY2Scale;
                axisY2.Value = _axisY2Value;
            }
        }
    }
}

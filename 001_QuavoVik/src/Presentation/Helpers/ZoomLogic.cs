using System;
using System.Windows.Input;
using C1.WPF.C1Chart;
using QuavoVik.Presentation.Controls.Chart;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Contains all the logic required for zooming the chart axis
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    internal class ZoomLogic
    {
        private readonly C1Chart _chart;
        private readonly Axis _axisX;
        private readonly Axis _axisY1;
        private readonly Axis _axisY2;
        private ZoomMode _zoomMode;
        private double _fixedAxisScale;
        private double _fixedAxisValue;
        private double _axisY1OriginalScale;
        private double _axisY1OriginalValue;
        private AxisValues _axisY1OriginalValues;
        private ZoomHistory _zoomHistory;

        /// <summary>
        /// Current zoom mode
        /// </summary>
        public ZoomMode ZoomMode
        {
            get
            {
                return _zoomMode;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ZoomLogic(C1Chart chart)
        {
            _chart = chart;
            _zoomHistory = new ZoomHistory();

            // Axis are assumed to be in the correct order
            AxisCollection axes = _chart.View.Axes;
            // The chart must have at least two axes: X at index 0 and Y1 at index 1. Y2 is
            // optional.
            _axisX = axes[0];
            _axisY1 = axes[1];
            _axisY2 = axes.Count > 2 ? axes[2] : null;

            _chart.ActionEnter += Chart_OnActionEnter;
            _chart.ActionLeave += Chart_OnActionLeave;

            // XY zoom is the default. This also installs the zoom action.
            SetZoomMode(ZoomMode.XY);
        }

        /// <summary>
        /// Sets the zoom mode, use ZoomMode.Reset to reset to unzoomed view
        /// </summary>
        public void SetZoomMode(ZoomMode zoomMode)
        {
            _chart.BeginUpdate();

            _zoomMode = zoomMode;

            switch (zoomMode)
            {
                case ZoomMode.X:
                    // In X zoom, Y1 is remembered and its MinScale is pinned to the current scale
                    // so it cannot zoom further. The leave handler restores it.
                    _fixedAxisScale = _axisY1.Scale;
                    _fixedAxisValue = _axisY1.Value;
                    _axisY1.MinScale = _axisY1.Scale;
                    // A MinScale of 0.001 limits zooming in to one thousandth of the full span.
                    _axisX.MinScale = 0.001;
                    break;

                // All Y modes fix the X axis in the same way. Y1 and Y2 differ only in how Y2 is
                // synchronised after an action.
                case ZoomMode.Y:
                case ZoomMode.Y1:
                case ZoomMode.Y2:
                    _fixedAxisScale = _axisX.Scale;
                    _fixedAxisValue = _axisX.Value;
                    _axisX.MinScale = _axisX.Scale;
                    _axisY1.MinScale = 0.001;
                    break;

                // Without a zoom mode the action works as in XY; the view then auto-scales the Y
                // axes to the visible time range.
                case ZoomMode.None:
                case ZoomMode.XY:
                    _axisX.MinScale = 0.001;
                    _axisY1.MinScale = 0.001;
                    break;

                // Undo and Redo keep _zoomMode set to Undo or Redo, so after them no axis is fixed
                // or synchronised until another mode is chosen.
                case ZoomMode.Undo:
                    Undo();
                    break;

                case ZoomMode.Redo:
                    Redo();
                    break;

                case ZoomMode.Reset:
                    // Scale 1 with Value 0.5 shows the whole axis.
                    _axisX.Scale = 1;
                    _axisX.Value = 0.5;

                    _axisY1.Scale = 1;
                    _axisY1.Value = 0.5;

                    if (_axisY2 != null)
                    {
                        _axisY2.Scale = 1;
                        _axisY2.Value = 0.5;
                    }

                    // Reset always returns to XY mode and clears the undo and redo history.
                    _zoomMode = ZoomMode.XY;
                    _zoomHistory.Reset();

                    _axisX.MinScale = 0.001;
                    _axisY1.MinScale = 0.001;
                    break;
            }

            // Force cursor when directly setting control properties
            _chart.Actions.Clear();
            _chart.Actions.Add(new ZoomAction());

            _chart.EndUpdate();
        }

        /// <summary>
        /// Returns True if the specified axis are zoomed
        /// </summary>
        /// <param name="axis">Axis, see constants</param>
        /// <returns>True or False</returns>
        public bool IsZoomed(int axis)
        {
            bool isZoomed = false;

            switch (axis)
            {
                case 0: // X
                    isZoomed = !IsEqual(_axisX.Scale, 1);
                    break;

                case 1: // Y1
                    isZoomed = !IsEqual(_axisY1.Scale, 1);
                    break;

                case 2: // Y2
                    // For axis 2 this throws when the chart has no Y2 axis.
                    isZoomed = !IsEqual(_axisY2.Scale, 1);
                    break;
            }

            return isZoomed;
        }

        /// <summary>
        /// Tests equality of two double with tolerance
        /// </summary>
        private bool IsEqual(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < 0.00001;
        }

        /// <summary>
        /// Chart action enter event handler
        /// </summary>
        private void Chart_OnActionEnter(object sender, EventArgs args)
        {
            _chart.Cursor = Cursors.Hand;
            // The Y1 state is captured before the action, because Y2 is later synchronised from
            // the change in Y1. In Y2 mode, Y1 is restored from these values.
            _axisY1OriginalScale = _axisY1.Scale;
            _axisY1OriginalValue = _axisY1.Value;
            _axisY1OriginalValues = AxisValues.Calculate(_axisY1);

            // Every zoom or pan start is saved for undo, even if the action ends up changing
            // nothing.
            SaveZoomState();
        }

        /// <summary>
        /// Chart action leave event handler
        /// </summary>
        private void Chart_OnActionLeave(object sender, EventArgs args)
        {
            _chart.Cursor = Cursors.Arrow;

            // Reset applicable fixed axis
            switch (_zoomMode)
            {
                case ZoomMode.X:
                    _axisY1.Scale = _fixedAxisScale;
                    _axisY1.Value = _fixedAxisValue;
                    break;

                case ZoomMode.Y:
                case ZoomMode.Y1:
                case ZoomMode.Y2:
                    _axisX.Scale = _fixedAxisScale;
                    _axisX.Value = _fixedAxisValue;
                    break;
            }

            // Synchronise Y2 with Y1 for zoom Y, zoom XY and zoom Y2
            if (_zoomMode == ZoomMode.Y || _zoomMode == ZoomMode.XY || _zoomMode == ZoomMode.Y2)
            {
                if (_axisY2 != null)
                {
                    // Calculate relative Y1 limits before and after zooming
                    AxisValues axisY1Original = _axisY1OriginalValues;
                    AxisValues axisY1New = AxisValues.Calculate(_axisY1);
                    // This is the shift of Y1's lower edge as a fraction of its old range. For
                    // example, an old range of 40 to 60 and a new min of 45 give (45 - 40) / 20 =
                    // 0.25.
                    double axisY1MinRel = (axisY1New.Min - axisY1Original.Min) / axisY1Original.Range;

                    // Translate to Y2 limits before zooming
                    AxisValues axisY2Original = AxisValues.Calculate(_axisY2);
                    // The same fraction is applied to Y2. For example, a Y2 range of 0 to 200 with
                    // 0.25 gives a min of 50.
                    double axisY2Min = axisY1MinRel * axisY2Original.Range + axisY2Original.Min;

                    // Re-calculate Y2 scale and value
                    double axisY2Scale = _axisY2.Scale * (axisY1New.Range / axisY1Original.Range);
                    // This inverts AxisValues.Calculate to find the Value that puts Y2's window at
                    // axisY2Min. When the new scale is 1, the divisor is zero and the whole axis
                    // shows whatever the Value, so the Value is kept.
                    double axisY2Value = (axisY2Min - _axisY2.Min) / ((_axisY2.Max - _axisY2.Min) * (1 - axisY2Scale));
                    _axisY2.Scale = axisY2Scale;
                    if (!IsEqual(axisY2Scale, 1))
                    {
                        _axisY2.Value = axisY2Value;
                    }

                    if (_zoomMode == ZoomMode.Y2)
                    {
                        // Restore Y1 scale and value
                        _axisY1.Scale = _axisY1OriginalScale;
                        _axisY1.Value = _axisY1OriginalValue;
                    }
                }
            }

            // Set AutoScale to false when zoomed in
            SetAutoScale(_axisX);
            SetAutoScale(_axisY1);
            if (_axisY2 != null)
            {
                SetAutoScale(_axisY2);
            }
        }

        /// <summary>
        /// Saves the current zoom state
        /// </summary>
        private void SaveZoomState()
        {
            var zoomState = new ZoomState(_axisX, _axisY1, _axisY2);
            _zoomHistory.Zoom(zoomState);
        }

        /// <summary>
        /// Implements the undo part of the zoom history
        /// </summary>
        private void Undo()
        {
            var currentZoomState = new ZoomState(_axisX, _axisY1, _axisY2);
            var undoZoomState = _zoomHistory.Undo(currentZoomState);
            if (undoZoomState != null)
            {
                undoZoomState.Restore(_axisX, _axisY1, _axisY2);
            }
        }

        /// <summary>
        /// Implements the redo part of the zoom history
        /// </summary>
        private void Redo()
        {
            var currentZoomState = new ZoomState(_axisX, _axisY1, _axisY2);
            var redoZoomState = _zoomHistory.Redo(currentZoomState);
            if (redoZoomState != null)
            {
                redoZoomState.Restore(_axisX, _axisY1, _axisY2);
            }
        }

        /// <summary>
        /// Sets AutoScale to false if the axis are zoomed in
        /// </summary>
        private void SetAutoScale(Axis axis)
        {
            if (!IsEqual(axis.Scale, 1))
            {
                // The axis view model is found through the axis DataContext. Axes without one keep
                // their autoscale setting.
                var axisViewModel = axis.DataContext as AxisViewModel;
                if (axisViewModel != null)
                {
                    axisViewModel.AxisSettings.AutoScale = false;
                }
            }
        }
    }
}

// Stand-in for the chart axis of the ComponentOne WPF chart library (C1.WPF.C1Chart), which no
// registry serves. Its actual limits are those set in Min and Max; a limit not set is taken from
// the data the chart draws against the axis. It is linear whatever LogBase says.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    public enum AxisType
    {
        X,
        Y
    }

    public enum AxisPosition
    {
        Far
    }

    /// <summary>
    /// Chart axis. Of the full span from ActualMin to ActualMax, Scale is the visible part (1 shows
    /// all) and Value places that part from the start (0) to the end (1) of the span. A change of
    /// Min, Max, Scale or Value redraws the chart.
    /// </summary>
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            "Min", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, OnLimitChanged));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, OnLimitChanged));

        /// <summary>
        /// NaN gives a linear axis.
        /// </summary>
        public static readonly DependencyProperty LogBaseProperty = DependencyProperty.Register(
            "LogBase", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MajorGridStrokeProperty = DependencyProperty.Register(
            "MajorGridStroke", typeof(Brush), typeof(Axis));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(Axis));

        private double _scale = 1;
        private double _value;
        private double _dataMin = double.NaN;
        private double _dataMax = double.NaN;

        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public double LogBase
        {
            get { return (double)GetValue(LogBaseProperty); }
            set { SetValue(LogBaseProperty, value); }
        }

        /// <summary>
        /// Brush of the grid lines at the major ticks; null draws none.
        /// </summary>
        public Brush MajorGridStroke
        {
            get { return (Brush)GetValue(MajorGridStrokeProperty); }
            set { SetValue(MajorGridStrokeProperty, value); }
        }

        /// <summary>
        /// Items that give labels at chosen values, read through ItemsLabelBinding and
        /// ItemsValueBinding.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public BindingBase ItemsLabelBinding { get; set; }

        public BindingBase ItemsValueBinding { get; set; }

        public AxisType AxisType { get; set; }

        public AxisPosition Position { get; set; }

        public double ActualMin => double.IsNaN(Min) ? _dataMin : Min;

        public double ActualMax => double.IsNaN(Max) ? _dataMax : Max;

        public double Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                Redraw();
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Redraw();
            }
        }

        /// <summary>
        /// The smallest Scale that a zoom action may give.
        /// </summary>
        public double MinScale { get; set; }

        private double VisibleRange => (ActualMax - ActualMin) * Scale;

        private double VisibleMin => ActualMin + Value * (ActualMax - ActualMin - VisibleRange);

        /// <summary>
        /// Where a value lies in the visible part: 0 at its start, 1 at its end.
        /// </summary>
        internal double ToVisibleFraction(double value)
        {
            return (value - VisibleMin) / VisibleRange;
        }

        /// <summary>
        /// Keeps the smallest and largest finite value drawn against the axis, for a Min or Max
        /// that is not set; the values are read only then.
        /// </summary>
        internal void SetDataRange(IEnumerable<double> values)
        {
            if (double.IsNaN(Min) || double.IsNaN(Max))
            {
                List<double> finite = values.Where(double.IsFinite).ToList();
                _dataMin = finite.Count > 0 ? finite.Min() : double.NaN;
                _dataMax = finite.Count > 0 ? finite.Max() : double.NaN;
            }
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Axis)d).Redraw();
        }

        private void Redraw()
        {
            ((Parent as ChartView)?.Parent as C1Chart)?.Redraw();
        }

        /// <summary>
        /// Maps a point of the chart to data: X on the view's X axis, Y on this axis.
        /// </summary>
        public Point PointToData(Point point)
        {
            var view = (ChartView)Parent;
            var chart = (C1Chart)view.Parent;
            Axis axisX = view.AxisX;
            return new Point(
                axisX.VisibleMin + point.X / chart.ActualWidth * axisX.VisibleRange,
                VisibleMin + (1 - point.Y / chart.ActualHeight) * VisibleRange);
        }

        /// <summary>
        /// Shows the part from <paramref name="from"/> to <paramref name="to"/> of what is visible
        /// now, both as fractions of it; an empty part changes nothing.
        /// </summary>
        internal void Zoom(double from, double to)
        {
            from = Math.Max(from, 0);
            to = Math.Min(to, 1);
            if (to > from)
            {
                double min = VisibleMin + from * VisibleRange;
                Scale = Math.Max((to - from) * Scale, MinScale);
                if (Scale < 1)
                {
                    Value = Math.Clamp((min - ActualMin) / (ActualMax - ActualMin - VisibleRange), 0, 1);
                }
            }
        }
    }
}

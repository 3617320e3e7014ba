// Stand-in for the chart axis of the ComponentOne WPF chart library (C1.WPF.C1Chart), which no
// registry serves. It scales nothing by itself: the actual limits are those set in Min and Max.
using System;
using System.Collections;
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
    /// all) and Value places that part from the start (0) to the end (1) of the span.
    /// </summary>
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            "Min", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        /// <summary>
        /// NaN gives a linear axis.
        /// </summary>
        public static readonly DependencyProperty LogBaseProperty = DependencyProperty.Register(
            "LogBase", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MajorGridStrokeProperty = DependencyProperty.Register(
            "MajorGridStroke", typeof(Brush), typeof(Axis));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(Axis));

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

        public double ActualMin => Min;

        public double ActualMax => Max;

        public double Scale { get; set; } = 1;

        public double Value { get; set; }

        /// <summary>
        /// The smallest Scale that a zoom action may give.
        /// </summary>
        public double MinScale { get; set; }

        private double VisibleRange => (ActualMax - ActualMin) * Scale;

        private double VisibleMin => ActualMin + Value * (ActualMax - ActualMin - VisibleRange);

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

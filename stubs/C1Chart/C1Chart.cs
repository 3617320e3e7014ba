// Stand-in for the chart control of the ComponentOne WPF chart library (C1.WPF.C1Chart), which no
// registry serves. It keeps what is set on it, raises the events that the program handles and
// draws each series as a line; it draws no markers, labels, grid or legend.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.C1Chart")]

namespace C1.WPF.C1Chart
{
    public enum ChartType
    {
        Line
    }

    /// <summary>
    /// Chart control. A drag with the left mouse button is a chart action: moving the pressed mouse
    /// beyond the system's drag distance raises ActionEnter, releasing lets each action of Actions
    /// work on the dragged rectangle and then raises ActionLeave. A click without a drag is none.
    /// </summary>
    public class C1Chart : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register(
            "ChartType", typeof(ChartType), typeof(C1Chart), new PropertyMetadata(ChartType.Line, OnChartPropertyChanged));

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data", typeof(ChartData), typeof(C1Chart), new PropertyMetadata(null, OnChartPropertyChanged));

        private readonly ActionCollection _actions = new ActionCollection();
        private ChartView _view;
        private Point? _actionStart;
        private bool _dragging;
        private int _updateCount;

        public event EventHandler ActionEnter;

        public event EventHandler ActionLeave;

        public event PropertyChangedEventHandler PropertyChanged;

        public ChartType ChartType
        {
            get { return (ChartType)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }

        public ChartData Data
        {
            get { return (ChartData)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// The view with the axes; it is a logical child of the chart, so it and its axes share
        /// the chart's DataContext.
        /// </summary>
        public ChartView View
        {
            get { return _view; }
            set
            {
                RemoveLogicalChild(_view);
                _view = value;
                AddLogicalChild(_view);
            }
        }

        public ActionCollection Actions => _actions;

        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (_view != null)
                {
                    yield return _view;
                }
            }
        }

        /// <summary>
        /// Holds back drawing until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0)
            {
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Draws again, unless an update holds drawing back.
        /// </summary>
        internal void Redraw()
        {
            if (_updateCount == 0)
            {
                InvalidateVisual();
            }
        }

        private static void OnChartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (C1Chart)d;
            if (e.OldValue is ChartData oldData)
            {
                oldData.DataChanged -= chart.Data_DataChanged;
            }
            if (e.NewValue is ChartData newData)
            {
                newData.DataChanged += chart.Data_DataChanged;
            }
            chart.Redraw();
            chart.PropertyChanged?.Invoke(chart, new PropertyChangedEventArgs(e.Property.Name));
        }

        private void Data_DataChanged(object sender, EventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Fills the plot area, so that the mouse finds the chart, and draws each series of Data as
        /// a line against the X axis and its Y axis: the view's Y axis, or the axis its AxisY names.
        /// WPF draws again when the size changes.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var area = new Rect(RenderSize);
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, area);
            if (Data == null || _view == null)
            {
                return;
            }

            var lines = Data.Children.OfType<XYDataSeries>()
                .Select(series => new
                {
                    Series = series,
                    AxisY = string.IsNullOrEmpty(series.AxisY)
                        ? _view.AxisY
                        : _view.Axes.FirstOrDefault(axis => axis.Name == series.AxisY),
                    Points = ReadPoints(series)
                })
                .Where(line => line.AxisY != null)
                .ToList();
            _view.AxisX.SetDataRange(lines.SelectMany(line => line.Points).Select(point => point.X));
            foreach (Axis axis in _view.Axes.Where(axis => axis != _view.AxisX))
            {
                axis.SetDataRange(lines.Where(line => line.AxisY == axis).SelectMany(line => line.Points).Select(point => point.Y));
            }

            drawingContext.PushClip(new RectangleGeometry(area));
            foreach (var line in lines)
            {
                DrawLine(drawingContext, line.Series, line.Points, line.AxisY);
            }
            drawingContext.Pop();
        }

        /// <summary>
        /// Pairs the X and Y values of a series in order; dates are taken as OLE Automation dates.
        /// </summary>
        private static List<Point> ReadPoints(XYDataSeries series)
        {
            var points = new List<Point>();
            if (series.XValuesSource != null && series.ValuesSource != null)
            {
                IEnumerator x = series.XValuesSource.GetEnumerator();
                IEnumerator y = series.ValuesSource.GetEnumerator();
                while (x.MoveNext() && y.MoveNext())
                {
                    points.Add(new Point(ToDouble(x.Current), ToDouble(y.Current)));
                }
            }
            return points;
        }

        private static double ToDouble(object value)
        {
            return value is DateTime time ? time.ToOADate() : Convert.ToDouble(value);
        }

        /// <summary>
        /// A point that is not a finite number on the chart, such as a missing (NaN) sample, breaks
        /// the line.
        /// </summary>
        private void DrawLine(DrawingContext drawingContext, XYDataSeries series, List<Point> points, Axis axisY)
        {
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                bool broken = true;
                foreach (Point point in points)
                {
                    var shown = new Point(
                        _view.AxisX.ToVisibleFraction(point.X) * ActualWidth,
                        (1 - axisY.ToVisibleFraction(point.Y)) * ActualHeight);
                    if (!double.IsFinite(shown.X) || !double.IsFinite(shown.Y))
                    {
                        broken = true;
                    }
                    else if (broken)
                    {
                        context.BeginFigure(shown, false, false);
                        broken = false;
                    }
                    else
                    {
                        context.LineTo(shown, true, false);
                    }
                }
            }
            geometry.Freeze();
            var pen = new Pen(series.ConnectionStroke, series.ConnectionStrokeThickness) { LineJoin = PenLineJoin.Round };
            drawingContext.DrawGeometry(null, pen, geometry);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (_actions.Count > 0 && CaptureMouse())
            {
                _actionStart = e.GetPosition(this);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_actionStart != null && !_dragging)
            {
                Vector moved = e.GetPosition(this) - _actionStart.Value;
                if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    _dragging = true;
                    ActionEnter?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_actionStart != null)
            {
                Point start = _actionStart.Value;
                _actionStart = null;
                ReleaseMouseCapture();
                if (_dragging)
                {
                    _dragging = false;
                    foreach (ZoomAction action in _actions)
                    {
                        action.Zoom(this, start, e.GetPosition(this));
                    }
                    ActionLeave?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    public class ActionCollection : Collection<ZoomAction>
    {
    }

    /// <summary>
    /// Zooms the view's X axis and main Y axis to the dragged rectangle; any further axis is left
    /// to the program.
    /// </summary>
    public class ZoomAction
    {
        internal void Zoom(C1Chart chart, Point start, Point end)
        {
            double width = chart.ActualWidth;
            double height = chart.ActualHeight;
            chart.View.AxisX.Zoom(Math.Min(start.X, end.X) / width, Math.Max(start.X, end.X) / width);
            chart.View.AxisY.Zoom(1 - Math.Max(start.Y, end.Y) / height, 1 - Math.Min(start.Y, end.Y) / height);
        }
    }

    public static class LineAreaOptions
    {
        public static readonly DependencyProperty OptimizationRadiusProperty = DependencyProperty.RegisterAttached(
            "OptimizationRadius", typeof(double), typeof(LineAreaOptions));

        /// <summary>
        /// Kept only: the stand-in draws every point of a line.
        /// </summary>
        public static void SetOptimizationRadius(DependencyObject element, double value)
        {
            element.SetValue(OptimizationRadiusProperty, value);
        }
    }
}

/*
 * Feeds a view with readouts for a chart's time axis and two Y axes. In Cursor mode, each mouse
 * move turns the pointer's pixel position into data coordinates. In Delta mode, mouse moves and
 * data changes set each readout to the span of that axis's visible range. Whenever the chart's
 * Data object reports a change, each Y readout is shown or collapsed depending on whether any
 * series uses that axis. The constructor subscribes to the chart's events, so no other calls are
 * needed to keep the readouts current.
 */
using System;
using System.Linq;
using System.Windows;
using C1.WPF.C1Chart;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Dialogs.ChartAnalyzer
{
    internal class AxisValuesViewModel : BaseViewModel
    {
        private readonly C1Chart _chart;

        private readonly Axis _axisTime;

        private readonly Axis _axisY1;

        private readonly Axis _axisY2;

        private double _axisTimeValue;

        private double _axisY1Value;

        private double _axisY2Value;

        /// <summary>
        /// Set only in the constructor, so the readout mode is fixed for the lifetime of this
        /// object.
        /// </summary>
        private AxisValueType _axisValueType;

        private Visibility _axisY1Visibility;

        private Visibility _axisY2Visibility;

        /// <summary>
        /// Name of the chart property that is compared with PropertyChanged arguments to detect a
        /// replaced Data object.
        /// </summary>
        private const string PropertyData = "Data";

        /// <summary>
        /// AxisY value of series drawn against the second Y axis; series with an empty AxisY use
        /// the first.
        /// </summary>
        private const string AxisRight = "AxisRight";

        public AxisValuesViewModel(AxisValueType axisValueType, C1Chart chart, Axis axisTime, Axis axisY1, Axis axisY2)
        {
            _axisValueType = axisValueType;
            _chart = chart;
            _axisTime = axisTime;
            _axisY1 = axisY1;
            _axisY2 = axisY2;
            chart.PropertyChanged += Chart_PropertyChanged;
            chart.MouseMove += Chart_MouseMove;
        }

        private void Chart_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The handler is attached to each new Data object, once, also when it is set again.
            if (args.PropertyName == PropertyData)
            {
                _chart.Data.DataChanged -= OnDataChanged;
                _chart.Data.DataChanged += OnDataChanged;
            }
        }

        private void OnDataChanged(object sender, EventArgs args)
        {
            // With no series at all, both Any calls are false, so both Y readouts collapse.
            AxisY1Visibility = _chart.Data.Children.Any(item => item.AxisY == string.Empty)
                ? Visibility.Visible : Visibility.Collapsed;
            AxisY2Visibility = _chart.Data.Children.Any(item => item.AxisY == AxisRight)
                ? Visibility.Visible : Visibility.Collapsed;

            if (_axisValueType == AxisValueType.Delta)
            {
                // Deferred at Background priority so the spans are read after higher-priority
                // dispatcher work, such as layout and rendering, has run for the new data.
                Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new Action(UpdateDeltaValues));
            }
        }

        public double AxisTimeValue
        {
            get { return _axisTimeValue; }
            // Raises PropertyChanged on every set, even for an equal value, unlike the visibility
            // setters below.
            set { _axisTimeValue = value; OnPropertyChanged(() => AxisTimeValue); }
        }

        public double AxisY1Value
        {
            get { return _axisY1Value; }
            set { _axisY1Value = value; OnPropertyChanged(() => AxisY1Value); }
        }

        public double AxisY2Value
        {
            get { return _axisY2Value; }
            set { _axisY2Value = value; OnPropertyChanged(() => AxisY2Value); }
        }

        public Visibility AxisY1Visibility
        {
            get { return _axisY1Visibility; }
            set
            {
                if (_axisY1Visibility != value)
                {
                    _axisY1Visibility = value;
                    OnPropertyChanged(() => AxisY1Visibility);
                }
            }
        }

        public Visibility AxisY2Visibility
        {
            get { return _axisY2Visibility; }
            set
            {
                if (_axisY2Visibility != value)
                {
                    _axisY2Visibility = value;
                    OnPropertyChanged(() => AxisY2Visibility);
                }
            }
        }

        private void Chart_MouseMove(object sender, System.Windows.Input.MouseEventArgs args)
        {
            // Any other mode leaves the readouts untouched.
            switch (_axisValueType)
            {
                case AxisValueType.Cursor:
                    var position = args.GetPosition(_chart);
                    UpdateCursorValues(position);
                    break;
                case AxisValueType.Delta:
                    UpdateDeltaValues();
                    break;
                default:
                    break;
            }
        }

        private void UpdateCursorValues(Point position)
        {
            // The X readout comes from the first Y axis's conversion, not from _axisTime; the same
            // pixel point is converted again for the second Y axis.
            Point data = _axisY1.PointToData(position);
            AxisTimeValue = data.X;
            AxisY1Value = data.Y;
            data = _axisY2.PointToData(position);
            AxisY2Value = data.Y;
        }

        private void UpdateDeltaValues()
        {
            AxisTimeValue = GetAxisRange(_axisTime);
            AxisY1Value = GetAxisRange(_axisY1);
            AxisY2Value = GetAxisRange(_axisY2);
        }

        private double GetAxisRange(Axis axis)
        {
            // Span times scale: ActualMin 10 and ActualMax 40 with Scale 0.5 give 15.
            return (axis.ActualMax - axis.ActualMin) * axis.Scale;
        }
    }
}

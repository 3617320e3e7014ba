/*
 * Wraps one chart series for the legend. It shows the series' label and brush, and hides the
 * series by setting its stroke and fill to transparent. The visible state is also written to the
 * tagged ValveDataSeries, and each change raises VisibleStateChanged for the legend. The axis is
 * fixed when the item is built.
 */
using System;
using System.Windows.Media;
using C1.WPF.C1Chart;
using QuavoVik.Business.ValveData;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ChartLegend
{
    internal class LegendItemViewModel : BaseViewModel
    {
        private bool _visible;
        private System.Windows.Media.Brush _brush;

        private readonly DataSeries _dataSeries;
        private readonly DisplayAxis _displayAxis;

        public LegendItemViewModel(DataSeries dataSeries)
        {
            _dataSeries = dataSeries;
            // The starting brush is the series stroke, so the item keeps the real colour even
            // while the series is drawn transparent.
            _brush = _dataSeries.ConnectionStroke;
            _visible = true;

            // An unset or empty AxisY means the left axis, and any name means the right.
            _displayAxis = string.IsNullOrEmpty(dataSeries.AxisY) ? DisplayAxis.Left : DisplayAxis.Right;
        }

        public void UpdateColor()
        {
            if (ValveDataSeries != null)
            {
                // Only the legend brush changes; the chart stroke is not touched here.
                Brush = new SolidColorBrush(ValveDataSeries.Color);
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                // Setting the current value again does nothing and raises no event.
                if (_visible != value)
                {
                    _visible = value;
                    // Showing the series again restores the saved brush, which UpdateColor may
                    // have changed while it was hidden.
                    _dataSeries.ConnectionStroke = _visible ? _brush : Brushes.Transparent;
                    _dataSeries.SymbolStroke = _visible ? _brush : Brushes.Transparent;
                    _dataSeries.SymbolFill = _visible ? _brush : Brushes.Transparent;

                    if (ValveDataSeries != null)
                    {
                        ValveDataSeries.Visible = value;
                    }

                    OnVisibleStateChanged(EventArgs.Empty);
                }
            }
        }

        public string Name
        {
            get
            {
                return _dataSeries.Label;
            }
        }

        public Brush Brush
        {
            get
            {
                return _brush;
            }
            set
            {
                _brush = value;
                OnPropertyChanged(() => Brush);
            }
        }

        public ValveDataSeries ValveDataSeries
        {
            get
            {
                return (ValveDataSeries)_dataSeries.Tag;
            }
        }

        public DisplayAxis DisplayAxis
        {
            get { return _displayAxis; }
        }

        // Will be used to restore item visibility after live chart switch from/to the HotViewer
        public uint ParameterId
        {
            get
            {
                if (ValveDataSeries == null)
                {
                    // Every item whose series has no ValveDataSeries tag reports 0.
                    return 0;
                }

                return ValveDataSeries.ParameterId;
            }
        }

        public event EventHandler VisibleStateChanged;
        private void OnVisibleStateChanged(EventArgs args)
        {
            if (VisibleStateChanged != null)
            {
                VisibleStateChanged(this, args);
            }
        }
    }
}

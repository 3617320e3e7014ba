// Stand-in for the chart data and series of the ComponentOne WPF chart library (C1.WPF.C1Chart),
// which no registry serves.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    public enum RenderMode
    {
        Bitmap
    }

    /// <summary>
    /// The series of a chart. DataChanged is raised when a series is added or removed and when
    /// the values or the line brush of a series are replaced.
    /// </summary>
    public class ChartData
    {
        private readonly DataSeriesCollection _children = new DataSeriesCollection();

        public ChartData()
        {
            _children.CollectionChanged += Children_CollectionChanged;
        }

        public event EventHandler DataChanged;

        public DataSeriesCollection Children => _children;

        internal void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (DataSeries series in e.NewItems)
                {
                    series.Owner = this;
                }
            }
            OnDataChanged();
        }
    }

    public class DataSeriesCollection : ObservableCollection<DataSeries>
    {
    }

    public class DataSeries
    {
        private Brush _connectionStroke;

        /// <summary>
        /// Name of the Y axis the series belongs to; empty for the view's Y axis.
        /// </summary>
        public string AxisY { get; set; } = string.Empty;

        public string Label { get; set; }

        public Brush ConnectionStroke
        {
            get { return _connectionStroke; }
            set
            {
                _connectionStroke = value;
                OnDataChanged();
            }
        }

        public Brush SymbolStroke { get; set; }

        public Brush SymbolFill { get; set; }

        public object Tag { get; set; }

        internal ChartData Owner { get; set; }

        protected void OnDataChanged()
        {
            Owner?.OnDataChanged();
        }
    }

    /// <summary>
    /// Series of Y values over X values, each taken from a list of numbers or dates.
    /// </summary>
    public class XYDataSeries : DataSeries
    {
        private IEnumerable _valuesSource;
        private IEnumerable _xValuesSource;

        public double ConnectionStrokeThickness { get; set; }

        public RenderMode RenderMode { get; set; }

        public Size SymbolSize { get; set; }

        public IEnumerable ValuesSource
        {
            get { return _valuesSource; }
            set
            {
                _valuesSource = value;
                OnDataChanged();
            }
        }

        public IEnumerable XValuesSource
        {
            get { return _xValuesSource; }
            set
            {
                _xValuesSource = value;
                OnDataChanged();
            }
        }
    }
}

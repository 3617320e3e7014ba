// Stand-in for the chart view and axis collection of the ComponentOne WPF chart library
// (C1.WPF.C1Chart), which no registry serves.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Holds the axes of a chart: the X axis at index 0, the Y axis at index 1, then any axis added.
    /// Axes placed inside the view in XAML are added to Axes.
    /// </summary>
    [ContentProperty("Axes")]
    public class ChartView : FrameworkElement
    {
        private readonly AxisCollection _axes = new AxisCollection();

        public ChartView()
        {
            _axes.CollectionChanged += Axes_CollectionChanged;
            _axes.Add(new Axis { AxisType = AxisType.X });
            _axes.Add(new Axis { AxisType = AxisType.Y });
        }

        public AxisCollection Axes => _axes;

        public Axis AxisX
        {
            get { return _axes[0]; }
            set
            {
                value.AxisType = AxisType.X;
                _axes[0] = value;
            }
        }

        public Axis AxisY
        {
            get { return _axes[1]; }
            set
            {
                value.AxisType = AxisType.Y;
                _axes[1] = value;
            }
        }

        protected override IEnumerator LogicalChildren => _axes.GetEnumerator();

        /// <summary>
        /// Axes are logical children of the view, so they share its DataContext.
        /// </summary>
        private void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Axis axis in e.OldItems)
                {
                    RemoveLogicalChild(axis);
                }
            }
            if (e.NewItems != null)
            {
                foreach (Axis axis in e.NewItems)
                {
                    AddLogicalChild(axis);
                }
            }
        }
    }

    public class AxisCollection : ObservableCollection<Axis>
    {
    }
}

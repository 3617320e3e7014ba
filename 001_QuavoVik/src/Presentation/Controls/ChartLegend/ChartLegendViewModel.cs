/*
 * Builds one LegendItemViewModel per chart series and splits the items by axis for display,
 * collapsing the second-axis group when it is empty. Each item's VisibleStateChanged is passed on
 * as the legend's own event. Visibility can be copied from an older legend by parameter id, or set
 * by position from a list of ValveDataSeries, and colours are refreshed on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using C1.WPF.C1Chart;
using QuavoVik.Business.ValveData;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ChartLegend
{
    /// <summary>
    /// Chart Legend ViewModel. Contains list of parameters that are sent to chart for drawing.
    /// </summary>
    internal class ChartLegendViewModel : BaseViewModel
    {
        private readonly List<LegendItemViewModel> _legendItems;

        public ChartLegendViewModel(IEnumerable<DataSeries> dataSeries)
        {
            _legendItems = new List<LegendItemViewModel>();
            foreach (var series in dataSeries)
            {
                // Items keep the order of the series, which the position-based UpdateVisibleStates
                // relies on.
                var item = new LegendItemViewModel(series);
                item.VisibleStateChanged += LegendItem_OnVisibleStateChanged;
                _legendItems.Add(item);
            }
        }

        // Used to maintain item visibility after live chart switch from/to the HotViewer.
        public void UpdateVisibleStates(ChartLegendViewModel oldLegend)
        {
            foreach (var oldViewModel in oldLegend.LegendItems)
            {
                // Items without a ValveDataSeries report ParameterId 0, so they match the first
                // such new item; old ids missing from the new legend are skipped.
                var newViewModel = _legendItems.FirstOrDefault(item => item.ParameterId == oldViewModel.ParameterId);
                if (newViewModel != null)
                {
                    newViewModel.Visible = oldViewModel.Visible;
                }
            }
        }

        public void UpdateColors()
        {
            foreach (var item in _legendItems)
            {
                // Each item takes its brush from its source series' Color; the chart strokes are
                // set elsewhere.
                item.UpdateColor();
            }
        }

        // Used in FileChartView.
        public void UpdateVisibleStates(IEnumerable<ValveDataSeries> dataSeriesList)
        {
            int index = 0;
            foreach (var series in dataSeriesList)
            {
                // Matches by position, so the i-th series sets the i-th item; the list must be in
                // chart order and no longer than the legend.
                _legendItems[index].Visible = series.Visible;
                index++;
            }
        }

        private IEnumerable<LegendItemViewModel> LegendItems
        {
            get
            {
                return _legendItems;
            }
        }

        public IEnumerable<LegendItemViewModel> LegendItemsAxis1
        {
            get
            {
                // Filtered again on every read; each item's axis is fixed when the item is built.
                return _legendItems.Where((item) => item.DisplayAxis == DisplayAxis.Left);
            }
        }

        public IEnumerable<LegendItemViewModel> LegendItemsAxis2
        {
            get
            {
                return _legendItems.Where((item) => item.DisplayAxis == DisplayAxis.Right);
            }
        }

        public Visibility Axis2Visibility
        {
            get
            {
                // Collapses the right-axis group when no series is drawn against that axis.
                if (!LegendItemsAxis2.Any())
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public event EventHandler VisibleStateChanged;
        protected void OnVisibleStateChanged(EventArgs args)
        {
            if (VisibleStateChanged != null)
            {
                VisibleStateChanged(this, args);
            }
        }

        private void LegendItem_OnVisibleStateChanged(object sender, EventArgs args)
        {
            OnVisibleStateChanged(EventArgs.Empty);
        }
    }
}

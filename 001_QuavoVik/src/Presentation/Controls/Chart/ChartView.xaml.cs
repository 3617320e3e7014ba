/*
 * Hosts the chart control and carries out requests from its ChartViewModel. While loaded it
 * attaches to the view model's RequestChartUpdate and RequestAxisSettings delegates, so the view
 * model can wrap a batch of data changes in BeginUpdate and EndUpdate and can read back the ranges
 * the chart actually shows. The delegates are detached again on unload.
 */
using C1.WPF.C1Chart;
using QuavoVik.Data;
using System.Windows;
using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.Chart
{
    public partial class ChartView : UserControl
    {
        public ChartView()
        {
            InitializeComponent();
            LineAreaOptions.SetOptimizationRadius(Chart, 1);
        }

        private void ChartUpdate(bool update)
        {
            if (!update)
            {
              // A false argument opens the batch, and the matching true call closes it so the
              // chart redraws once.
              Chart.BeginUpdate();
            }
            else
            {
                Chart.EndUpdate();           
            }
        }

        private void RequestAxisSettings(AxisSettings[] settings)
        {
            // Store last used auto scale values
            if (settings[0].AutoScale)
            {
                // Index 0 is the left axis and index 1 the right; only auto-scaled axes get the
                // range they currently show copied in.
                settings[0].Min = AxisLeft.ActualMin;
                settings[0].Max = AxisLeft.ActualMax;
            }

            if (settings[1].AutoScale)
            {
                settings[1].Min = AxisRight.ActualMin;
                settings[1].Max = AxisRight.ActualMax;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null)
            {
                viewModel.RequestChartUpdate += ChartUpdate;
                viewModel.RequestAxisSettings += RequestAxisSettings;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null)
            {
                viewModel.RequestChartUpdate -= ChartUpdate;
                viewModel.RequestAxisSettings -= RequestAxisSettings;
            }
        }
    }
}

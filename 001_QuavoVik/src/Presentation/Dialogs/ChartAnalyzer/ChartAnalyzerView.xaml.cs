/*
 * Code-behind for the chart analyzer view. It binds cursor and delta axis readouts to the chart
 * and its three axes and sets up zoom handling. When a ChartAnalyzerViewModel becomes the data
 * context, the view hands it the axes plus delegates for zooming, zoom state and bitmap capture.
 * Leaving a chart action outside zoom mode queues an axis auto-scale on that view model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.ChartAnalyzer {
    /// <summary>
    /// Interaction logic for ChartAnalyzerView.xaml
    /// </summary>
    public partial class ChartAnalyzerView {
        /// <summary>
        /// Assigned only in OnDataContextChanged and used by the leave handler.
        /// </summary>
        private ChartAnalyzerViewModel _viewModel;
        private readonly ZoomLogic _zoomLogic;

        public ChartAnalyzerView() {
            InitializeComponent();
            AxisValues.DataContext = new AxisValuesViewModel(AxisValueType.Cursor, Chart, AxisTime, AxisLeft, AxisRight);
            DeltaValues.DataContext = new AxisValuesViewModel(AxisValueType.Delta, Chart, AxisTime, AxisLeft, AxisRight);

            _zoomLogic = new ZoomLogic(Chart);
            Chart.ActionLeave += Chart_ActionLeave;
        }
        private void Chart_ActionLeave(object sender, EventArgs e) {
            // Auto-scale runs only when no zoom mode is active, and BeginInvoke queues it to run
            // after the current event returns.
            if (_zoomLogic.ZoomMode == ZoomMode.None) {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { _viewModel.CalculateAxisAutoScale(true); }));
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (e.NewValue is ChartAnalyzerViewModel viewModel) {
                // The view model calls back through these delegates instead of touching the
                // controls directly.
                viewModel.RequestZoom = _zoomLogic.SetZoomMode;
                viewModel.RequestZoomState = _zoomLogic.IsZoomed;
                viewModel.RequestBitmap = GetBitmap;
                viewModel.C1AxisX = AxisTime;
                viewModel.C1Axis1 = AxisLeft;
                viewModel.C1Axis2 = AxisRight;
                _viewModel = viewModel;
            }
        }

        private RenderTargetBitmap GetBitmap() {
            // Size is truncated to whole pixels at 96 DPI, so a 640.7 by 480.2 grid gives a 640 by
            // 480 bitmap.
            var bitmap = new RenderTargetBitmap(
                (int)Grid.ActualWidth, (int)Grid.ActualHeight, 96.0, 96.0, PixelFormats.Pbgra32);
            bitmap.Render(Grid);
            return bitmap;
        }

        private void UserControl_OnMouseDown(object sender, MouseButtonEventArgs e) {
            Chart.Focus();
        }

        private void ChartTitle_OnKeyDown(object sender, KeyEventArgs e) {
            // Pressing Return in the title moves focus back to the chart.
            if (e.Key == Key.Return) {
                Chart.Focus();
            }
        }
    }
}

/*
 * Code-behind for the learn data dialog. It creates the zoom helper over the Chart element and
 * hands that helper's zoom method to any learn data view model that becomes the data context.
 */
using System.Windows;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.AdaptiveLearnData
{
    public partial class AdaptiveLearnDataView
    {
        private readonly ZoomLogic _zoomLogic;

        public AdaptiveLearnDataView()
        {
            InitializeComponent();
            _zoomLogic = new ZoomLogic(Chart);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as AdaptiveLearnDataViewModel;
            if (viewModel != null)
            {
                // Other data context types are ignored, so their zoom commands reach no handler.
                viewModel.RequestZoom = _zoomLogic.SetZoomMode;
            }
        }
    }
}

/*
 * Closes the axis selection window when its view model asks, by hooking RequestClose once a
 * matching DataContext is set.
 */
using System.Windows;

namespace QuavoVik.Update.Presentation.AxisSelection
{
    public partial class AxisSelectionView : Window
    {
        public AxisSelectionView()
        {
            InitializeComponent();
        }

        private void CloseWindow()
        {
            Close();
        }

        private void AxisSelectionView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext as AxisSelectionViewModel;
            if (viewModel != null)
            {
                // The view model has no reference to the window, so closing goes through this
                // callback.
                viewModel.RequestClose += CloseWindow;
            }
        }
    }
}

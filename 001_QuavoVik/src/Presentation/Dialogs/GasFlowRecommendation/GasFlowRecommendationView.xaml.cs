/*
 * Code-behind for the gas flow recommendation view; after loading it supplies the view model's
 * DeleteRowCommand.
 */
using System.Windows;
using System.Windows.Controls;
using QuavoVik.Presentation.Dialogs;

namespace QuavoVik.Presentation.Dialogs.GasFlowRecommendation
{
    /// <summary>
    /// Interaction logic for GasFlowRecommendationView.xaml
    /// </summary>
    public partial class GasFlowRecommendationView : UserControl
    {
        public GasFlowRecommendationView()
        {
            InitializeComponent();
        }

        private void UserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is GasFlowRecommendationViewModel viewModel)
            {
                // Hands over the data grid's built-in delete command; a DataContext of another
                // type, or null, leaves it unset.
                viewModel.DeleteRowCommand = Microsoft.Windows.Controls.DataGrid.DeleteCommand;
            }
        }
    }
}

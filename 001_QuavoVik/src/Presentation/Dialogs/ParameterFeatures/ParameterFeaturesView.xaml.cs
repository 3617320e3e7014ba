/*
 * Code-behind for the parameter features dialog; it does nothing but load the XAML layout.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.ParameterFeatures
{
    /// <summary>
    /// Interaction logic for ParameterFeaturesView.xaml
    /// </summary>
    public partial class ParameterFeaturesView : UserControl
    {
        public ParameterFeaturesView()
        {
            InitializeComponent();
        }
    }
}

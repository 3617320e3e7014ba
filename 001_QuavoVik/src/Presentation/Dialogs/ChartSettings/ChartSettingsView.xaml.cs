/*
 * Code-behind for the chart settings view; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.ChartSettings
{
    /// <summary>
    /// Interaction logic for ChartSettingsView.xaml
    /// </summary>
    public partial class ChartSettingsView : UserControl
    {
        public ChartSettingsView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the chart analyzer settings control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.ChartAnalyzerSettings
{
    public partial class ChartAnalyzerSettingsView : UserControl
    {
        public ChartAnalyzerSettingsView()
        {
            InitializeComponent();
        }
    }
}

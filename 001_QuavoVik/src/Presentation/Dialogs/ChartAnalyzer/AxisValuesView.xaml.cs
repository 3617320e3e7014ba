using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.ChartAnalyzer
{
    /// <summary>
    /// Interaction logic for AxisValuesView.xaml
    /// </summary>
    public partial class AxisValuesView : UserControl
    {
        public AxisValuesView()
        {
            InitializeComponent();
        }
    }
}

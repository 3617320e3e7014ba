/*
 * Code-behind for the chart legend; it only loads its markup.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.ChartLegend
{
    public partial class ChartLegendView : UserControl
    {
        public ChartLegendView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the axis editor view; pressing Enter in a numeric field saves at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavoVik.Presentation.Controls.ChartAxis
{
    public partial class ChartAxisView : UserControl
    {
        public ChartAxisView()
        {
            InitializeComponent();
        }

        private void DoubleUpDown_OnPreviewKeyDown(object sender, KeyEventArgs args)
        {
            // Runs the view model's SaveCommand and marks the key as handled, so Enter goes no
            // further.
            if (args.Key == Key.Return)
            {
                ((ChartAxisViewModel)DataContext).SaveCommand.Execute(null);
                args.Handled = true;
            }
        }
    }
}

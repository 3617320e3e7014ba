using System.Windows;

namespace QuavoVik.Update.Presentation.Summary
{
    /// <summary>
    /// Result of an update with its "Show Report" button; bound to a SummaryViewModel.
    /// </summary>
    public partial class SummaryView : Window
    {
        public SummaryView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that does nothing but load the transmission history view's XAML layout.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.TransmissionHistory
{
    /// <summary>
    /// Interaction logic for TransmissionHistoryView.xaml
    /// </summary>
    public partial class TransmissionHistoryView : UserControl
    {
        public TransmissionHistoryView()
        {
            InitializeComponent();
        }
    }
}

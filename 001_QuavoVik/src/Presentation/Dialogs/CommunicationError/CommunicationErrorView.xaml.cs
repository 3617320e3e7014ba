/*
 * Code-behind that only loads the XAML for the communication error dialog's view.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.CommunicationError
{
    public partial class CommunicationErrorView : UserControl
    {
        public CommunicationErrorView()
        {
            InitializeComponent();
        }
    }
}

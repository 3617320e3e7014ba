/*
 * Code-behind that only loads the connect dialog's XAML.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.Connect
{
    public partial class ConnectView : UserControl
    {
        public ConnectView()
        {
            InitializeComponent();
        }
    }
}

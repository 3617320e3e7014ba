using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.Terminal
{
    /// <summary>
    /// Interaction logic for TerminalView.xaml
    /// </summary>
    public partial class TerminalView : UserControl
    {
        public TerminalView()
        {
            InitializeComponent();
        }
    }
}

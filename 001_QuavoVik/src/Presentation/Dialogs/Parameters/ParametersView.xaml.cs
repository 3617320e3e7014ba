using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.Parameters
{
    /// <summary>
    /// Interaction logic for ParametersView.xaml
    /// </summary>
    public partial class ParametersView : UserControl
    {
        public ParametersView()
        {
            InitializeComponent();
        }
    }
}

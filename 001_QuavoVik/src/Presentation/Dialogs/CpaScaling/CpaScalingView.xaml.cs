using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.CpaScaling
{
    /// <summary>
    /// Interaction logic for CpaScalingView.xaml
    /// </summary>
    public partial class CpaScalingView : UserControl
    {
        public CpaScalingView()
        {
            InitializeComponent();
        }
    }
}

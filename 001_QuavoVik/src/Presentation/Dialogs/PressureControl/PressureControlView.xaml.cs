/*
 * Code-behind for the pressure control dialog; it does nothing but load the XAML layout.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.PressureControl
{
    /// <summary>
    /// Interaction logic for PressureControlView.xaml
    /// </summary>
    public partial class PressureControlView : UserControl
    {
        public PressureControlView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the pressure sensor dialog that only loads its XAML-defined component tree.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.PressureSensor
{
    public partial class PressureSensorView
    {
        public PressureSensorView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only loads the XAML for the About dialog's view.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.HelpAbout
{
    public partial class HelpAboutView : UserControl
    {
        public HelpAboutView()
        {
            InitializeComponent();
        }
    }
}

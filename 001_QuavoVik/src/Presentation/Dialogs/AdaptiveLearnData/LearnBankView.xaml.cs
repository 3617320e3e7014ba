/*
 * Code-behind for the learn bank table control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.AdaptiveLearnData
{
    public partial class LearnBankView : UserControl
    {
        public LearnBankView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the adaptive learn view; its constructor only builds the XAML-defined content
 * and it holds no logic of its own.
 */
using System.Windows.Controls;
using QuavoVik.Presentation.Controls.Wizards;
using QuavoVik.Presentation.Dialogs;

namespace QuavoVik.Presentation.Dialogs.AdaptiveLearn
{
    /// <summary>
    /// Interaction logic for AdaptiveLearnView.xaml
    /// </summary>
    public partial class AdaptiveLearnView : UserControl
    {
        public AdaptiveLearnView()
        {
            InitializeComponent();
        }
    }
}

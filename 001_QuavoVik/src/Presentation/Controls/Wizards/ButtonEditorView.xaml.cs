using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.Wizards
{
    /// <summary>
    /// Interaction logic for ButtonEditorView.xaml
    /// </summary>
    public partial class ButtonEditorView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this code-behind holds no logic.
        /// </summary>
        public ButtonEditorView()
        {
            InitializeComponent();
        }
    }
}

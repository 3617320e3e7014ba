/*
 * Code-behind for the string editor view; the constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Interaction logic for StringEditorView.xaml
    /// </summary>
    public partial class StringEditorView : UserControl
    {
        public StringEditorView()
        {
            this.InitializeComponent();
        }
    }
}

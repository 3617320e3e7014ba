/*
 * Code-behind for the tree item view; the constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Interaction logic for TreeItemView.xaml
    /// </summary>
    public partial class TreeItemView : UserControl
    {
        public TreeItemView()
        {
            this.InitializeComponent();
        }
    }
}

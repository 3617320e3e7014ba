/*
 * Code-behind for the navigation view; the constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.Navigation
{
	/// <summary>
	/// Interaction logic for NavigationView.xaml
	/// </summary>
    public partial class NavigationView : UserControl
    {
        public NavigationView()
        {
            this.InitializeComponent();
        }
    }
}

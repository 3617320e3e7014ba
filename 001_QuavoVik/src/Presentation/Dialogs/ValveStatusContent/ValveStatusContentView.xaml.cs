/*
 * Code-behind for the status content view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.ValveStatusContent
{
  public partial class ValveStatusContentView : UserControl
  {
    public ValveStatusContentView()
    {
      InitializeComponent();
    }
  }
}

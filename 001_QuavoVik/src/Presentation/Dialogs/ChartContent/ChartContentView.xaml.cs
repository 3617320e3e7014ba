/*
 * Code-behind of the chart content view; its constructor only builds the layout declared in the
 * XAML.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.ChartContent
{
  public partial class ChartContentView : UserControl
  {
    public ChartContentView()
    {
      InitializeComponent();
    }
  }
}

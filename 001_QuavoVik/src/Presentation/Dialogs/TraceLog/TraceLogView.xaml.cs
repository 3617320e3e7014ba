/*
 * Code-behind for the trace log view; it only loads the XAML layout and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QuavoVik.Presentation.Dialogs.TraceLog
{
  /// <summary>
  /// Interaction logic for TraceLogView.xaml
  /// </summary>
  public partial class TraceLogView : UserControl
  {
    public TraceLogView()
    {
      InitializeComponent();
    }
  }
}

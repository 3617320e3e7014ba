using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.WriteLearnData
{
  /// <summary>
  /// Interaction logic for WriteLearnDataView.xaml
  /// </summary>
  public partial class WriteLearnDataView : UserControl
  {
    /// <summary>
    /// Code-behind only loads the XAML markup; there is no other logic here.
    /// </summary>
    public WriteLearnDataView()
    {
      InitializeComponent();
    }
  }
}

using System.Windows.Controls;

namespace QuavoVik.Presentation.Controls.ParameterTree
{
    /// <summary>
    /// Shows a ParameterTreeViewModel; the Parameters and Status Content dialogs place it.
    /// </summary>
    public partial class ParameterTreeView : UserControl
    {
        public ParameterTreeView()
        {
            InitializeComponent();
        }
    }
}

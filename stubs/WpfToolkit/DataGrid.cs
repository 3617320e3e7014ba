// Stand-in for the data grid of the WPF Toolkit (Microsoft.Windows.Controls), which no registry
// serves. It hands its work on to WPF's own data grid.
namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        public bool CommitEdit(DataGridEditingUnit editingUnit, bool exitEditingMode)
        {
            return CommitEdit((System.Windows.Controls.DataGridEditingUnit)editingUnit, exitEditingMode);
        }
    }
}

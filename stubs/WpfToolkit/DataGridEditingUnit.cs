// Stand-in for the editing unit of the WPF Toolkit's data grid (Microsoft.Windows.Controls), which
// no registry serves. Its values are those of WPF's own editing unit.
namespace Microsoft.Windows.Controls
{
    public enum DataGridEditingUnit
    {
        Row = System.Windows.Controls.DataGridEditingUnit.Row
    }
}

// Stand-in for the cell of the WPF Toolkit's data grid (Microsoft.Windows.Controls), which no
// registry serves. It converts to WPF's own cell, the one that the grid takes.
namespace Microsoft.Windows.Controls
{
    public struct DataGridCellInfo
    {
        private readonly object _item;
        private readonly System.Windows.Controls.DataGridColumn _column;

        public DataGridCellInfo(object item, System.Windows.Controls.DataGridColumn column)
        {
            _item = item;
            _column = column;
        }

        public static implicit operator System.Windows.Controls.DataGridCellInfo(DataGridCellInfo cell)
        {
            return new System.Windows.Controls.DataGridCellInfo(cell._item, cell._column);
        }
    }
}

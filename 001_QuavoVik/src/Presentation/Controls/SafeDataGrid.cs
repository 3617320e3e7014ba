using System.Windows.Automation.Peers;
using Microsoft.Windows.Controls;

namespace QuavoVik.Presentation.Controls
{
    public class SafeDataGrid : DataGrid
    {
        /// <summary>
        /// Returning null means UI Automation clients get no peer for this grid.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // there is a bug within the data grid automation peer
            // that leads to a application crash with no exception
            // after disappearing of cpa program
            // -> workaround: never create automation peers
            return null;
        }
    }
}

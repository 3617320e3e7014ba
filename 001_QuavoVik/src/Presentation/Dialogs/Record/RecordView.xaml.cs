/*
 * Code-behind for the record dialog that only loads its XAML component tree.
 */
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.Record
{
    public partial class RecordView
    {
        public RecordView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the sequencer grid. On load it puts the first cell of the first row into edit
 * mode and hands the grid's DeleteCommand to the view model. On unload it commits any pending row
 * edit. Whenever the DataContext becomes a SequencerViewModel, it gives that view model a callback
 * that selects and scrolls to a row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QuavoVik.Presentation.Dialogs.Sequencer
{
    public partial class SequencerView
    {
        public SequencerView()
        {
            InitializeComponent();
        }

        private void SequencerView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Requires at least one item and one column in the grid, because index 0 is read
            // directly.
            Grid.CurrentCell = new Microsoft.Windows.Controls.DataGridCellInfo(Grid.Items[0], Grid.Columns[0]);
            Grid.BeginEdit();

            var viewModel = DataContext as SequencerViewModel;
            if (viewModel != null)
                viewModel.DeleteCommand = Microsoft.Windows.Controls.DataGrid.DeleteCommand;
        }

        private void SequencerView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            Grid.CommitEdit(Microsoft.Windows.Controls.DataGridEditingUnit.Row, true);
        }

        private void SequencerView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as SequencerViewModel;
            if (viewModel != null)
                viewModel.RequestShowProgress = ShowProgress;
        }

        private void ShowProgress(int index)
        {
            // Queued on the view's dispatcher, so the grid is touched only on its own thread
            // whichever thread invokes the callback.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Grid.SelectedIndex = index;
                Grid.ScrollIntoView(Grid.SelectedItem);
            }));
        }
    }
}

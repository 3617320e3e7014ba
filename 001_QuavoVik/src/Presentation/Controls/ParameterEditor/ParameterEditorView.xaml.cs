/*
 * Code-behind that forwards two user actions to the ParameterEditorViewModel in the DataContext.
 * Pressing Return runs its SaveCommand, and expanding or selecting a tree entry asks it to select
 * that entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuavoVik.Communication.Interface;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Interaction logic for ParameterEditorView.xaml
    /// </summary>
    public partial class ParameterEditorView : UserControl
    {
        public ParameterEditorView()
        {
            this.InitializeComponent();
        }

        private void OnKeyDown(object sender, KeyEventArgs args)
        {
            var viewModel = this.DataContext as ParameterEditorViewModel;
            if (viewModel != null && args.Key == Key.Return)
            {
                // Execute is called directly, so Save runs even when CanSave would return false.
                viewModel.SaveCommand.Execute(null);
            }
        }

        private void TreeView_OnItemExpandedOrSelected(object sender, RoutedEventArgs args)
        {
            var viewModel = (ParameterEditorViewModel)DataContext;
            IParameterTreeItem treeItem = ((TreeViewItem)args.OriginalSource ).Tag as IParameterTreeItem;
            if (treeItem != null)
            {
                Action<IParameterTreeItem> action = viewModel.SelectTreeItem;
                // BeginInvoke queues SelectTreeItem on the dispatcher, so the ViewTreeItem event
                // fires after this handler returns rather than during the routed event.
                Dispatcher.BeginInvoke(action, new object[] { treeItem });
            }
        }
    }
}

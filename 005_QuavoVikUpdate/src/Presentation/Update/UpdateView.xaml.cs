/*
 * Code-behind for the update window. The constructor binds the view model, hands it the window and
 * a callback that returns the selected files, and maps Delete and F1 to its commands. Dropped
 * files are passed to the view model's Load one at a time, and closing is forwarded so the view
 * model can cancel it. The file name column is resized whenever the list's items change.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QuavoVik.Update.Business;
using Expression = System.Linq.Expressions.Expression;

namespace QuavoVik.Update.Presentation.Update
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView
    {
        public UpdateView(UpdateViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
            viewModel.ParentWindow = this;

            InputBindings.Add(new KeyBinding(viewModel.DeleteCommand, Key.Delete, ModifierKeys.None));
            // F1 is bound only when a help command exists, while Delete is bound unconditionally.
            if (viewModel.HelpCommand != null)
                InputBindings.Add(new KeyBinding(viewModel.HelpCommand, Key.F1, ModifierKeys.None));
            viewModel.RequestSelectedItems += GetSelectedItems;

            ((INotifyCollectionChanged)ListView.Items).CollectionChanged += ListView_OnCollectionChanged;
        }

        protected override void OnDrop(DragEventArgs args)
        {
            base.OnDrop(args);
            // Only file drops are handled. Other dragged data gets just the base behavior.
            if (args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[])args.Data.GetData(DataFormats.FileDrop);
                var viewModel = DataContext as UpdateViewModel;
                if ((viewModel != null) && (files != null))
                {
                    foreach (string file in files)
                        viewModel.Load(file);
                }
                // Forces WPF to re-evaluate CanExecute so that commands reflect the newly loaded
                // files. This runs even when no view model is set.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs args)
        {
            var viewModel = DataContext as UpdateViewModel;
            // The view model sees the event first, so any Cancel it sets is already in place when
            // base.OnClosing raises the Closing event.
            if (viewModel != null)
                viewModel.OnClosing(args);
            base.OnClosing(args);
        }

        private IEnumerable<FileType> GetSelectedItems()
        {
            // ToArray copies the selection, so later selection changes do not alter what the
            // caller holds. Cast throws if any selected item is not a FileType.
            return ListView.SelectedItems.Cast<FileType>().ToArray();
        }

        /// <summary>
        /// Handles collection changed.
        /// </summary>
        private void ListView_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ResizeFileNameColumn();
        }

        public void ResizeFileNameColumn()
        {
            // Expects the view to be a GridView with at least three columns.
            var column = ((System.Windows.Controls.GridView)ListView.View).Columns[2];
            // Pinning the current width and then setting NaN makes the column auto-size to its
            // content again. Assigning NaN when the width is already NaN would not start a new
            // measure.
            column.Width = column.ActualWidth;
            column.Width = double.NaN;
        }
    }
}

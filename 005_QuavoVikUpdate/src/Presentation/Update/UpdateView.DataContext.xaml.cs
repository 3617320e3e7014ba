/*
 * Connects the update window to its UpdateViewModel. When the DataContext is set, the view model
 * gets a delegate that reads the list view's current selection, which Delete uses. When the window
 * closes, the delegate is cleared and the view model is disposed, so it stops listening to device
 * list changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuavoVik.Update.Business;
using QuavoVik.Update.Presentation.Update;

namespace QuavoVik.Update.Presentation.Update
{
    public partial class UpdateView : Window
    {
        private UpdateViewModel _viewModel;
        
        public UpdateView()
        {
            InitializeComponent();
        }

        private void UpdateView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = DataContext as UpdateViewModel;

            if (_viewModel != null)
            {
                // The delegate is read again on each call, so Delete always sees the selection at
                // that moment.
                _viewModel.RequestSelectedItems = () => ListView.SelectedItems.Cast<FileType>();
            }

        }

        private void UpdateView_OnClosed(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.RequestSelectedItems = null;
                // Removes the view model's subscription to the device service.
                _viewModel.Dispose();
                _viewModel = null;
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.Help
{
    /// <summary>
    /// Interaction logic for HelpView.xaml
    /// </summary>
    public partial class HelpView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpView"/> class
        /// </summary>
        public HelpView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when [data context changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes the DataContext is always a HelpViewModel; a null value, e.g. when
            // the context is cleared, throws here.
            var viewModel = (HelpViewModel)e.NewValue;
            // Gives the view model a way to drive the hosted WinForms browser without referencing
            // it.
            viewModel.RequestNavigate = Navigate;
        }

        /// <summary>
        /// Navigates the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        private void Navigate(string source)
        {
            // Expects an absolute URL, which the view model builds from the server's base URL.
            WebBrowser.Navigate(new Uri(source));
        }
    }
}

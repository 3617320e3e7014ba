/*
 * Hosts any dialog view: it shows the given view, uses the view model as data context, and
 * connects the view model's request delegates to the window. Through them the view model can close
 * the window with a result, switch the wait cursor, and read the window's position and size. A
 * close is first offered to the view model, which can cancel it, and the view model is disposed
 * once the window has closed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QuavoVik.Presentation.Dialogs.Help;

namespace QuavoVik.Presentation.Dialogs
{
    /// <summary>
    /// Window that hosts a dialog view with its view model.
    /// </summary>
    public partial class DialogWindow : Window
    {
        private readonly DialogViewModel _viewModel;

        public DialogWindow(DialogViewModel viewModel, FrameworkElement view)
        {
            InitializeComponent();

            _viewModel = viewModel;
            DataContext = viewModel;
            ViewHost.Content = view;
            if (viewModel.CanResize)
            {
                // Setting SizeToContent to Manual lets a resizable dialog keep the size the user
                // gives it.
                SizeToContent = SizeToContent.Manual;
            }
            else
            {
                ResizeMode = ResizeMode.NoResize;
            }
            // The view model's key bindings work anywhere in the window.
            InputBindings.AddRange(viewModel.KeyBindings.ToArray());

            viewModel.RequestClose = result =>
            {
                // Result is set before Close, so it is already in place when ShowDialog returns.
                Result = result;
                Close();
            };
            viewModel.RequestWaitCursor = wait => Cursor = wait ? Cursors.Wait : null;
            viewModel.RequestWindowPosition = () => new DialogWindowPosition(Left, Top, ActualWidth, ActualHeight);
        }

        /// <summary>
        /// The value the view model closed the window with; false when the window was closed
        /// otherwise.
        /// </summary>
        public bool Result { get; private set; }

        protected override void OnClosing(CancelEventArgs args)
        {
            // The view model may set args.Cancel to keep the window open; this runs before the
            // base handling.
            _viewModel.OnClosing(args);
            base.OnClosing(args);
        }

        protected override void OnClosed(EventArgs args)
        {
            // Runs only after the window has really closed; a cancelled close never reaches this.
            _viewModel.Dispose();
            base.OnClosed(args);
        }
    }
}

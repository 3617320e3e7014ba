namespace QuavoVik.Presentation.Dialogs.GateAdjustment
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// the Gate adjustment view
    /// </summary>
    public partial class GateAdjustmentView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GateAdjustmentView"/> class
        /// </summary>
        public GateAdjustmentView()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }

        /// <summary>
        /// Event Handler for loaded event of control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GateAdjustmentViewModel viewModel = (GateAdjustmentViewModel)DataContext;
            // Init is queued on the dispatcher rather than called directly, so it runs after the
            // loaded handling finishes and the view is on screen.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(viewModel.Init));
        }
    }
}

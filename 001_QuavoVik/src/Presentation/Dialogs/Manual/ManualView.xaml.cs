namespace QuavoVik.Presentation.Dialogs.Manual
{
    using System.Windows.Controls;

    /// <summary>
    /// the view for updating the manual
    /// </summary>
    public partial class ManualView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManualView"/> class
        /// </summary>
        public ManualView()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }
    }
}

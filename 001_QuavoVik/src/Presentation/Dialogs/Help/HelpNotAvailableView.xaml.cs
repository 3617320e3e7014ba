using System.Windows.Controls;

namespace QuavoVik.Presentation.Dialogs.Help
{
    /// <summary>
    /// the view shown when the help is not available
    /// </summary>
    public partial class HelpNotAvailableView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpNotAvailableView"/> class
        /// </summary>
        public HelpNotAvailableView()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }
    }
}

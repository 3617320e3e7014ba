using System.Windows;

namespace QuavoVik.Presentation
{
    /// <summary>
    /// Main window, bound to a MainWindowViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}

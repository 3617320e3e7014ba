using System.Windows.Controls;

namespace QuavoVik.Firmware.Presentation
{
    /// <summary>
    /// Interaction logic for FirmwareLoaderView.xaml
    /// </summary>
    public partial class FirmwareLoaderView : UserControl
    {
        /// <summary>
        /// Builds the visual tree declared in the XAML.
        /// </summary>
        public FirmwareLoaderView()
        {
            InitializeComponent();
        }
    }
}

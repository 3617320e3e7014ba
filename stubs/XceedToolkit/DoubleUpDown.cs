// Stand-in for the up-down box for doubles of the Xceed WPF toolkit (Xceed.Wpf.Toolkit), which no
// registry serves.
namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : NumericUpDown<double>
    {
    }
}

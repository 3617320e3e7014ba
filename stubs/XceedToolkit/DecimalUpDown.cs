// Stand-in for the up-down box for decimals of the Xceed WPF toolkit (Xceed.Wpf.Toolkit), which no
// registry serves.
namespace Xceed.Wpf.Toolkit
{
    public class DecimalUpDown : NumericUpDown<decimal>
    {
    }
}

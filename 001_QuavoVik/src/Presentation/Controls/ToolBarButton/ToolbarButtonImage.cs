/*
 * Images a toolbar button can show; None is value 0, so an unset image is None.
 */
namespace QuavoVik.Presentation.Controls.ToolBarButton
{
    public enum ToolbarButtonImage
    {
        None,
        Settings,
        LocalRemote,
        Stop,
        Help,
        Load,
        Save,
        Overlay,
        Download,
        Upload,
        VerticalLine
    }
}

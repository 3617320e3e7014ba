/*
 * Immutable record of a window's left and top edges and its actual width and height, filled in by
 * DialogWindow when a view model asks for its position.
 */
namespace QuavoVik.Presentation.Dialogs.Help
{
    /// <summary>
    /// Position and size of a dialog window.
    /// </summary>
    public class DialogWindowPosition
    {
        public double Left { get; private set; }

        public double Top { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public DialogWindowPosition(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
    }
}

/*
 * Zoom operations per axis (X, Y, XY, Y1, Y2), plus Undo, Redo, Reset and None.
 */
namespace QuavoVik.Presentation.Helpers
{
    public enum ZoomMode
    {
        X,
        Y,
        XY,
        Undo,
        Redo,
        Reset,
        Y1,
        Y2,
        None
    }
}

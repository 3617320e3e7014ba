/*
 * LED states; Off is the first member, value 0, and is therefore the default.
 */
namespace QuavoVik.Presentation.Controls.LedDisplay
{
    public enum LedColor
    {
        Off,
        Green,
        Yellow,
        Red
    }
}

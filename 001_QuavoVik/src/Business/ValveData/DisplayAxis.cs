/*
 * Left and Right are numbered 1 and 2, so no member equals zero.
 */
namespace QuavoVik.Business.ValveData
{
    public enum DisplayAxis
    {
        Left = 1,
        Right = 2
    }
}

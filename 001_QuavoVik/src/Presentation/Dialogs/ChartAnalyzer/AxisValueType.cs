/*
 * Tells whether an axis value is a cursor reading or a delta.
 */
namespace QuavoVik.Presentation.Dialogs.ChartAnalyzer
{
    internal enum AxisValueType
    {
        Cursor,
        Delta
    }
}

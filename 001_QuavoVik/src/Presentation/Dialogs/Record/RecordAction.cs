/*
 * Choices for recorded data: Save, Analyze or Discard; Save is value 0.
 */
namespace QuavoVik.Presentation.Dialogs.Record
{
    public enum RecordAction
    {
        Save,
        Analyze,
        Discard
    }
}

/*
 * Kinds of file dialog; Navigation uses UpdateTool for the update path and DiagnosticFile for
 * saving the diagnostic file.
 */
namespace QuavoVik.Data
{
    internal enum FileDialogType
    {
        ChartAnalyzer,
        Terminal,
        Sequencer,
        TraceLog,
        UpdateTool,
        DiagnosticFile,
        LearnData,
        RecordSave,
        Manual
    }
}

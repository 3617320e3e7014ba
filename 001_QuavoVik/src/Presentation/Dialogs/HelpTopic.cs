/*
 * Topics passed to WebHelp.ShowHelpTopic; the update tool's help callback in Navigation passes
 * UpdateTool. AdaptiveLearn is value 0.
 */
namespace QuavoVik.Presentation.Dialogs
{
    public enum HelpTopic
    {
        AdaptiveLearn,
        ChartAnalyzer,
        MainError,
        MainNormal,
        Parameters,
        ParameterFeatures,
        PressureControl,
        PressureSensor,
        Scaling,
        Sequencer,
        Terminal,
        TraceLog,
        UpdateTool,
        GateAdjustment,
        About,
        AdaptiveLearnData
    }
}

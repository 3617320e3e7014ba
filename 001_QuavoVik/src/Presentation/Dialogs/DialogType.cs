/*
 * Dialogs that DialogFactory.Instance.Show can open; Navigation stores one of them per menu item.
 * CpaScaling is the first member, value 0, so a NavigationItem built without a dialog type carries
 * CpaScaling.
 */
namespace QuavoVik.Presentation.Dialogs
{
    public enum DialogType
    {
        CpaScaling,
        ValveStatusContent,
        ChartContent,
        ChartAnalyzer,
        Parameters,
        Terminal,
        Information,
        Sequencer,
        HelpAbout,
        Record,
        Connect,
        CommunicationError,
        AdaptiveLearnData,
        WriteLearnData,
        TraceLog,
        PressureSensor,
        PressureControl,
        AdaptiveLearn,
        ValveSelect,
        ParameterFeatures,
        ChartSettings,
        ChartAnalyzerSettings,
        GasFlowRecommendation,
        Restart,
        Manual,
        Help,
        HelpNotAvailable,
        GateAdjustment
    }
}

using QuavoVik.Business.ValveData;
using QuavoVik.Communication.Interface;

namespace QuavoVik.Presentation.Dialogs.ChartAnalyzer
{
    /// <summary>
    /// Chart analyzer dialog over the live chart's data or, with recordData, the recorded data.
    /// </summary>
    internal class ChartAnalyzerViewModel : DialogViewModel
    {
        public ChartAnalyzerViewModel(IDevice device, IDataManager dataManager, bool recordData)
            : base("Chart Analyzer")
        {
        }
    }
}

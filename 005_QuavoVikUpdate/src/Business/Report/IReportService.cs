using QuavoVik.Communication.Interface;

namespace QuavoVik.Update.Business.Report
{
    internal interface IReportService
    {
        /// <summary>
        /// Init must be called first on each run because it discards earlier lines.
        /// </summary>
        void Init();
        void AddReportLine(string line);
        void AddDeviceInformation(IDevice device);
        void ShowReport();

        /// <summary>
        /// Creates an .txt file with the collected information from report lines.
        /// </summary>
        /// <param name="filePath">File path of text document to be created</param>
        void CreateReport(string filePath);
    }
}

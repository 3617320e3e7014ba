using System.IO;
using QuavoVik.Update.Business.Report;
using Xunit;

namespace QuavoVik.Tests.Update
{
    public class ReportServiceTests
    {
        [Fact]
        public void ReportHoldsTheLinesOfTheLastRunOnly()
        {
            var report = new ReportService();
            report.Init();
            report.AddReportLine("from an earlier run");
            report.Init();
            report.AddReportLine("Updating 'Sequencer file' from 'a.seq'");
            report.AddReportLine("Update success");

            string path = Path.GetTempFileName();
            report.CreateReport(path);

            string[] lines = File.ReadAllLines(path);
            Assert.StartsWith("Created: ", lines[0]);
            Assert.Equal(new[] { "", "Updating 'Sequencer file' from 'a.seq'", "Update success" }, lines[1..]);
            File.Delete(path);
        }
    }
}

/*
 * Tests the update report, which starts with a "Created: " line and a blank line followed by the
 * collected lines. Init clears the lines of an earlier run. The device information section is
 * checked against the simulated device shared through the device collection fixture.
 */
using System.IO;
using QuavoVik.Communication.Interface;
using QuavoVik.Update.Business.Report;
using Xunit;

namespace QuavoVik.Tests.Update
{
    [Collection(DeviceCollection.Name)]
    public class ReportServiceTests
    {
        private readonly DeviceFixture _fixture;

        public ReportServiceTests(DeviceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ReportHoldsTheLinesOfTheLastRunOnly()
        {
            var report = new ReportService();
            report.Init();
            report.AddReportLine("from an earlier run");
            // The second Init drops the line added before it, so only the lines of this run reach
            // the file.
            report.Init();
            report.AddReportLine("Updating 'Sequencer file' from 'a.seq'");
            report.AddReportLine("Update success");

            string path = Path.GetTempFileName();
            report.CreateReport(path);

            string[] lines = File.ReadAllLines(path);
            Assert.StartsWith("Created: ", lines[0]);
            // Lines after the header start with the blank line that follows "Created: ".
            Assert.Equal(new[] { "", "Updating 'Sequencer file' from 'a.seq'", "Update success" }, lines[1..]);
            File.Delete(path);
        }

        [Fact]
        public void DeviceInformationListsTheInformationParameters()
        {
            // Uses the simulated device provided by the collection fixture.
            IDevice device = DeviceFactory.CreateInstance();
            device.Connect(true);
            var report = new ReportService();
            report.Init();
            report.AddDeviceInformation(device);
            device.Disconnect();

            string path = Path.GetTempFileName();
            report.CreateReport(path);

            string[] lines = File.ReadAllLines(path);
            // The start-up counter is read from the simulated device, because its value can change
            // when other tests connect.
            Assert.Equal(new[] { "Device Information:", "Serial Number = SIM-0001", "Valve Series = Series 653", "Start-up Counter = " + _fixture.Device.GetValue(0x0F200100), "" }, lines[2..]);
            File.Delete(path);
        }
    }
}

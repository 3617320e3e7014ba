using System;
using System.IO;
using System.Linq;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Dialogs.GasFlowRecommendation;
using Xunit;

namespace QuavoVik.Tests.Main.Dialogs
{
    /// <summary>
    /// The gas flow recommendation's working-point table: display units, conductance, pressure
    /// cap and the file it keeps in base units. The file goes to the application data folder,
    /// which XDG_CONFIG_HOME points at a temporary folder while no other test runs.
    /// </summary>
    [Collection(Name)]
    public class WorkingPointTableTests
    {
        public const string Name = "Application data folder";

        [CollectionDefinition(Name, DisableParallelization = true)]
        public class FileCollection
        {
        }

        [Fact]
        public void TableConvertsUnitsAndKeepsBaseUnitsInItsFile()
        {
            // Pressures show in a unit 1000 times mbar, with a pressure limit of 10000 in that unit.
            var limit = new ParameterTest { Name = "Pressure Limit", DataType = DataType.Float32, Value = new ParameterValue(10000.0) };
            var table = new WorkingPointTableViewModel(1000, limit);
            table.InsertRow(0);
            WorkingPointViewModel point = table.WorkingPoints.Single();
            point.Pressure = 2500;
            point.Gasflow = 10.25;
            Assert.Equal(4.1, point.Conductance.Value, 9);

            table.SelectedFlowUnit = table.FlowUnits.Single(unit => unit.Name == "sccm");
            Assert.Equal(606.8, point.Gasflow, 9);
            Assert.Equal(4.1, point.Conductance.Value, 9);

            table.InsertRow(1);
            WorkingPointViewModel capped = table.WorkingPoints.Last();
            capped.Pressure = 20000;
            Assert.Equal(13300, capped.Pressure, 9);
            Assert.Null(table.CalculateConductance(new WorkingPointViewModel()));

            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            try
            {
                table.Save();
                string[] lines = File.ReadAllLines(Path.Combine(folder, "DRASATIA", "CPA", "WorkingPointTable.txt"));
                Assert.Equal(new[] { "#FlowUnit\tsccm", "2.5\t10.25", "13.3\t0" }, lines);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                Directory.Delete(folder, true);
            }
        }
    }
}

/*
 * Tests where user settings are written and how they are read back: parameter names in an XML file
 * under XDG_CONFIG_HOME, and the folders that file dialogs remember. The constructor points the
 * variable at a fresh temporary folder, and Dispose restores the earlier value and deletes the
 * folder. Because the variable is shared by the whole process, the collection attribute keeps
 * these tests from running in parallel with the working point table tests.
 */
using System;
using System.IO;
using QuavoVik.Data;
using QuavoVik.Tests.Main.Dialogs;
using Xunit;

namespace QuavoVik.Tests.Main
{
    /// <summary>
    /// The user settings files go to the application data folder, which XDG_CONFIG_HOME points at a
    /// temporary folder here while no other test runs.
    /// </summary>
    [Collection(WorkingPointTableTests.Name)]
    public class SettingsFilesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// May be null when the variable was unset. Setting it back to null in Dispose then removes
        /// the variable again.
        /// </summary>
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public SettingsFilesTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ParameterNamesAreWrittenAndReadBack()
        {
            ParameterNames names = ParameterNames.Instance;
            names.SetName(0x1E020100, "Valve pressure");
            ParameterNamesPersistence.WriteSettings();
            // Removing the name from memory means only ReadSettings can bring it back, so the
            // assertion proves the file was read.
            names.RemoveName(0x1E020100);

            ParameterNamesPersistence.ReadSettings();

            // The second argument of GetName is the fallback returned when no name is stored.
            Assert.Equal("Valve pressure", names.GetName(0x1E020100, "Pressure"));
            string file = File.ReadAllText(Path.Combine(_folder, "DRASATIA", "CPA", "ParameterNames.xml"));
            // The id is written as eight uppercase hex digits.
            Assert.Contains("<Parameter Id=\"1E020100\" Name=\"Valve pressure\" />", file);
        }

        [Fact]
        public void ParameterNamesWithoutIdOrNameAreSkipped()
        {
            string directory = Path.Combine(_folder, "DRASATIA", "CPA");
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "ParameterNames.xml"),
                "<Parameters><Parameter Name=\"No id\" /><Parameter Id=\"00000002\" /><Parameter Id=\"0000000A\" Name=\"Ten\" /></Parameters>");

            ParameterNamesPersistence.ReadSettings();

            // The entry with an id but no name is skipped, so the fallback comes back. The entry
            // with a name but no id is skipped as well.
            Assert.Equal("two", ParameterNames.Instance.GetName(2, "two"));
            // Ids are parsed as hex, so "0000000A" is parameter 10.
            Assert.Equal("Ten", ParameterNames.Instance.GetName(10, "ten"));
        }

        [Fact]
        public void FileDialogsShareAndRememberFolders()
        {
            var settings = new FileDialogSettings();
            // Before any file has been chosen, the default folder is returned.
            Assert.Equal("C:\\", settings.GetPath(FileDialogType.Manual));

            settings.SetFileName(FileDialogType.ChartAnalyzer, Path.Combine(_folder, "chart.txt"));

            Assert.Equal(_folder, settings.GetPath(FileDialogType.ChartAnalyzer));
            // Only the folder of the chosen file is kept. Record saving shares that folder with
            // the chart analyzer, while the manual dialog keeps its own.
            Assert.Equal(_folder, settings.GetPath(FileDialogType.RecordSave));
            Assert.Equal("C:\\", settings.GetPath(FileDialogType.Manual));
        }
    }
}

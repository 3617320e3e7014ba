/*
 * Tests that TempFile can collect several record files and save them as numbered parts.
 */
using System.IO;
using QuavoVik.Data;
using Xunit;

namespace QuavoVik.Tests.Main
{
    public class TempFileTests
    {
        [Fact]
        public void RecordFilesSavedAsPartsKeepTheLinesOfEachFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "TempFileTests.txt");
            var tempFile = new TempFile();
            // Create opens a new file. Each WriteLine goes to the file opened last.
            tempFile.Create("First", true);
            tempFile.WriteLine("0.000\t1");
            // The next file starts while the first one is still open.
            tempFile.Create("Second", false);
            tempFile.WriteLine("1.000\t2");
            // Save adds _1, _2 and so on before the extension, one file for each Create, and each
            // file holds only the lines written after its own Create.
            tempFile.Save(path);
            tempFile.Delete();

            string first = Path.Combine(Path.GetTempPath(), "TempFileTests_1.txt");
            string second = Path.Combine(Path.GetTempPath(), "TempFileTests_2.txt");
            Assert.Equal(new[] { "0.000\t1" }, File.ReadAllLines(first));
            Assert.Equal(new[] { "1.000\t2" }, File.ReadAllLines(second));
            File.Delete(first);
            File.Delete(second);
        }
    }
}

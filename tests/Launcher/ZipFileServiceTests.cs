/*
 * Checks that ZipFileService.Extract unpacks an archive into a folder that already exists. It must
 * create the Help subfolder from its entry and replace an older CPA4.exe. The old file's text is
 * longer than the new one, so an overwrite that kept the old length would leave stale bytes and
 * fail the comparison.
 */
using System;
using System.IO;
using System.IO.Compression;
using Launcher.Zip;
using Xunit;

namespace QuavoVik.Tests.Launcher
{
    public class ZipFileServiceTests
    {
        [Fact]
        public void ExtractUnpacksTheProgramWithItsFoldersOverAnOlderCopy()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string zipPath = directory + ".zip";
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                archive.CreateEntry("Help/");
                foreach (string name in new[] { "CPA4.exe", "Help/index.htm" })
                {
                    // The writer is disposed before the next CreateEntry, because an archive in
                    // Create mode allows only one open entry stream at a time.
                    using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    {
                        writer.Write("new " + name);
                    }
                }
            }
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "CPA4.exe"), "an older and longer CPA4.exe");

            new ZipFileService().Extract(zipPath, directory);

            Assert.Equal("new CPA4.exe", File.ReadAllText(Path.Combine(directory, "CPA4.exe")));
            Assert.Equal("new Help/index.htm", File.ReadAllText(Path.Combine(directory, "Help", "index.htm")));
            Directory.Delete(directory, true);
            File.Delete(zipPath);
        }
    }
}

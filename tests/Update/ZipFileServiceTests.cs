/*
 * Tests ZipFileService, which recognises zip files by extension, lists their file entries,
 * extracts one entry into a temporary folder and deletes it again. CreateZip builds each archive
 * in the temp folder under a new Guid name, so archives from different tests never collide.
 */
using System;
using System.IO;
using System.IO.Compression;
using QuavoVik.Update.Business.Zip;
using Xunit;

namespace QuavoVik.Tests.Update
{
    public class ZipFileServiceTests
    {
        private readonly ZipFileService _service = new ZipFileService();

        private static string CreateZip(params string[] entryNames)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (string name in entryNames)
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    {
                        // Names ending in "/" become directory entries with no content. Every
                        // other entry holds "content of" followed by its name, so extraction can
                        // be checked.
                        writer.Write(name.EndsWith("/") ? string.Empty : "content of " + name);
                    }
                }
            }
            return path;
        }

        [Fact]
        public void PackageEntryIsListedExtractedFlatAndDeleted()
        {
            // A Guid name keeps the file extracted into the shared temporary folder from colliding
            // with other files there.
            string fileName = Guid.NewGuid() + ".seq";
            string zipPath = CreateZip("recipes/", "recipes/" + fileName);

            Assert.True(_service.IsZipFile(zipPath));
            // The directory entry "recipes/" is not listed; only file entries are.
            Assert.Equal(new[] { "recipes/" + fileName }, _service.GetEntries(zipPath));

            string extracted = _service.Extract(zipPath, "recipes/" + fileName);
            // The folder part of the entry name is dropped, so the file is extracted flat under
            // its own name.
            Assert.Equal(fileName, Path.GetFileName(extracted));
            Assert.Equal("content of recipes/" + fileName, File.ReadAllText(extracted));

            // The extracted file is found again by its entry name, not by the path returned from
            // Extract.
            _service.DeleteTempFile("recipes/" + fileName);
            Assert.False(File.Exists(extracted));
            File.Delete(zipPath);
        }

        [Fact]
        public void OnlyZipExtensionsInAnyCaseAreZipFiles()
        {
            // The extension check ignores case and works on full Windows paths.
            Assert.True(_service.IsZipFile(@"C:\Updates\PACKAGE.ZIP"));
            Assert.False(_service.IsZipFile("valve.drasatia"));
            // A name that is only "zip", with no dot, does not count as a zip file.
            Assert.False(_service.IsZipFile("zip"));
        }

        [Fact]
        public void ExtractRefusesMissingEntriesAndNamesLeavingTheTempFolder()
        {
            string zipPath = CreateZip("a/..", "b/valve.drasatia");

            // The archive holds "b/valve.drasatia", not "valve.drasatia", so no entry matches and
            // Extract throws.
            Assert.Throws<InvalidOperationException>(() => _service.Extract(zipPath, "valve.drasatia"));
            // "a/.." would resolve to a path outside the folder Extract writes to, and Extract
            // throws IOException instead of writing there.
            Assert.Throws<IOException>(() => _service.Extract(zipPath, "a/.."));
            File.Delete(zipPath);
        }
    }
}

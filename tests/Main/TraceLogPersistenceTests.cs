/*
 * Tests that a trace log saved to disk loads back with its mode and every line in order.
 */
using System;
using System.IO;
using QuavoVik.Data;
using Xunit;

namespace QuavoVik.Tests.Main
{
    public class TraceLogPersistenceTests
    {
        [Fact]
        public void SavedTraceLogLoadsBackWithItsModeAndLines()
        {
            string path = Path.GetTempFileName();
            var persistence = new TraceLogPersistence();
            persistence.Create(new DateTime(2024, 1, 2, 3, 4, 5), "Position");
            persistence.WriteLine("T 00001000 open");
            // An empty line must survive the round trip as an empty item and not be dropped.
            persistence.WriteLine(string.Empty);
            persistence.WriteLine("T 00002000 close");
            // Stop ends recording before Save writes the file, and Dispose runs only after the
            // save.
            persistence.Stop();
            persistence.Save(path);
            persistence.Dispose();

            TraceLogData loaded = new TraceLogPersistence().Load(path);

            Assert.Equal("Position", loaded.Mode);
            Assert.Equal(new[] { "T 00001000 open", string.Empty, "T 00002000 close" }, loaded.LogItems);
            File.Delete(path);
        }
    }
}

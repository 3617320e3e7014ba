/*
 * Tests the sequencer file format, which stores one step per line as command, duration and
 * description separated by tabs. It also tests how lines with too few or too many fields are read.
 */
using System.IO;
using QuavoVik.Sequencer.Business;
using QuavoVik.Sequencer.Data;
using Xunit;

namespace QuavoVik.Tests.Sequencer
{
    public class SequencerDataPersistenceTests
    {
        [Fact]
        public void SavedSequenceLoadsBackStepByStep()
        {
            string path = Path.GetTempFileName();
            SequenceData data = new SequenceData();
            data.AddItem(new SequenceItem { Command = "p:0B0F0200", Duration = "1.5", Description = "open" });
            data.AddItem(new SequenceItem { Command = "p:0B0F0100", Duration = "Restart" });
            new SequencerDataPersistence(data).SaveToFile(path);

            // An empty description still leaves the tab before it, so every line has three fields.
            Assert.Equal(new[] { "p:0B0F0200\t1.5\topen", "p:0B0F0100\tRestart\t" }, File.ReadAllLines(path));

            SequenceData loaded = new SequenceData();
            new SequencerDataPersistence(loaded).LoadFromFile(path);
            Assert.Equal(2, loaded.Count);
            Assert.Equal("open", loaded.Items[0].Description);
            // Duration is kept as text, and "1.5" gives 1.5 seconds.
            Assert.Equal(1.5, loaded.Items[0].DurationSeconds);
            // The duration text "Restart" marks the step as a restart instead of giving a time.
            Assert.True(loaded.Items[1].IsRestart);
            File.Delete(path);
        }

        [Fact]
        public void ShortAndBlankLinesKeepEmptyFields()
        {
            string path = Path.GetTempFileName();
            // One line with a single field, one blank line and one line with four fields.
            File.WriteAllLines(path, new[] { "xyz", "", "a\tb\tc\textra" });
            SequenceData loaded = new SequenceData();
            new SequencerDataPersistence(loaded).LoadFromFile(path);

            // The blank line still becomes a step, so the count equals the number of lines.
            Assert.Equal(3, loaded.Count);
            Assert.Equal(string.Empty, loaded.Items[0].Duration);
            Assert.Equal(string.Empty, loaded.Items[1].Command);
            // Fields after the third are ignored, so the description is "c" and "extra" is
            // dropped.
            Assert.Equal("c", loaded.Items[2].Description);
            File.Delete(path);
        }
    }
}

using System;
using System.Globalization;
using System.IO;

namespace QuavoVik.Data
{
    class TraceLogPersistence
    {
        private readonly TempFile _tempFile;

        private const string DateTimeTag = "#DateTime";
        private const string ModeTag = "#Mode";
        private const string Tab = "\t";

        public TraceLogPersistence()
        {
            _tempFile = new TempFile();
        }

        /// <summary>
        /// Create new data log
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        public void Create(DateTime dateTime, string mode)
        {
             // write new temporary file
            _tempFile.Create("TraceLog", true);
            // The date uses the current culture; the loader skips this line, so it is not parsed
            // back.
            _tempFile.WriteLine(DateTimeTag + Tab + dateTime.ToString(CultureInfo.CurrentCulture));
            _tempFile.WriteLine(ModeTag + Tab + mode);
        }

        /// <summary>
        /// Writes data line to the data log.
        /// </summary>
        /// <param name="line">The line.</param>
        public void WriteLine(string line)
        {
            _tempFile.WriteLine(line);
        }

        /// <summary>
        /// Stops log process and closes temporary files.
        /// </summary>
        public void Stop()
        {
            _tempFile.Close();
        }

        /// <summary>
        /// Dispose tempory data.
        /// </summary>
        public void Dispose()
        {
            _tempFile.Delete();
        }

        /// <summary>
        /// Saves the data log to the specified file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void Save(string filePath)
        {
            _tempFile.Save(filePath);
        }

        /// <summary>
        /// Loads the save tracelog from file (for replay).
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public TraceLogData Load(string filePath)
        {
            // read log items from the file...
            TraceLogData traceLog = new TraceLogData();

            using (StreamReader sr = File.OpenText(filePath))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Every line that is neither date nor mode becomes a log item, blank lines
                    // included.
                    if (!line.StartsWith(DateTimeTag))
                    {
                        if (line.StartsWith(ModeTag))
                        {
                            var split = line.Split(Tab[0]);
                            // A mode line with a tab in the mode text is ignored, leaving Mode
                            // unset.
                            if (split.Length == 2)
                            {
                                traceLog.Mode = split[1];
                            }
                        }
                        else
                        {
                            traceLog.LogItems.Add(line);
                        }
                    }
                }
            }

            return traceLog;
        }
    }
}

/*
 * Manages a series of timestamped text files in a Record folder next to the executable, with at
 * most one of them open for writing at a time. Create closes the current writer and starts a new
 * file, remembering every path in creation order. Save then copies all the remembered files to a
 * user-chosen location, numbering them when there is more than one. Delete removes every file, and
 * DeleteOldFiles trims the oldest ones.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QuavoVik.Data
{
    internal class TempFile
    {
        private StreamWriter _streamWriter;
        private readonly List<string> _files;

        public TempFile()
        {
            _files = new List<string>();
        }

        public IList<string> Files => _files;

        /// <summary>
        /// With deleteExisting the previous files are closed and deleted, so the series starts
        /// again from this file.
        /// </summary>
        public StreamWriter Create(string name, bool deleteExisting)
        {
            if (deleteExisting)
            {
                Delete();
            }
            string filePath = GetTempFilePath(name);
            // The open file is closed, and so written out, before the next one starts.
            Close();
            _streamWriter = new StreamWriter(filePath, false);
            _files.Add(filePath);
            return _streamWriter;
        }

        /// <summary>
        /// Create must be called first, since there is no writer until then.
        /// </summary>
        public void WriteLine(string line)
        {
            _streamWriter.WriteLine(line);
        }

        public void Close()
        {
            _streamWriter?.Close();
            _streamWriter = null;
        }

        public void Delete()
        {
            Close();
            foreach (string file in _files)
            {
                File.Delete(file);
            }
            _files.Clear();
        }

        /// <summary>
        /// Removes files from the front of the list, the oldest first, until at most newCount
        /// remain. For example, five files with newCount 3 deletes the first two.
        /// </summary>
        public void DeleteOldFiles(int newCount)
        {
            while (_files.Count > newCount)
            {
                File.Delete(_files[0]);
                _files.RemoveAt(0);
            }
        }

        public void Save(string filePath)
        {
            // Flushing makes the current file's buffered lines part of the copy without closing
            // the writer.
            if (_streamWriter != null)
            {
                _streamWriter.Flush();
            }
            for (int i = 0; i < _files.Count; i++)
            {
                string sourceFilePath = _files[i];
                string destFilePath = GetSaveFilePath(filePath, i + 1);
                File.Copy(sourceFilePath, destFilePath, true);
            }
        }

        /// <summary>
        /// With one file the chosen path is used as is. With three files, "C:\\out\\rec.txt"
        /// becomes rec_1.txt, rec_2.txt and rec_3.txt, in creation order.
        /// </summary>
        public string GetSaveFilePath(string filePath, int index)
        {
            string result = filePath;
            if (_files.Count > 1)
            {
                string directory = Path.GetDirectoryName(filePath) ?? string.Empty;
                string name = Path.GetFileNameWithoutExtension(filePath);
                string extension = Path.GetExtension(filePath);
                result = Path.Combine(directory, $"{name}_{index}{extension}");
            }
            return result;
        }

        private string GetTempFilePath(string name)
        {
            // Build application path: Application/Record
            string recordDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Record");

            if (!Directory.Exists(recordDirectory))
            {
                Directory.CreateDirectory(recordDirectory);
            }

            // The name is followed by a timestamp down to milliseconds, so repeated calls in the
            // same session normally get distinct files.
            string fileName = $"{name}{DateTime.Now:yyMMdd_HHmmss_fff}.txt";
            return Path.Combine(recordDirectory, fileName);
        }
    }
}

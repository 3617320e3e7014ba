using System;
using System.Collections.Generic;
using System.IO;

namespace QuavoVik.Communication.Protocol
{
    /// <summary>
    /// Exports all communication between program and controller to file.
    /// </summary>
    internal class CommunicationLog
    {
        /// <summary>
        /// Ring of the newest entries; the oldest are dropped once the count passes MaxLogEntries.
        /// </summary>
        private readonly Queue<string> _log;
        private const int MaxLogEntries = 500;

        /// <summary>
        /// Gets the global logger.
        /// </summary>
        /// <remarks>Singleton</remarks>
        public static CommunicationLog Instance
        {
            get
            {
                // Not thread safe; concurrent first access can create two logs, and entries
                // written to the losing one are lost.
                if (_instance == null)
                {
                    _instance = new CommunicationLog();
                }
                return _instance;
            }
        }
        private static CommunicationLog _instance;

        protected CommunicationLog()
        {
            _log = new Queue<string>();
        }

        /// <summary>
        /// Adds a request and the device response to the log.
        /// </summary>
        /// <param name="command">The request.</param>
        /// <param name="reply">The device reponse.</param>
        public void AddEntry(string command, string reply)
        {
            // Time of day only, to the millisecond, so entries spanning midnight cannot be ordered
            // by timestamp alone.
            string timestamp = DateTime.Now.ToString("HH:mm:ss.fff");
            string entry = string.Format("{0}: {1} {2}", timestamp, command, reply);
            AddEntry(entry);
        }

        /// <summary>
        /// Adds a general message to the log.
        /// </summary>
        /// <param name="message">The message.</param>
        public void AddEntry(string message)
        {
            // The queue is not synchronized; calls from several threads, or writing the file while
            // adding, need outside locking.
            _log.Enqueue(message);
            while (_log.Count > MaxLogEntries)
            {
                _log.Dequeue();
            }
        }

        /// <summary>
        /// Write entire log to file. UTF-8 encoding, one item per line.
        /// </summary>
        /// <param name="filePath">Path of the logfile.</param>
        public void WriteToFile(string filePath)
        {
            // CreateText overwrites an existing file and writes UTF-8.
            using (StreamWriter file = File.CreateText(filePath))
            {
                foreach (string logItem in _log)
                {
                    file.WriteLine(logItem);
                }
            }
        }
    }
}

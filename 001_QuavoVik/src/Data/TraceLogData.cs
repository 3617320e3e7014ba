/*
 * Holds a mode string and an ordered list of log lines, with the list created empty and exposed
 * for callers to fill.
 */
using System.Collections.Generic;

namespace QuavoVik.Data
{
    internal class TraceLogData
    {
        private readonly List<string> _logItems;

        public IList<string> LogItems => _logItems;

        public string Mode { get; set; }

        public TraceLogData()
        {
            _logItems = new List<string>();
        }
    }
}

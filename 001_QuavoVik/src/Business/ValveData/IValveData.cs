/*
 * Time-stamped chart data: a list of time stamps plus data series, which can be cleared, trimmed
 * before a given time, cloned and counted.
 */
using System;
using System.Collections.Generic;

namespace QuavoVik.Business.ValveData
{
    public interface IValveData
    {
        IList<DateTime> TimeStamps { get; }
        IEnumerable<ValveDataSeries> DataSeries { get; }
        void Clear();
        void TrimStart(DateTime trimTime);
        IValveData Clone();
        int Count { get; }
    }
}

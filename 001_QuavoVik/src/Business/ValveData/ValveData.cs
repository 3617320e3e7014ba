/*
 * Holds chart samples as one list of timestamps and, per series, a parallel list of values, so
 * index i of every list belongs to the same point. Points are added at the end and trimmed from
 * the front. Clone copies both the timestamps and every series.
 */
using System;
using System.Collections.Generic;

namespace QuavoVik.Business.ValveData
{
    public class ValveData : IValveData
    {
        // Fields
        private readonly List<DateTime> _timeStamps;
        private readonly List<ValveDataSeries> _dataSeries;

        public ValveData()
        {
            _timeStamps = new List<DateTime>();
            _dataSeries = new List<ValveDataSeries>();
        }

        /// <summary>
        /// Deep copy: the timestamp list and each series' values are copied, so changes to the
        /// clone do not affect the original.
        /// </summary>
        private ValveData(ValveData valveData)
        {
            _timeStamps = new List<DateTime>(valveData.TimeStamps);

            // Clone DataSeries
            _dataSeries = new List<ValveDataSeries>();
            foreach (ValveDataSeries dataSeries in valveData.DataSeries)
            {
                _dataSeries.Add(dataSeries.Clone());
            }
        }

        public void AddDataSeries(ValveDataSeries dataSeries)
        {
            _dataSeries.Add(dataSeries);
        }

        public IEnumerable<ValveDataSeries> DataSeries => _dataSeries;

        public void Clear()
        {
            _timeStamps.Clear();

            foreach (ValveDataSeries dataSeries in _dataSeries)
            {
                // Series stay registered; only their values are removed.
                dataSeries.Values.Clear();
            }
        }

        public IList<DateTime> TimeStamps => _timeStamps;

        public void AddDataPoint(ValveDataPoint dataPoint)
        {
            _timeStamps.Add(dataPoint.Timestamp);
            int seriesIndex = 0;
            foreach (ValveDataSeries dataSeries in _dataSeries)
            {
                // Values are taken by position, so the point needs at least as many values as
                // there are series.
                dataSeries.Values.Add(dataPoint.Values[seriesIndex++]);
            }
        }

        public void TrimStart(DateTime trimTime)
        {
            // Removes points from the front one at a time while they are older than trimTime, and
            // stops at the first point at or after it.
            while (_timeStamps.Count > 0 && _timeStamps[0] < trimTime)
            {
                _timeStamps.RemoveAt(0);

                foreach (ValveDataSeries dataSeries in _dataSeries)
                {
                    dataSeries.Values.RemoveAt(0);
                }
            }
        }

        public IValveData Clone()
        {
            return new ValveData(this);
        }

        /// <summary>
        /// Total stored values; for example, 100 points over 3 series gives 300.
        /// </summary>
        public int Count => _timeStamps.Count * _dataSeries.Count;
    }
}

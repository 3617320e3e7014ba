using System;
using System.Windows;
using C1.WPF.C1Chart;

namespace QuavoVik.Business.ValveData
{
    /// <summary>
    /// Collects valve data for the chart, controls scanning and recording, and hands off records
    /// and the trace log.
    /// </summary>
    internal interface IDataManager
    {
        /// <summary>
        /// Occurs when datamanager has added a new data serie.
        /// </summary>
        event EventHandler DataSeriesChanged;

        /// <summary>
        /// Occurs when datamanager has added a new data.
        /// </summary>
        event EventHandler NewData;

        /// <summary>
        /// Gets or sets scan rate.
        /// </summary>
        int ScanRate { get; set; }

        event EventHandler ScanRateChanged;

        event EventHandler RunningStateChanged;

        /// <summary>
        /// The flags control what the record dialog offers after a communication error and whether
        /// analysis is allowed.
        /// </summary>
        void ShowRecordDialog(bool communicationError, bool canAnalyze);

        RecordData LoadRecordData();

        void Clear();

        void Start();

        void Stop();

        bool IsRunning { get; }

        ITraceLogManager TraceLog { get; set; }

        bool IsRecording { get; set; }

        IValveData ChartData { get; }
    }
}

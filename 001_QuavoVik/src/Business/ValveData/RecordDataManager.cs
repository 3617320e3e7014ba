/*
 * Records chart data points into a sequence of temporary files and, when recording ends, lets the
 * user save, analyze or discard them. StartRecording opens the first file with a header. Each
 * WriteDataPoint appends one line of seconds-since-start plus values, rolling over to a new file
 * once the current one spans the configured record time range, or 28800 seconds when that range is
 * zero. LoadRecordData merges all temporary files into one RecordData, copies series visibility
 * from the live chart and trims the result to the record time range. ShowRecordDialog drives the
 * end of a recording and deletes the temporary files for save or discard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Dialogs.Record;

namespace QuavoVik.Business.ValveData
{
    internal class RecordDataManager
    {
        private readonly IDevice _device;
        private readonly IDataManager _dataManager;

        // File
        private readonly TempFile _recordDataFile;

        /// <summary>
        /// Null until the first point after StartRecording arrives; every written timestamp is an
        /// offset from it.
        /// </summary>
        private DateTime? _recordStartTime;
        /// <summary>
        /// Start of the current file, used only to decide when to roll over.
        /// </summary>
        private DateTime _fileStartTime;

        /// <summary>
        /// Eight hours: the per-file length when no record time range is set, and the total length
        /// past which analyze is disabled and saving switches to the multiple-file path.
        /// </summary>
        private const int MaxRecordSeconds = 28800;

        public RecordDataManager(IDevice device, IDataManager dataManager)
        {
            _device = device;
            _dataManager = dataManager;
            _recordDataFile = new TempFile();
        }

        public void Dispose()
        {
            _recordDataFile.Close();
        }

        public void StartRecording()
        {
            // Cleared so the next WriteDataPoint becomes time zero of the new recording.
            _recordStartTime = null;
            CreateRecordDataFile(true);
        }

        public void StopRecording()
        {
            // Only closes the current file; the files stay in place for loading, saving or
            // discarding.
            _recordDataFile.Close();
        }

        public RecordData LoadRecordData()
        {
            RecordData recordData = new RecordData();

            // Load first file
            string file = _recordDataFile.Files[0];
            ChartDataPersistence chartDataPersistence = new ChartDataPersistence(recordData);
            chartDataPersistence.LoadFromFile(file);

            int seriesIndex = 0;
            foreach (ValveDataSeries dataSeries in _dataManager.ChartData.DataSeries)
            {
                // Visibility is copied by position, so the loaded series are matched to the live
                // chart's series in order.
                recordData.DataSeries[seriesIndex++].Visible = dataSeries.Visible;
            }

            // Load more files
            for (int fileCounter = 1; fileCounter < _recordDataFile.Files.Count; ++fileCounter)
            {
                file = _recordDataFile.Files[fileCounter];
                RecordData recordData2 = new RecordData();
                ChartDataPersistence chartDataPersistence2 = new ChartDataPersistence(recordData2);
                chartDataPersistence2.LoadFromFile(file);
                // Later files are appended to the first in the order of the Files list.
                recordData.Append(recordData2);
            }

            // Trim
            recordData.TakeLatestValues(ApplicationConfig.Instance.Chart.RecordTimeRange);

            return recordData;
        }

        // Save
        private void SaveRecordData(string filePath)
        {
            if (HasMultipleRecordFiles())
            {
                SaveMultipleFiles(filePath);
            }
            else
            {
                SaveSingleFile(filePath);
            }

            // Runs after either save path, so the temporary files are gone once saving completes;
            // an exception from saving skips this delete.
            _recordDataFile.Delete();
        }

        private bool HasMultipleRecordFiles()
        {
            // Compares total recording time, not file count, with MaxRecordSeconds. Before any
            // point is written the start time is null, GetValueOrDefault gives DateTime.MinValue,
            // the elapsed time is huge and this returns true.
            return (DateTime.Now - _recordStartTime.GetValueOrDefault()).TotalSeconds > MaxRecordSeconds;
        }

        private void SaveSingleFile(string filePath)
        {
            // Goes through LoadRecordData, so the saved file is also trimmed to the record time
            // range and carries the live chart's visibility.
            RecordData recordData = LoadRecordData();
            ChartDataPersistence chartDataPersistence = new ChartDataPersistence(recordData);
            chartDataPersistence.SaveToFile(filePath);
        }

        private void SaveMultipleFiles(string filePath)
        {
            // Can copy the files directly
            if (_dataManager.ChartData.DataSeries.All(ds => ds.Visible))
            {
                _recordDataFile.Save(filePath);
                return;
            }

            for (int fileIndex = 0; fileIndex < _recordDataFile.Files.Count; fileIndex++)
            {
                // Read file
                string sourceFile = _recordDataFile.Files[fileIndex];
                // Save file numbers are one-based: the first temporary file gets number 1.
                string saveFile = _recordDataFile.GetSaveFilePath(filePath, fileIndex + 1);
                RecordData recordData = new RecordData();
                ChartDataPersistence chartDataPersistence = new ChartDataPersistence(recordData);
                chartDataPersistence.LoadFromFile(sourceFile);

                // Set visible
                int seriesIndex = 0;
                foreach (ValveDataSeries dataSeries in _dataManager.ChartData.DataSeries)
                {
                    recordData.DataSeries[seriesIndex++].Visible = dataSeries.Visible;
                }

                // Save
                chartDataPersistence.SaveToFile(saveFile);
            }
        }

        private void CreateRecordDataFile(bool deleteExisting)
        {
            // deleteExisting is true only from StartRecording; rollover passes false so the
            // earlier files of the same recording are kept.
            System.IO.StreamWriter writer = _recordDataFile.Create("ChartData", deleteExisting);

            // Each file gets its own header from the device and the current chart series, so
            // LoadRecordData can load every file on its own.
            ChartDataPersistence chartDataPersistence = new ChartDataPersistence(new RecordData(_device, _dataManager.ChartData));
            chartDataPersistence.SaveHeader(writer, true);
        }

        public void WriteDataPoint(ValveDataPoint dataPoint)
        {
            double timeStampSeconds;
            if (_recordStartTime == null)
            {
                _recordStartTime = dataPoint.Timestamp;
                _fileStartTime = dataPoint.Timestamp;
                timeStampSeconds = 0.0;
            }
            else
            {
                // This offset is in seconds from the first point of the whole recording, e.g. 2.5
                // for a point 2500 ms in. It does not restart with each new file.
                timeStampSeconds = (dataPoint.Timestamp - _recordStartTime.Value).TotalSeconds;
            }

            // Checked against the current file's start. For example, with a 10 minute range and a
            // file started at 12:00:00, a point at 12:10:00 opens a new file and is written to it.
            // The first point sets the file start to its own timestamp, so it does not trigger a
            // rollover for any positive range.
            if (ShouldCreateNewFile(dataPoint.Timestamp))
            {
                _recordDataFile.Close();
                CreateRecordDataFile(false);

                // Delete older files (keep 2 extra)
                if (ApplicationConfig.Instance.Chart.RecordTimeRange != TimeSpan.Zero)
                {
                    _recordDataFile.DeleteOldFiles(2);
                }

                // Reset after the new file is created so the next rollover is measured from this
                // point.
                _fileStartTime = dataPoint.Timestamp;
            }

            string chartValues = ChartDataPersistence.FormatChartValues(timeStampSeconds, dataPoint.Values);
            _recordDataFile.WriteLine(chartValues);
        }

        private bool ShouldCreateNewFile(DateTime timestamp)
        {
            TimeSpan recordTimeRange = ApplicationConfig.Instance.Chart.RecordTimeRange;
            // With a zero range, files are still cut every MaxRecordSeconds, that is, every 28800
            // seconds of point timestamps.
            TimeSpan maxTime = recordTimeRange == TimeSpan.Zero ? TimeSpan.FromSeconds(MaxRecordSeconds) : recordTimeRange;
            return timestamp >= _fileStartTime.Add(maxTime);
        }

        public void ShowRecordDialog(IDataManager dataManager, bool communicationError, bool canAnalyze)
        {
            // Do not allow analyze for multiple record files
            if (HasMultipleRecordFiles())
            {
                canAnalyze = false;
            }

            RecordViewModel viewModel = new RecordViewModel(_device, communicationError, canAnalyze);
            RecordDialogResult result = DialogFactory.Instance.ShowRecordDialog(viewModel);
            // Save and Discard delete the temporary files; Analyze leaves them in place. Any other
            // action throws InvalidEnumArgumentException.
            switch (result.Action)
            {
                case RecordAction.Save:
                    SaveRecordData(result.SaveFilePath);
                    break;
                case RecordAction.Analyze:
                    // Uses the dataManager argument, not the one held by this object.
                    DialogFactory.Instance.ShowChartAnalyzer(_device, dataManager, true);
                    break;
                case RecordAction.Discard:
                    DiscardRecordData();
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        private void DiscardRecordData()
        {
            _recordDataFile.Delete();
        }
    }
}

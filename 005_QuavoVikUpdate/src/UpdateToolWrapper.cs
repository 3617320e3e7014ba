/*
 * Runs a single update or diagnostic dump without the window. Update matches a file's extension
 * against a fixed table of file types, starts the update service on it, and polls a progress
 * service until it completes. It then writes a report when ReportFilePath is set and returns the
 * success flag. CreateDiagnosticFile connects to a device and writes diagnostic parameter
 * information to a file. Each call creates its own device instance and services, so the file table
 * and the report path are the only state shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuavoVik.Communication.Diagnostic;
using QuavoVik.Communication.Interface;
using QuavoVik.Update.Business;
using QuavoVik.Update.Business.Report;
using QuavoVik.Update.Business.Zip;

namespace QuavoVik.Update
{
    public class UpdateToolWrapper
    {
        private IList<FileType> _files;

        public UpdateToolWrapper()
        {
            _files = InitFileTypes();
        }

        public string ReportFilePath { get; set; }

        #region Initialize
        private IList<FileType> InitFileTypes()
        {
            return new List<FileType>
            {
                new FileType("Valve firmware", ".drasatia;*.bin", 0, 1),
                new FileType("Interface firmware", ".net", 2, 3),
                new FileType("Motion controller firmware axis 1", ".mc1", 3, 4),
                new FileType("Motion controller firmware axis 2", ".mc2", 4, 5),
                new FileType("Motion controller firmware axis 3", ".mc3", 5, 6),
                new FileType("Motion controller firmware sync", ".mc4", 6, 7),
                new FileType("Drive parameter file", ".drive", -1, 16),
                new FileType("Configuration parameter file", ".config", -1, 17),
                new FileType("CPA service software", ".cpa", 1, 2),
                new FileType("Sequencer file", ".seq", -1, 18),
            };
        }
        #endregion

        public bool Update(string filePath)
        {
            var communicationDevice = DeviceFactory.CreateInstance();
            var serialNumber = string.Empty;
            var reportService = new ReportService();
            var zipFileService = new ZipFileService();
            var progressService = new MockProgressService();
            var updateService = new UpdateService(communicationDevice, serialNumber, reportService, zipFileService, progressService);

            var extension = System.IO.Path.GetExtension(filePath);
            // Extension lists may hold several patterns split on ';' with a leading '*' trimmed,
            // so ".drasatia;*.bin" matches both ".drasatia" and ".bin". The comparison is
            // case-sensitive, so ".BIN" is rejected.
            var fileType = _files.FirstOrDefault(item => item.Extension.Split(';').Any(part => part.TrimStart('*') == extension));
            // An unmatched extension only adds a report line and no update starts, so the return
            // value is whatever IsSuccess holds without a run.
            if (fileType == null)
                reportService.AddReportLine(string.Format("File type is not supported: {0}", System.IO.Path.GetExtension(filePath)));
            else
            {
                try
                {
                    // The FileType from the shared table is modified in place, so its FilePath
                    // stays set on this wrapper for later calls.
                    fileType.FilePath = filePath;
                    updateService.Start(new[] { fileType });
                    // Blocks the calling thread, checking every 100 ms, for as long as completion
                    // takes.
                    while (!progressService.IsCompleted)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message goes into the report. The exception is not rethrown, so
                    // Update still returns the progress flag.
                    reportService.AddReportLine(ex.Message);
                }
            }

            // Without ReportFilePath, the collected lines, including any error messages, are not
            // written anywhere by this method.
            if (!string.IsNullOrEmpty(ReportFilePath))
                reportService.CreateReport(ReportFilePath);

            return progressService.IsSuccess;
        }

        /// <summary>
        /// Failures are written to the report when ReportFilePath is set; otherwise they are thrown.
        /// </summary>
        public void CreateDiagnosticFile(string filePath)
        {
            var communicationDevice = DeviceFactory.CreateInstance();
            try
            {
                communicationDevice.Connect(true);
                var parameterInformation = new ParameterInformation(ParameterInformationType.Diagnostic);
                parameterInformation.Write(communicationDevice, filePath);
            }
            catch (Exception ex)
            {
                // Connection failures and write failures both reach this handler.
                if (!string.IsNullOrEmpty(ReportFilePath))
                {
                    var reportService = new ReportService();
                    reportService.AddReportLine(ex.Message);
                    reportService.CreateReport(ReportFilePath);
                }
                else
                {
                    // A bare throw rethrows the exception with its original stack trace.
                    throw;
                }
            }
        }
    }
}

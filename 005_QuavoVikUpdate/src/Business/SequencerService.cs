/*
 * Runs a sequencer file against a device and reduces the run to one Success flag. StartUpdate
 * resets the counters, loads the file and starts the worker. The worker's events then add one
 * report line per command and clear Success on any error. When the worker reaches Ready, a run
 * with zero executed commands is also a failure, and Completed is raised, on the WPF dispatcher
 * when an application exists. Callers read Success after Completed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Sequencer.Business;
using QuavoVik.Sequencer.Data;
using QuavoVik.Update.Business.Report;

namespace QuavoVik.Update.Business
{
    class SequencerService
    {
        private readonly IDevice _device;
        private readonly IReportService _reportService;
        private readonly IProgressService _progressService;
        
        private readonly SequenceWorker _sequenceWorker;

        private int _commandCount;

        public bool Success { get; private set; }

        public event EventHandler Completed;

        public SequencerService(IDevice device, IReportService reportService, IProgressService progressService)
        {
            _device = device;
            _reportService = reportService;
            _progressService = progressService;
            
            _sequenceWorker = new SequenceWorker(device, null);
            // With StopOnError set, the first failing command ends the sequence, and the Ready
            // handler then reports completion.
            _sequenceWorker.StopOnError = true;
            _sequenceWorker.ValueFormat = ValueFormat.Hexadecimal;
            _sequenceWorker.SequenceStateChanged += SequenceWorker_OnSequenceStateChanged;
            _sequenceWorker.CommandExecuted += SequenceWorker_OnCommandExecuted;
        }

        public void StartUpdate(string filePath)
        {
            // Both values must be reset before each run: the Ready handler uses the count to
            // detect an empty file, and Success is only ever cleared during a run.
            _commandCount = 0;
            Success = true;

            if (!_device.IsConnected())
            {
                _device.Connect(false);
            }

            _progressService.SetText("Setting parameters...");
            // -1 switches the progress display to indeterminate, because the command total is not
            // known here.
            _progressService.SetProgress(-1);

            var sequence = new SequenceData();
            
            new SequencerDataPersistence(sequence).LoadFromFile(filePath);

            var settings = new SequenceSettings
            {
                Sequence = sequence,
                TargetCycles = 1,
                RetryOnError = true
            };

            _sequenceWorker.Start(settings);
        }

        private void SequenceWorker_OnSequenceStateChanged(object sender, SequenceStateChangedEventArgs args)
        {
            if (args.State == SequenceState.Ready)
            {
                // An empty sequence still reaches Ready with no errors. Without this check it
                // would count as a success.
                if (_commandCount == 0)
                {
                    _reportService.AddReportLine("File contains no commands");
                    Success = false;
                }

                // Completed subscribers may touch UI objects, so the event is queued on the UI
                // thread. With no WPF application, as in tests, it is raised directly.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(OnCompleted));
                }
                else
                {
                    OnCompleted();
                }
            }
        }

        private void SequenceWorker_OnCommandExecuted(object sender, CommandExecutedEventArgs args)
        {
            // Each executed command adds one report line with the command followed by the device's
            // reply.
            var text = $"{args.Command} {args.Reply}";
            _reportService.AddReportLine(text);

            if (args.IsError)
            {
                Success = false;
            }

            _commandCount++;
        }

        private void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}

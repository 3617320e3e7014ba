/*
 * Edits and runs a sequence of device commands. The sequence data, value format and target cycle
 * count are static, so they carry over between dialog instances for the life of the process, while
 * each instance creates its own worker and transmission history. Worker events feed back into the
 * dialog. Executed commands go into the history and move the grid selection, state changes update
 * the start button text and edit permissions, and format and duration changes update bound
 * properties. Load and Save use SequencerDataPersistence with a file, or with the clipboard when
 * the path is null, and are enabled only in the Ready state.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using QuavoVik.Business;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Controls.TransmissionHistory;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Sequencer.Business;
using QuavoVik.Sequencer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QuavoVik.Presentation.Dialogs.Sequencer
{
    class SequencerViewModel : LocalRemoteBaseViewModel
    {
        private readonly SequenceWorker _sequenceWorker;
        private readonly TransmissionHistoryViewModel _transmissionHistoryViewModel;

        /// <summary>
        /// Shared by all instances; Load replaces it only after a complete load succeeds.
        /// </summary>
        private static SequenceData _data;

        private SequenceState _state;

        private static ValueFormat _valueFormat;
        /// <summary>
        /// Hexadecimal is the format until a user or the worker changes it; after that the last
        /// format is kept for the rest of the process.
        /// </summary>
        static SequencerViewModel() { _data = new SequenceData(); _valueFormat = ValueFormat.Hexadecimal; }

        /// <summary>
        /// Static so the last count is reused by the next dialog; the constructor raises values
        /// below 1 to 1.
        /// </summary>
        public static int TargetCycles { get; set; }

        public int CurrentCycle { get; private set; }

        public int SelectedIndex { get; set; }

        /// <summary>
        /// Assigned by the view on load to the grid's DeleteCommand.
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Assigned by the view and called without a null check for every executed command, so it
        /// must be set before a sequence runs.
        /// </summary>
        public Action<int> RequestShowProgress { get; set; }

        public string SerialNumber { get; private set; }

        public SequencerViewModel(IDevice device, IDataManager dataManager)
            : base(device, "Sequencer")
        {
            SerialNumber = device.GetSerialNumber();

            _transmissionHistoryViewModel = new TransmissionHistoryViewModel(SerialNumber);
            // Starting the worker with the static format makes a format chosen in an earlier
            // dialog apply here too.
            _sequenceWorker = new SequenceWorker(device, new CommandParser(device, dataManager, _transmissionHistoryViewModel)) { ValueFormat = _valueFormat };
            _sequenceWorker.CommandExecuted += SequenceWorker_OnCommandExecuted;
            _sequenceWorker.SequenceStateChanged += SequenceWorker_OnSequenceStateChanged;
            _sequenceWorker.ValueFormatChanged += SequenceWorker_OnValueFormatChanged;
            _sequenceWorker.CommandDurationChanged += SequenceWorker_OnCommandDurationChanged;

            // For example, 0 or -3 becomes 1, while 5 stays 5.
            TargetCycles = TargetCycles <= 0 ? 1 : TargetCycles;
            CurrentCycle = 0;

            // An unlabelled separator button with no command.
            AddToolBarButton(new ToolBarButtonViewModel(string.Empty, null, ToolbarButtonImage.VerticalLine, Dock.Left));
            AddToolBarButton(new ToolBarButtonViewModel("Load", new BaseCommand(command => Load(), canExecute => CanEditSequence), ToolbarButtonImage.Load, Dock.Left));
            AddToolBarButton(new ToolBarButtonViewModel("Save", new BaseCommand(command => Save(), canExecute => CanEditSequence), ToolbarButtonImage.Save, Dock.Left));
            AddHelpToolBarButton(HelpTopic.Sequencer);
        }

        protected override void OnDispose()
        {
            _transmissionHistoryViewModel.Dispose();
            base.OnDispose();
        }

        #region Sequencer

        /// <summary>
        /// Reads the static _data on each access, so raising the property change after Load makes
        /// bindings pick up the replaced list.
        /// </summary>
        public IList<SequenceItem> Items { get { return _data.Items; } }

        #region SequencerFileName

        private string _sequencerFileName;

        public string SequencerFileName
        {
            get { return _sequencerFileName; }
            set { _sequencerFileName = value; OnPropertyChanged(() => SequencerFileName); }
        }

        #endregion SequencerFileName

        #region CommandDuration

        private string _commandDuration;

        public string CommandDuration
        {
            get { return _commandDuration; }
            set { _commandDuration = value; OnPropertyChanged(() => CommandDuration); }
        }

        #endregion CommandDuration

        #region StopOnError

        public bool StopOnError
        {
            get { return _sequenceWorker.StopOnError; }
            set { _sequenceWorker.StopOnError = value; OnPropertyChanged(() => StopOnError); }
        }

        #endregion StopOnError

        #region ValueFormat

        public ValueFormat ValueFormat
        {
            get { return _valueFormat; }
            set { _valueFormat = value; _sequenceWorker.ValueFormat = value; OnPropertyChanged(() => ValueFormat); }
        }

        #endregion ValueFormat

        private void Load()
        {
            var filePath = FileDialog.LoadFile(FileDialogType.Sequencer);
            if (filePath != null)
                Load(filePath);
        }

        /// <summary>
        /// A null path loads from the clipboard. The new data is filled completely before it is
        /// assigned to _data, so a FileFormatException leaves the current sequence intact and only
        /// shows its message. Path.GetFileName(null) returns null, so a clipboard load clears the
        /// displayed file name.
        /// </summary>
        private void Load(string filePath)
        {
            try
            {
                var data = new SequenceData();
                var persistence = new SequencerDataPersistence(data);
                if (filePath != null)
                    persistence.LoadFromFile(filePath);
                else
                    persistence.LoadFromClipboard();

                _data = data;
                OnPropertyChanged(() => Items);
                SequencerFileName = Path.GetFileName(filePath);
            }
            catch (FileFormatException ex)
            {
                MessageBox.Show(ex.Message, "Sequencer Data");
            }
        }

        /// <summary>
        /// The displayed file name changes only after the file save returns.
        /// </summary>
        private void Save()
        {
            var filePath = FileDialog.SaveFile(FileDialogType.Sequencer, null);
            if (filePath != null)
            {
                Save(filePath);
                SequencerFileName = Path.GetFileName(filePath);
            }
        }

        /// <summary>
        /// A null path saves to the clipboard; that route leaves SequencerFileName unchanged.
        /// </summary>
        private void Save(string filePath)
        {
            var persistence = new SequencerDataPersistence(_data);
            if (filePath != null)
                persistence.SaveToFile(filePath);
            else
                persistence.SaveToClipboard();
        }

        private ICommand _startCommand;

        public ICommand StartCommand { get { return _startCommand = _startCommand ?? new BaseCommand(Start, CanStart); } }

        /// <summary>
        /// The same command appears as Start, Pause or Resume, and in every state it builds
        /// settings from the current static data and calls the worker's Start. History is cleared
        /// only from Ready, so resuming from Paused keeps it.
        /// </summary>
        private void Start(object args)
        {
            // Clear communication data and start new data collection when starting a new sequence
            if (State == SequenceState.Ready)
                _transmissionHistoryViewModel.ClearCommand.Execute(null);

            var settings = new SequenceSettings { Sequence = _data, TargetCycles = TargetCycles, RetryOnError = false, };
            _sequenceWorker.Start(settings);
        }
        /// <summary>
        /// An empty sequence cannot be started.
        /// </summary>
        private bool CanStart(object args)
        { return _data.Count > 0; }

        private ICommand _stopCommand;
        public ICommand StopCommand { get { return _stopCommand = _stopCommand ?? new BaseCommand(Stop, CanStop); } }

        private void Stop(object args)
        { _sequenceWorker.Stop(); }

        private bool CanStop(object args)
        { return State == SequenceState.Running || State == SequenceState.Paused; }

        private ICommand _insertRowCommand;
        public ICommand InsertRowCommand { get { return _insertRowCommand = _insertRowCommand ?? new BaseCommand(InsertRow, canExecute => true); } }

        /// <summary>
        /// Inserts a blank item at SelectedIndex in the shared static data.
        /// </summary>
        private void InsertRow(object args)
        {
            _data.InsertItem(SelectedIndex, new SequenceItem());
        }

        #endregion Sequencer

        #region UI binding

        /// <summary>
        /// Any state other than Ready, Running or Paused throws InvalidEnumArgumentException.
        /// </summary>
        public string StartButtonText
        {
            get
            {
                switch (State)
                {
                    case SequenceState.Ready: return "Start";
                    case SequenceState.Running: return "Pause";
                    case SequenceState.Paused: return "Resume";
                    default: throw new InvalidEnumArgumentException();
                }
            }
        }

        #endregion UI binding

        /// <summary>
        /// Commands with null or empty text skip the history but still update the cycle count and
        /// grid progress, and the duration display is cleared after each command.
        /// </summary>
        private void SequenceWorker_OnCommandExecuted(object sender, CommandExecutedEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.Command))
                _transmissionHistoryViewModel.InsertCommand(args.DateTime, args.Command, args.Reply);

            CurrentCycle = args.Cycle;
            OnPropertyChanged(() => CurrentCycle);
            RequestShowProgress(args.Index);

            CommandDuration = string.Empty;
        }

        private void SequenceWorker_OnSequenceStateChanged(object sender, SequenceStateChangedEventArgs args)
        {
            // SequenceStateChanged is also triggered if sequence gets stopped due to an error -> call on gui thread to avoid access errors
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { State = args.State; }));
        }

        /// <summary>
        /// Goes through the ValueFormat setter, so the static field, the worker and the binding are
        /// all updated, and the worker receives its own format back.
        /// </summary>
        private void SequenceWorker_OnValueFormatChanged(object sender, ValueFormatChangedEventArgs args)
        {
            ValueFormat = args.ValueFormat;
        }

        private void SequenceWorker_OnCommandDurationChanged(object sender, CommandDurationChangedEventArgs args)
        {
            CommandDuration = args.CommandDuration.ToString();
        }

        /// <summary>
        /// Besides notifying bindings, InvalidateRequerySuggested makes WPF re-evaluate CanExecute
        /// for Start, Stop, Load, Save and the clipboard commands after each state change.
        /// </summary>
        private SequenceState State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged(() => StartButtonText);
                OnPropertyChanged(() => CanEditSequence);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// The arguments are not used, so closing is never cancelled; the worker is stopped in
        /// every case.
        /// </summary>
        public override void OnClosing(CancelEventArgs args)
        {
            _sequenceWorker.Stop();
        }

        public TransmissionHistoryViewModel TransmissionHistory { get { return _transmissionHistoryViewModel; } }

        /// <summary>
        /// Gates Load, Save and both clipboard commands, so the sequence can be replaced or
        /// exported only while nothing is running or paused.
        /// </summary>
        public bool CanEditSequence { get { return State == SequenceState.Ready; } }

        #region SaveToClipboard

        private ICommand _saveToClipboardCommand;

        public ICommand SaveToClipboardCommand { get { return _saveToClipboardCommand = _saveToClipboardCommand ?? new BaseCommand(SaveToClipboard, canExecute => CanEditSequence); } }

        private void SaveToClipboard(object args)
        {
            Save(null);
        }

        #endregion SaveToClipboard

        #region LoadFromClipboard

        private ICommand _loadFromClipboardCommand;

        public ICommand LoadFromClipboardCommand { get { return _loadFromClipboardCommand = _loadFromClipboardCommand ?? new BaseCommand(LoadFromClipboard, canExecute => CanEditSequence); } }

        private void LoadFromClipboard(object args)
        {
            Load(null);
        }

        #endregion LoadFromClipboard
    }
}

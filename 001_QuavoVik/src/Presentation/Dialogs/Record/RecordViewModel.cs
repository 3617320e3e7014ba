/*
 * Backs the dialog shown for a finished recording, where the user chooses Save, Analyze or
 * Discard. The choice, and for Save the chosen file path, is left in Result for the caller to read
 * after the dialog closes. Result starts as Discard with an empty path, so a dialog closed without
 * any command reports Discard.
 */
using System;
using System.Windows.Input;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;
using QuavoVik.Presentation.Helpers;
using System.Windows.Threading;

namespace QuavoVik.Presentation.Dialogs.Record
{
    public class RecordDialogResult
    {
        public RecordAction Action { get; set; }
        
        public string SaveFilePath { get; set; }

        public RecordDialogResult()
        {
            Action = RecordAction.Discard;
            SaveFilePath = string.Empty;
        }
    }

    public class RecordViewModel : DialogViewModel
    {
        readonly string _serialNumber;

        /// <summary>
        /// On a communication error the title changes and the device is not asked for its serial
        /// number, so the default save file name is built with an empty serial.
        /// </summary>
        public RecordViewModel(IDevice device, bool communicationError, bool canAnalyze)
            : base(communicationError ? "Communication Error" : "Record")
        {
            _serialNumber = communicationError ? string.Empty : device.GetSerialNumber();
            Result = new RecordDialogResult();
            CanAnalyze = canAnalyze;
        }

        public RecordDialogResult Result { get; private set; }

        public bool CanAnalyze { get; private set; }

        #region Save

        private ICommand _saveCommand;

        public ICommand SaveCommand { get { return _saveCommand = _saveCommand ?? new BaseCommand(Save, canSave => true); } }

        /// <summary>
        /// If the file dialog returns null, Result stays unchanged and the dialog remains open.
        /// </summary>
        private void Save(object args)
        {
            var defaultFileName = FileDialog.GetDefaultFileName("ChartData", _serialNumber);
            var filePath = FileDialog.SaveFile(FileDialogType.RecordSave, defaultFileName);
            if (filePath != null)
            {
                Result.Action = RecordAction.Save;
                Result.SaveFilePath = filePath;
                Close(true);
            }
        }

        #endregion Save

        #region Analyze

        private ICommand _analyzeCommand;

        /// <summary>
        /// Enabled only when canAnalyze was true at construction; the value cannot change for the
        /// dialog's lifetime.
        /// </summary>
        public ICommand AnalyzeCommand { get { return _analyzeCommand = _analyzeCommand ?? new BaseCommand(Analyze, canAnalyze => CanAnalyze); } }

        private void Analyze(object args)
        {
            Result.Action = RecordAction.Analyze;
            Close(true);
        }

        #endregion Analyze

        #region Discard

        private ICommand _discardCommand;

        public ICommand DiscardCommand { get { return _discardCommand = _discardCommand ?? new BaseCommand(Discard, canDiscard => true); } }

        private void Discard(object args)
        {
            Result.Action = RecordAction.Discard;
            Close(true);
        }
        #endregion Discard
    }
}

/*
 * Keeps the transmission log as an observable list of text lines for the view. One lock object
 * guards every change to the list and every read of it. BindingOperations is told about that lock,
 * so WPF takes it too when it reads the bound collection. ClearCommand empties the list, and
 * SaveToFileCommand writes it to a text file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Data;
using System.Windows.Input;
using QuavoVik.Data;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.TransmissionHistory
{
    /// <summary>
    /// The commands sent to the valve with their replies, one line each: time, command and reply
    /// separated by tabs. Commands may be inserted from the sequencer's worker thread.
    /// </summary>
    internal class TransmissionHistoryViewModel : DisposableViewModel
    {
        private readonly string _serialNumber;
        private readonly ObservableCollection<string> _items;
        private readonly object _lockObject;
        private ICommand _clearCommand;
        private ICommand _saveToFileCommand;

        public TransmissionHistoryViewModel(string serialNumber)
        {
            _serialNumber = serialNumber;
            _items = new ObservableCollection<string>();
            _lockObject = new object();
            // Without this registration, changing the bound collection from a thread other than
            // the UI thread would make WPF throw.
            BindingOperations.EnableCollectionSynchronization(_items, _lockObject);
        }

        public IEnumerable<string> Items
        {
            get { return _items; }
        }

        public void InsertCommand(DateTime dateTime, string command, string reply)
        {
            lock (_lockObject)
            {
                // For example, a command sent at 14:03:07.250 gives "14:03:07.250", then a tab,
                // the command, another tab and the reply; HH is the 24-hour clock.
                _items.Add(string.Format("{0:HH:mm:ss.fff}\t{1}\t{2}", dateTime, command, reply));
            }
        }

        public ICommand ClearCommand
        {
            // Created once and cached, so bindings always get the same command object.
            get { return _clearCommand ?? (_clearCommand = new BaseCommand(Clear)); }
        }

        private void Clear(object args)
        {
            lock (_lockObject)
            {
                _items.Clear();
            }
        }

        /// <summary>
        /// The parameter is the file path; without one the user chooses the file.
        /// </summary>
        public ICommand SaveToFileCommand
        {
            get { return _saveToFileCommand ?? (_saveToFileCommand = new BaseCommand(SaveToFile)); }
        }

        private void SaveToFile(object args)
        {
            // When no path is given, a save dialog opens with the default name from
            // GetDefaultFileName, based on the history file name and the serial number.
            var filePath = (string)args ?? FileDialog.SaveFile(FileDialogType.Terminal, FileDialog.GetDefaultFileName("TransmissionHistory.txt", _serialNumber));
            // If there is no path, nothing is written.
            if (filePath != null)
            {
                lock (_lockObject)
                {
                    // Holding the lock while writing stops lines from being added or cleared
                    // partway through. File.WriteAllLines replaces an existing file.
                    File.WriteAllLines(filePath, _items);
                }
            }
        }
    }
}

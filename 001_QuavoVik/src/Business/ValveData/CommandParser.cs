/*
 * Interprets text commands for the chart, the scan rate and the transmission history, replying
 * with "ok" or an "E:" error string. IsCommand decides by prefix whether a string belongs here,
 * and ExecuteCommand dispatches on the same prefixes. Chart and transmission commands run
 * synchronously on the application's UI dispatcher; scan-rate commands run on the calling thread.
 * Chart and transmission commands are split by CommandTokeniser, which honours double quotes so
 * that a file name may contain spaces. Chart commands drive the data manager's run and record
 * state, and stopping a record reopens the chart analyzer and can save its content to a
 * timestamped file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.Controls.TransmissionHistory;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Dialogs.ChartAnalyzer;
using QuavoVik.Sequencer.Business;

namespace QuavoVik.Business.ValveData
{
    internal class CommandParser : ICommandParser
    {
        private readonly IDevice _device;
        private readonly IDataManager _dataManager;
        private readonly TransmissionHistoryViewModel _transmissionHistory;

        #region Constants

        private const string CommandChart = "chart";
        private const string CommandScanRate = "scanrate";
        private const string CommandClear = "clear";
        private const string CommandRecord = "record";
        private const string CommandStart = "start";
        private const string CommandStop = "stop";
        private const string CommandTransmission = "transmission";
        private const string CommandHistory = "history";
        private const string CommandSave = "save";

        /// <summary>
        /// Success replies are "ok"; every failure reply starts with "E:".
        /// </summary>
        private const string ReplyOk = "ok";
        private const string ReplyInvalidCommand = "E:invalid command";
        private const string ReplyFileWriteFailed = "E:file write failed";
        private const string ReplyNoDataToSave = "E:no data to save";

        #endregion

        public CommandParser(IDevice device, IDataManager dataManager, TransmissionHistoryViewModel transmissionHistory)
        {
            _device = device;
            _dataManager = dataManager;
            _transmissionHistory = transmissionHistory;
        }

        /// <summary>
        /// A prefix match only, and case-sensitive, so "chartx" also counts; a null command throws.
        /// </summary>
        public bool IsCommand(string command)
        {
            return command.StartsWith(CommandChart) 
                || command.StartsWith(CommandScanRate) 
                || command.StartsWith(CommandTransmission);
        }

        /// <summary>
        /// A command matching no prefix returns an empty string rather than the invalid-command
        /// reply.
        /// </summary>
        public string ExecuteCommand(string command)
        {
            var reply = string.Empty;
            if (command.StartsWith(CommandChart))
            {
                // Need to invoke this on the main UI thread otherwise the tokenist will 
                // split the generated filename incorrectly in Sample mode
                var executeCommand = new Func<string>(() =>
                                                          {
                                                              return ExecuteChartCommand(command);
                                                          });

                // Invoke blocks the caller until the UI thread has run the command and returns its
                // reply.
                reply = Application.Current.Dispatcher.Invoke(executeCommand);
            }
            else if (command.StartsWith(CommandScanRate))
            {
                // Runs on the calling thread, unlike the other two kinds.
                reply = ExecuteScanRateCommand(command);
            }
            else if (command.StartsWith(CommandTransmission))
            {
                // Need to invoke on main UI thread see above chart case
                var executeCommand = new Func<string>(() =>
                {
                    return ExecuteTransmissionHistoryCommand(command);
                });

                reply = Application.Current.Dispatcher.Invoke(executeCommand);
            }
            return reply;
        }

        /// <summary>
        /// Only tokens after the first are examined. Accepted forms are "chart clear", "chart
        /// start" and "chart stop", or "chart record start" and "chart record stop [file]". Any
        /// other form, including extra spaces that the tokeniser turns into empty tokens, gets the
        /// invalid-command reply.
        /// </summary>
        private string ExecuteChartCommand(string command)
        {
            var reply = ReplyInvalidCommand;
            var tokens = CommandTokeniser.Parse(command);
            if (tokens.Length == 2)
            {
                if (tokens[1] == CommandClear)
                {
                    _dataManager.Clear();
                    reply = ReplyOk;
                }
                else if (tokens[1] == CommandStart)
                {
                    // DataManager.Start also clears the chart before setting it running.
                    _dataManager.Start();
                    reply = ReplyOk;
                }
                else if (tokens[1] == CommandStop)
                {
                    _dataManager.Stop();
                    reply = ReplyOk;
                }
            }
            else if (tokens.Length == 3 || tokens.Length == 4)
            {
                // "chart record start" or "chart record stop"
                if (tokens[1] == CommandRecord)
                {
                    if (tokens[2] == CommandStart)
                    {
                        // if it's already recording do a reset.
                        if (_dataManager.IsRecording)
                        {
                            // Setting false and then true stops and restarts the record manager,
                            // so a fresh recording begins.
                            _dataManager.IsRecording = false;
                        }

                        // Setting true also starts a stopped chart, which clears it.
                        _dataManager.IsRecording = true;

                        reply = ReplyOk;
                    }
                    else if (tokens[2] == CommandStop)
                    {
                        // if it's not recording it'll throw an exception if it tries to show the chart
                        if (_dataManager.IsRecording)
                        {
                            _dataManager.IsRecording = false;

                            // A quoted fourth token may hold spaces, as in: chart record stop "run
                            // 1.png".
                            var fileName = tokens.Length == 4 ? tokens[3] : null;
                            reply = ShowChartAnalyzerAndSaveFile(fileName);
                        }
                        else
                        {
                            // No analyzer is shown in this case.
                            reply = ReplyNoDataToSave;
                        }
                    }
                }
            }
            return reply;
        }

        /// <summary>
        /// Splits on single spaces rather than using the tokeniser. For example, "scanrate 50"
        /// stores 50, which DataManager applies as a 50 ms update interval. Values 0 to 1000 are
        /// accepted. "scanrate  50" with two spaces gives three parts and is refused.
        /// </summary>
        private string ExecuteScanRateCommand(string command)
        {
            var reply = ReplyInvalidCommand;
            var scanRateValues = command.Split(' ');
            int scanRate;
            if (scanRateValues.Length == 2 
                && int.TryParse(scanRateValues[1], out scanRate) 
                && scanRate >= 0 && scanRate <= 1000)
            {
                _dataManager.ScanRate = scanRate;
                reply = ReplyOk;
            }
            return reply;
        }

        /// <summary>
        /// Clear needs exactly three tokens. Save needs four or more, and any tokens after the file
        /// name are ignored.
        /// </summary>
        private string ExecuteTransmissionHistoryCommand(string command)
        {
            var reply = ReplyInvalidCommand;
            var tokens = CommandTokeniser.Parse(command);

            if (tokens.Length >= 2)
            {
                if (tokens.Length == 3)
                {
                    if (tokens[1] == CommandHistory && tokens[2] == CommandClear)
                    {
                        // "transmission history clear"
                        _transmissionHistory.ClearCommand.Execute(null);
                        reply = ReplyOk;
                    }
                }
                else if (tokens.Length >= 4)
                {
                    if (tokens[1] == CommandHistory && tokens[2] == CommandSave)
                    {
                        // "transmission history save foo.txt"
                        var fileName = tokens[3];
                        SaveTransmissionHistory(fileName);
                        // "ok" is returned once the save command has been executed.
                        reply = ReplyOk;
                    }
                }
            }

            return reply;
        }

        /// <summary>
        /// For example, "log" becomes "log.txt" and then "log_yyyyMMdd_HHmmss.txt", using the
        /// current local time. After the extension step the name always contains a dot, so Insert
        /// has a position.
        /// </summary>
        private void SaveTransmissionHistory(string fileName)
        {
            if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
            {
                fileName = Path.ChangeExtension(fileName, ".txt");
            }

            var index = fileName.LastIndexOf(@".", System.StringComparison.Ordinal);
            var dateTime = DateTime.Now.ToString("_yyyyMMdd_HHmmss");
            var fileNameWithTimeStamp = fileName.Insert(index, dateTime);

            _transmissionHistory.SaveToFileCommand.Execute(fileNameWithTimeStamp);
        }

        /// <summary>
        /// Any open analyzer is closed and reopened on the current data. The timestamp goes before
        /// the last dot, so a name without a dot makes Insert throw and the reply becomes the
        /// file-write-failed reply. The extension is matched in any letter case; one other than
        /// .txt, .bmp, .jpg and .png saves nothing and gives the same reply.
        /// </summary>
        private string ShowChartAnalyzerAndSaveFile(string fileName)
        {
            string result;
            try
            {
                DialogFactory.Instance.Close(DialogType.ChartAnalyzer);
                var viewModel = DialogFactory.Instance.ShowChartAnalyzer(_device, _dataManager, true);

                // Without a file name, the analyzer is only shown and the reply is "ok".
                if (fileName != null)
                {
                    var extension = Path.GetExtension(fileName).ToLowerInvariant();

                    // The timestamped name is built before the extension is checked, so a name
                    // without a dot fails here.
                    var index = fileName.LastIndexOf(@".", System.StringComparison.Ordinal);
                    var dateTime = DateTime.Now.ToString("_yyyyMMdd_HHmmss");
                    var fileNameWithTimeStamp = fileName.Insert(index, dateTime);

                    if (extension == ".txt")
                    {
                        viewModel.Save(fileNameWithTimeStamp);
                    }
                    else if (extension == ".bmp")
                    {
                        viewModel.SavePicture(fileNameWithTimeStamp, new BmpBitmapEncoder());
                    }
                    else if (extension == ".jpg")
                    {
                        viewModel.SavePicture(fileNameWithTimeStamp, new JpegBitmapEncoder());
                    }
                    else if (extension == ".png")
                    {
                        viewModel.SavePicture(fileNameWithTimeStamp, new PngBitmapEncoder());
                    }
                    else
                    {
                        return ReplyFileWriteFailed;
                    }
                }

                result = ReplyOk;
            }
            catch
            {
                result = ReplyFileWriteFailed;
            }

            return result;
        }
    }

    static class CommandTokeniser
    {
        private const char CharSpace = ' ';
        private const char CharQuote = '"';

        /// <summary>
        /// Splits on spaces outside double quotes; quote characters toggle quoting and are dropped.
        /// Every unquoted space ends a token even when it is empty, so "a  b" gives "a", "", "b"
        /// and " a" gives "", "a". A trailing empty token is dropped. An unclosed quote joins the
        /// rest of the string into one token.
        /// </summary>
        public static string[] Parse(string command)
        {
            var tokens = new List<string>();

            var token = new StringBuilder();
            var foundQuote = false;
            foreach (var character in command)
            {
                if (character == CharSpace && !foundQuote)
                {
                    tokens.Add(token.ToString());
                    token = new StringBuilder();
                }
                else if (character == CharQuote)
                {
                    foundQuote = !foundQuote;
                }
                else
                {
                    token.Append(character);
                }
            }

            if (token.Length > 0)
            {
                tokens.Add(token.ToString());
            }

            return tokens.ToArray();
        }
    }
}

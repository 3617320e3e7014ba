/*
 * Captures a device trace log, shows it live and writes it to a persistence file. DataString value
 * events append raw text to a shared buffer under a lock. A 50 ms dispatcher timer drains the
 * complete lines, expands tick stamps, and adds each line to the view and to the file. A 500 ms
 * timer polls the device Enable flag, so the mode selector and command states follow the device
 * even when tracing is switched elsewhere. Without a connection at construction, neither the
 * timers nor the trace parameters exist, and the dialog only shows logs loaded from files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.TraceLog
{
  class TraceLogViewModel : DialogViewModel, ITraceLogManager
  {
    private readonly IDevice _device;
    private readonly IDataManager _dataManager;
    private readonly ITraceLogParameters _traceLogParameters;
    private readonly IDeviceTime _deviceTime;
    private readonly DispatcherTimer _timer;
    private readonly DispatcherTimer _enableParameterPolling;
    /// <summary>
    /// Load replaces this collection as a whole, so the view must re-read LogItems after a load.
    /// </summary>
    private ObservableCollection<string> _logItems;
    /// <summary>
    /// The DataString handler appends to this buffer and the timer tick drains it, both under a
    /// lock on it. Between ticks it may hold an unfinished trailing line.
    /// </summary>
    private readonly StringBuilder _buffer;
    private IEnumerable<ParameterEnumValue> _modeEnumValues;
    private ParameterEnumValue _selectedModeItem;
    private TraceLogPersistence _persistence;
    private bool _modeEnabled;

    /// <summary>
    /// When the list grows past this count, the oldest shown lines are dropped; the persistence
    /// file is not trimmed here.
    /// </summary>
    private const int MaxLogItems = 10000;

    private ICommand _startCommand;
    private ICommand _stopCommand;
    private ICommand _clearCommand;
    private ICommand _saveToClipboardCommand;
    private ICommand _saveToFileCommand;

    public TraceLogViewModel(IDevice device, IDataManager dataManager)
      : base("Trace Log")
    {
      _device = device;
      if (dataManager != null)
      {
        _dataManager = dataManager;
        // Registers this dialog as the data manager's trace log handler; OnDispose clears the
        // registration again.
        _dataManager.TraceLog = this;
      }
      // Trace parameters and timers are set up only with a connection. Otherwise they stay null,
      // which CanStart, CanStop and OnDispose check.
      if (_device.IsConnected())
      {
        _traceLogParameters = _device.GetTraceLogParameters();
        _deviceTime = _device.GetDeviceTime();

        ReadTraceLogParameters();

        _timer = new DispatcherTimer();
        _timer.Interval = TimeSpan.FromMilliseconds(50);
        _timer.Tick += Timer_OnTick;

        _enableParameterPolling = new DispatcherTimer();
        _enableParameterPolling.Interval = TimeSpan.FromMilliseconds(500);
        _enableParameterPolling.Tick += EnableParameterPolling_OnTick;
        // The polling timer runs for as long as the dialog is connected; the drain timer only
        // starts in Start.
        _enableParameterPolling.Start();
        _modeEnabled = true;
      }

      AddToolBarButton(new ToolBarButtonViewModel("Load", new BaseCommand(Load, canExecute => true), 
        ToolbarButtonImage.Load, Dock.Left));
      AddToolBarButton(new ToolBarButtonViewModel("Save", SaveToFileCommand, ToolbarButtonImage.Save, Dock.Left));

      AddHelpToolBarButton(HelpTopic.TraceLog);

      _logItems = new ObservableCollection<string>();
      _buffer = new StringBuilder();

      CanResize = true;
      MinHeight = 400;
      MinWidth = 500;

      SerialNumber = device.GetSerialNumber();
      _persistence = new TraceLogPersistence();
    }

    protected override void OnDispose()
    {
      if (_timer != null)
      {
        _timer.Stop();
        _timer.Tick -= Timer_OnTick;
      }

      if (_enableParameterPolling != null)
      {
        _enableParameterPolling.Stop();
        _enableParameterPolling.Tick -= EnableParameterPolling_OnTick;
      }

      _persistence.Dispose();

      if (_dataManager != null)
      {
        _dataManager.TraceLog = null;
      }
      base.OnDispose();
    }

    private void ReadTraceLogParameters()
    {
      IParameter parameter = _traceLogParameters.Mode;
      _modeEnumValues = parameter.EnumValues;
      int modeValue = parameter.Value.ToSInt32();
      // Picks the enum entry whose value matches the device's current mode. If none matches, the
      // result is null, which keeps Start disabled.
      _selectedModeItem = _modeEnumValues.FirstOrDefault(item => item.Value == modeValue);

      // Detached in OnClosing, and only when the device is connected.
      _traceLogParameters.DataString.ValueChanged += DataString_OnValueChanged;
    }

    public bool IsRunning { get; private set; }

    public string SerialNumber { get; private set; }

    public ParameterEnumValue SelectedModeItem
    {
      get
      {
        return _selectedModeItem;
      }
      set
      {
        _selectedModeItem = value;
        OnPropertyChanged(() => SelectedModeItem);
      }
    }

    public ICommand StartCommand
    {
      get
      {
        return _startCommand ?? (_startCommand = new BaseCommand(Start, CanStart));
      }
    }

    private void Start(object args)
    {
      // Clears only the shown lines. The buffer is not cleared, so any text left in it comes out
      // on the first tick.
      _logItems.Clear();
      ModeEnabled = false;
      _timer.Start();

      _dataManager.ScanRate = 0;

      // The mode is written only when the selection differs from the device. For example, selected
      // 2 against device 1 writes 2, while selected 1 against device 1 writes nothing.
      if (_selectedModeItem.Value != _traceLogParameters.Mode.Value.ToSInt32())
      {
        var parameterValue = new ParameterValue(_selectedModeItem.Value);
        _device.Write(_traceLogParameters.Mode, parameterValue);
      }

      var enableValue = new ParameterValue(true);
      _device.Write(_traceLogParameters.Enable, enableValue);

      // Opens a persistence file stamped with the local start time and the mode name; each drained
      // line is written to it until it stops.
      _persistence.Create(DateTime.Now, _selectedModeItem.Name);
      IsRunning = true;
    }

    /// <summary>
    /// False without a connection, so Start and Stop stay disabled offline, and without a selected
    /// mode. The state comes from the device Enable value, not from IsRunning.
    /// </summary>
    private bool CanStart(object args)
    {
      return _traceLogParameters != null && _selectedModeItem != null && !_traceLogParameters.Enable.Value.ToBool();
    }

    public ICommand StopCommand
    {
      get
      {
        return _stopCommand ?? (_stopCommand = new BaseCommand(Stop, CanStop));
      }
    }

    private void Stop(object args)
    {
      var parameterValue = new ParameterValue(false);
      _device.Write(_traceLogParameters.Enable, parameterValue);
      ModeEnabled = true;
      // Lines still buffered go to the view and the file before both stop.
      if (_timer.IsEnabled)
      {
        Timer_OnTick(this, EventArgs.Empty);
      }
      _timer.Stop();
      _persistence.Stop();

      IsRunning = false;
    }

    private bool CanStop(object args)
    {
      return _traceLogParameters != null && _traceLogParameters.Enable.Value.ToBool();
    }

    /// <summary>
    /// Splits on the literal backslash-n pair, not on a newline character. For a buffer "a\nb\nc"
    /// the parts are a, b and c: a and b are shown, and c goes back into the buffer as an
    /// unfinished line. If the buffer ends in \n, the last part is empty and nothing is kept.
    /// </summary>
    private void Timer_OnTick(object sender, EventArgs args)
    {
      List<string> logItems;
      lock (_buffer)
      {
        logItems = _buffer.ToString().Split(new[] {@"\n"}, StringSplitOptions.None).ToList();
        _buffer.Length = 0;
        if (!string.IsNullOrEmpty(logItems.Last()))
        {
          _buffer.Append(logItems.Last());
        }
        logItems.RemoveAt(logItems.Count - 1);
      }

      // Trimming runs before the new lines are added, so the list can exceed the limit by one
      // tick's lines. Example: 10005 items lose 5 from the front, then the notice is inserted,
      // giving 10001.
      if (_logItems.Count > MaxLogItems)
      {
        while (_logItems.Count > MaxLogItems)
        {
          _logItems.RemoveAt(0);
        }
        _logItems.Insert(0, "-- Displaying latest logs. Save to file to view all log entries.");
      }

      foreach (string dataString in logItems)
      {
        string parsedString = ParseTicks(dataString);
        _logItems.Add(parsedString);
        _persistence.WriteLine(parsedString);
      }

      // Once the device Enable flag reads false, this last drain ends the file and the timer by
      // itself.
      if (!_traceLogParameters.Enable.Value.ToBool())
      {
        _persistence.Stop();
        _timer.Stop();
      }
      // Makes WPF re-query CanStart, CanStop and LogHasItems now that the list and flags may have
      // changed.
      CommandManager.InvalidateRequerySuggested();
    }

    private void DataString_OnValueChanged(object sender, EventArgs args)
    {
      string dataString = _traceLogParameters.DataString.Value.ToString();
      if (!string.IsNullOrEmpty(dataString))
      {
        // Literal \r pairs are dropped and literal \t pairs become real tabs. Literal \n pairs
        // stay for the tick to split on.
        dataString = dataString.Replace(@"\r", string.Empty);
        dataString = dataString.Replace(@"\t", "\t");

        lock (_buffer)
        {
          _buffer.Append(dataString);
        }
      }
    }

    /// <summary>
    /// Repeatedly replaces the first \T marker followed by eight hex digits with the device time
    /// for those ticks. For example, "x\T0000000Ay" becomes x, then the time for 10 ticks, then y.
    /// A marker without ten characters, or whose eight characters fail to parse, ends the loop, so
    /// any later markers keep their raw form.
    /// </summary>
    private string ParseTicks(string dataString)
    {
      string ticksString;
      bool replaced;
      do
      {
        replaced = false;
        int pos = dataString.IndexOf(@"\T", StringComparison.Ordinal);
        if (pos >= 0 && dataString.Length >= pos + 10)
        {
          ticksString = dataString.Substring(pos + 2, 8);
          uint ticks;
          if (uint.TryParse(ticksString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ticks))
          {
            ticksString = _deviceTime.GetDeviceTimeFromTicks(ticks);
            var builder = new StringBuilder(dataString);
            builder.Remove(pos, 10);
            builder.Insert(pos, ticksString);
            dataString = builder.ToString();
            replaced = true;
          }
        }
      } while (replaced);

      return dataString;
    }

    /// <summary>
    /// If tracing is still enabled on the device, Stop drains the buffer and ends the file. The
    /// close itself is never cancelled here.
    /// </summary>
    public override void OnClosing(System.ComponentModel.CancelEventArgs args)
    {
      if (_device.IsConnected())
      {
        if (_traceLogParameters.Enable.Value.ToBool())
        {
          Stop(null);
        }
        _traceLogParameters.DataString.ValueChanged -= DataString_OnValueChanged;
        _enableParameterPolling.Stop();
      }
    }

    public bool ModeEnabled
    {
      get 
      { 
        return _modeEnabled;
      }
      set
      {
        _modeEnabled = value;
        OnPropertyChanged(() => ModeEnabled);
      }
    }

    public IEnumerable<ParameterEnumValue> ModeEnumValues
    {
      get { return _modeEnumValues; }
      set
      {
        _modeEnumValues = value;
        OnPropertyChanged(() => ModeEnumValues);
      }
    }

    public IEnumerable<string> LogItems { get { return _logItems; } }

    public ICommand ClearCommand
    {
      get
      {
        return _clearCommand ?? (_clearCommand = new BaseCommand(Clear, LogHasItems));
      }
    }

    private void Clear(object args)
    {
      // Clears only the view; the persistence file is not touched.
      _logItems.Clear();
    }

    private bool LogHasItems(object args)
    {
      return _logItems.Count > 0;
    }

    public ICommand SaveToClipboardCommand
    {
      get
      {
        return _saveToClipboardCommand ?? (_saveToClipboardCommand = new BaseCommand(SaveToClipboard, LogHasItems));
      }
    }

    private void SaveToClipboard(object args)
    {
      // Copies only the lines shown in the view, including the trimming notice if present.
      string dataString = string.Join(Environment.NewLine, _logItems.ToArray());
      Clipboard.SetText(dataString);
    }

    public ICommand SaveToFileCommand
    {
      get
      {
        return _saveToFileCommand ?? (_saveToFileCommand = new BaseCommand(SaveToFile, LogHasItems));
      }
    }

    public void Save()
    {
      // Only a Yes answer goes on to the save-file dialog.
      if (MessageBox.Show("Do you want to save the trace log data?", "Trace Log", MessageBoxButton.YesNo,
        MessageBoxImage.Question) == MessageBoxResult.Yes)
      {
        SaveToFile(null);
      }
    }

    private void SaveToFile(object args)
    {
      string defaultFileName = FileDialog.GetDefaultFileName("TraceLog.txt", SerialNumber);
      string fileName = FileDialog.SaveFile(FileDialogType.TraceLog, defaultFileName);
      if (fileName != null)
      {
        _persistence.Save(fileName);
      }
    }

    private void Load(object args)
    {
      string fileName = FileDialog.LoadFile(FileDialogType.TraceLog);
      if (fileName != null)
      {
        TraceLogData traceLogData = _persistence.Load(fileName);

        _logItems = new ObservableCollection<string>(traceLogData.LogItems);
        // The collection instance changed, so the binding must be told to pick up the new one.
        OnPropertyChanged(() => LogItems);

        // Offline there are no device modes, so the loaded mode name becomes the only choice, with
        // value 0. Online the name is looked up among the device modes; no match gives null and
        // Start stays disabled.
        if (!_device.IsConnected())
        {
          var parameterEnumValue = new ParameterEnumValue(0, traceLogData.Mode);
          ModeEnumValues = new[] { parameterEnumValue };
          SelectedModeItem = parameterEnumValue;
        }
        else
        {
          SelectedModeItem = ModeEnumValues.FirstOrDefault(item => item.Name == traceLogData.Mode);
        }
      }
    }

    /// <summary>
    /// Locks the mode selector while the device reports tracing enabled, and refreshes the command
    /// states. A DeviceException is ignored, leaving the previous state until the next tick.
    /// </summary>
    private void EnableParameterPolling_OnTick(object sender, EventArgs args)
    {
      try
      {
        ParameterValue value = _device.Read(_traceLogParameters.Enable);
        ModeEnabled = !value.ToBool();
        CommandManager.InvalidateRequerySuggested();
      }
      catch (DeviceException)
      {
      }
    }

    /// <summary>
    /// Called through ITraceLogManager. When tracing was enabled, it writes the last held Mode
    /// value back to the device, then the Enable value.
    /// </summary>
    public void OnValveCommunicationError()
    {
      ParameterValue enableValue = _traceLogParameters.Enable.Value;
      if (enableValue.ToBool())
      {
        ParameterValue modeValue = _traceLogParameters.Mode.Value;
        _device.Write(_traceLogParameters.Mode, modeValue);
        _device.Write(_traceLogParameters.Enable, enableValue);
      }
    }
  }
}

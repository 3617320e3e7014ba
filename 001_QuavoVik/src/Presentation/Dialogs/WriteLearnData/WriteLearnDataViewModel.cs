/*
 * Copies one learn data bank into one of the valve's four banks. The sources list the four banks
 * of a loaded learn data file first, when a file was given, followed by the valve's own four
 * banks. The destinations are always the valve's four banks. The first entry of each list is
 * preselected, so with a file the default copies file bank 1 to valve bank 1. Write reads or
 * converts the source bank, writes it to the chosen bank in one call, and closes the dialog with a
 * true result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.WriteLearnData
{
  /// <summary>
  /// One list entry: a bank number from 1 to 4 and whether it comes from the file or the valve.
  /// ToString gives the text shown, for example "Valve Learn Bank 3".
  /// </summary>
  class LearnDataItem
  {
    public int Bank { get; private set; }
    public LearnDataSource Source { get; private set; }

    public LearnDataItem(int bank, LearnDataSource source)
    {
      Bank = bank;
      Source = source;
    }

    public override string ToString()
    {
      return string.Format("{0} Learn Bank {1}", Source, Bank);
    }
  }

  class WriteLearnDataViewModel : DialogViewModel
  {
    private readonly IDevice _device;
    private readonly LearnDataModel _fileData;
    private readonly List<LearnDataItem> _sourceItems;
    private readonly List<LearnDataItem> _destinationItems;
    private ICommand _writeCommand;

    public LearnDataItem SelectedSource { get; set; }

    public LearnDataItem SelectedDestination { get; set; } 

    public WriteLearnDataViewModel(IDevice device, LearnDataModel fileData)
      : base("Save to Valve")
    {
      _device = device;
      _fileData = fileData;

      _sourceItems = new List<LearnDataItem>();
      // Without file data only the valve banks are offered, so the first valve bank becomes the
      // default source.
      if (fileData != null)
      {
        _sourceItems.Add(new LearnDataItem(1, LearnDataSource.File));
        _sourceItems.Add(new LearnDataItem(2, LearnDataSource.File));
        _sourceItems.Add(new LearnDataItem(3, LearnDataSource.File));
        _sourceItems.Add(new LearnDataItem(4, LearnDataSource.File));
      }
      _sourceItems.Add(new LearnDataItem(1, LearnDataSource.Valve));
      _sourceItems.Add(new LearnDataItem(2, LearnDataSource.Valve));
      _sourceItems.Add(new LearnDataItem(3, LearnDataSource.Valve));
      _sourceItems.Add(new LearnDataItem(4, LearnDataSource.Valve));

      _destinationItems = new List<LearnDataItem>();
      _destinationItems.Add(new LearnDataItem(1, LearnDataSource.Valve));
      _destinationItems.Add(new LearnDataItem(2, LearnDataSource.Valve));
      _destinationItems.Add(new LearnDataItem(3, LearnDataSource.Valve));
      _destinationItems.Add(new LearnDataItem(4, LearnDataSource.Valve));

      SelectedSource = _sourceItems[0];
      SelectedDestination = _destinationItems[0];
    }

    public IEnumerable<LearnDataItem> SourceItems
    {
      get { return _sourceItems; }
    }

    public IEnumerable<LearnDataItem> DestinationItems
    {
      get { return _destinationItems; }
    }

    public ICommand WriteCommand
    {
      get
      {
        return _writeCommand ?? (_writeCommand = new BaseCommand(DoWrite, canExecute => true));
      }
    }

    /// <summary>
    /// Bank numbers are 1-based, so bank 2 uses index 1. A valve source is read fresh from the
    /// device, even when source and destination are the same bank. A file source has each raw item
    /// wrapped in a ParameterValue, and the resulting array is wrapped as one value.
    /// </summary>
    private void DoWrite(object args)
    {
      int sourceBank = SelectedSource.Bank;
      ParameterValue sourceData;
      if (SelectedSource.Source == LearnDataSource.Valve)
      {
        sourceData = _device.ReadLearnData().LearnBanks[sourceBank - 1].Data.Value;
      }
      else
      {
        ParameterValue[] learnData =
          _fileData.LearnBanks[sourceBank - 1].Data.Select(item => new ParameterValue(item)).ToArray();
        sourceData = new ParameterValue(learnData);
      }
      int destinationBank = SelectedDestination.Bank;
      _device.WriteLearnData(destinationBank, sourceData);

      Close(true);
    }
  }
}

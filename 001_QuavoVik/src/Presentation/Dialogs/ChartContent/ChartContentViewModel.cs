using System;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.ParameterList;
using QuavoVik.Presentation.Controls.ParameterTree;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.ChartContent
{
  /// <summary>
  /// Lets the user pick the parameters of the chart's slots, the first five on the left axis and
  /// the others on the right, and give them the name the chart shows. Any change to the slots is
  /// written to the device at once.
  /// </summary>
  class ChartContentViewModel : DialogViewModel
  {
    private readonly IDevice _device;
    private readonly ParameterTreeViewModel _parameterTreeViewModel;
    private readonly ParameterListViewModel _parameterListViewModel;
    private ICommand _addCommand;
    private ICommand _renameCommand;

    public ChartContentViewModel(IDevice device)
      : base("Chart Content")
    {
      _device = device;

      _parameterTreeViewModel = new ParameterTreeViewModel();
      _parameterTreeViewModel.CreateViewModels(_device.GetParameterTree(), null);

      IDisplayElement displayElement = device.GetDisplayElement(DisplayElementType.Chart);
      _parameterListViewModel = new ParameterListViewModel(device, displayElement.Parameters);
      _parameterListViewModel.ListChanged += OnParameterListChanged;
    }

    public ParameterTreeViewModel TreeViewModel
    {
      get { return _parameterTreeViewModel; }
    }

    public ParameterListViewModel ParameterListViewModel
    {
      get { return _parameterListViewModel; }
    }

    public ICommand AddCommand
    {
      get
      {
        return _addCommand ?? (_addCommand = new BaseCommand(Add, CanAdd));
      }
    }

    private void Add(object args)
    {
      _parameterListViewModel.AddParameter(_parameterTreeViewModel.SelectedItem.ParameterTreeItem.Parameter);
    }

    private bool CanAdd(object args)
    {
      ParameterTreeItemViewModel itemViewModel = _parameterTreeViewModel.SelectedItem;
      return itemViewModel != null && itemViewModel.ParameterTreeItem.Parameter != null;
    }

    /// <summary>
    /// The parameter is the chart name for the parameter of the selected slot; an empty name
    /// gives it back its own name.
    /// </summary>
    public ICommand RenameCommand
    {
      get
      {
        return _renameCommand ?? (_renameCommand = new BaseCommand(Rename, canExecute => SelectedParameter != null));
      }
    }

    private void Rename(object args)
    {
      var name = (string)args;
      if (string.IsNullOrEmpty(name))
      {
        ParameterNames.Instance.RemoveName(SelectedParameter.Id);
      }
      else
      {
        ParameterNames.Instance.SetName(SelectedParameter.Id, name);
      }

      // Writing the slots again makes the chart build its series anew, with the new name.
      OnParameterListChanged(this, EventArgs.Empty);
    }

    private IParameter SelectedParameter
    {
      get
      {
        int index = _parameterListViewModel.SelectedIndex;
        return index >= 0 ? _parameterListViewModel.ParameterList.ElementAt(index) : null;
      }
    }

    private void OnParameterListChanged(object sender, EventArgs args)
    {
      _device.WriteMemberIdValues(DisplayElementType.Chart, _parameterListViewModel.ParameterList);
    }
  }
}

using System;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Data;
using QuavoVik.Presentation.Dialogs.ValveStatusContent;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.ChartContent
{
  /// <summary>
  /// Lets the user pick the parameters of the chart's slots, the first five on the left axis and
  /// the others on the right, and give them the name the chart shows. Any change to the slots is
  /// written to the device at once.
  /// </summary>
  class ChartContentViewModel : ValveStatusContentViewModel
  {
    private ICommand _renameCommand;

    public ChartContentViewModel(IDevice device)
      : base(device, DisplayElementType.Chart, "Chart Content")
    {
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
        int index = ParameterListViewModel.SelectedIndex;
        return index >= 0 ? ParameterListViewModel.ParameterList.ElementAt(index) : null;
      }
    }
  }
}

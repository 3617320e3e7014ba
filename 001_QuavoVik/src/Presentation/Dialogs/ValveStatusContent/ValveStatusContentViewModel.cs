/*
 * Edits which parameters a device display element shows. The full device parameter tree is offered
 * beside the element's current parameter list, and Add copies the parameter selected in the tree
 * into the list. Each list change writes the whole list back to the device as member IDs for the
 * element type, with no separate save step. A Ctrl+Shift+H key binding toggles the tree between
 * its normal state and a show-all state.
 */
using System;
using System.Windows.Input;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.ParameterList;
using QuavoVik.Presentation.Controls.ParameterTree;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.ValveStatusContent
{
  class ValveStatusContentViewModel : DialogViewModel
  {
    private readonly IDevice _device;
    /// <summary>
    /// Tells the device which element's members to overwrite on each list change.
    /// </summary>
    private readonly DisplayElementType _displayElementType;
    private readonly ParameterTreeViewModel _parameterTreeViewModel;
    private readonly ParameterListViewModel _parameterListViewModel;
    private ICommand _addCommand;
    private bool _showAll;
    private ICommand _showAllCommand;

    public ValveStatusContentViewModel(IDevice device)
      : this(device, DisplayElementType.ValveStatus, "Status Content")
    {
    }

    /// <summary>
    /// The same for the members of another display element.
    /// </summary>
    protected ValveStatusContentViewModel(IDevice device, DisplayElementType displayElementType, string title)
      : base(title)
    {
      _device = device;
      _displayElementType = displayElementType;

      _parameterTreeViewModel = new ParameterTreeViewModel();
      _parameterTreeViewModel.CreateViewModels(_device.GetParameterTree(), null);

      IDisplayElement displayElement = device.GetDisplayElement(displayElementType);
      _parameterListViewModel = new ParameterListViewModel(device, displayElement.Parameters);
      _parameterListViewModel.ListChanged += OnParameterListChanged;

      AddKeyBinding(new KeyBinding(ShowAllCommand, new KeyGesture(Key.H, ModifierKeys.Control | ModifierKeys.Shift)));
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
      _parameterListViewModel.AddParameter(SelectedTreeParameter);
    }

    /// <summary>
    /// Add is disabled until a tree item is selected. It is also disabled when the selected item
    /// carries no parameter, since that gives null too.
    /// </summary>
    private bool CanAdd(object args)
    {
      return SelectedTreeParameter != null;
    }

    private IParameter SelectedTreeParameter
    {
      get
      {
        ParameterTreeItemViewModel itemViewModel = _parameterTreeViewModel.SelectedItem;
        IParameter parameter = null;
        if (itemViewModel != null)
        {
          parameter = itemViewModel.ParameterTreeItem.Parameter;
        }
        return parameter;
      }
    }

    /// <summary>
    /// Writes the complete current list each time, not only the entry that changed.
    /// </summary>
    protected void OnParameterListChanged(object sender, EventArgs args)
    {
      _device.WriteMemberIdValues(_displayElementType, _parameterListViewModel.ParameterList);
    }

    public ICommand ShowAllCommand
    {
      get
      {
        return _showAllCommand ?? (_showAllCommand = new BaseCommand(ShowAll, canExecute => true));
      }
    }

    private void ShowAll(object args)
    {
      // The flag starts false and flips on each press, so the tree alternates between its two
      // states.
      _showAll = !_showAll;
      _parameterTreeViewModel.UpdateStatus(_showAll);
    }
  }
}

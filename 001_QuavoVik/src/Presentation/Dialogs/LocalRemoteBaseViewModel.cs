/*
 * Base dialog view model that adds a Local / Remote pair of toolbar buttons and keeps them in step
 * with the device's access mode. Clicking a button only asks the device to change mode. The
 * buttons are redrawn by the AccessModeChanged handler, which re-reads the mode from the device.
 * That handler is attached in the constructor and detached in OnDispose, so the dialog must be
 * disposed to drop its device subscription.
 */
using System;
using System.Windows.Controls;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs
{
  internal abstract class LocalRemoteBaseViewModel : DialogViewModel
  {
    private readonly IDevice _device;
    private readonly ToolBarButtonViewModel _toolbarButtonLocal;
    private readonly ToolBarButtonViewModel _toolbarButtonRemote;

    public LocalRemoteBaseViewModel(IDevice device, string name)
      : base(name)
    {
      _device = device;

      _toolbarButtonLocal = new ToolBarButtonViewModel("Local", new BaseCommand(obj => SetAccessMode(AccessMode.Local), obj => true), 
                                                       ToolbarButtonImage.None, Dock.Left);
      AddToolBarButton(_toolbarButtonLocal);

      // An image-only button with no command and no text, placed between the two mode buttons.
      AddToolBarButton(new ToolBarButtonViewModel(string.Empty, null, ToolbarButtonImage.LocalRemote, Dock.Left));

      _toolbarButtonRemote = new ToolBarButtonViewModel("Remote", new BaseCommand(obj => SetAccessMode(AccessMode.Remote), obj => true),
                                                        ToolbarButtonImage.None, Dock.Left);
      AddToolBarButton(_toolbarButtonRemote);

      _device.AccessModeChanged += Device_OnAccessModeChanged;
      
      // Sets the first button state here, because the event only reports later changes.
      UpdateAccessMode();
    }

    private void SetAccessMode(AccessMode mode)
    {
      _device.SetAccessMode(mode);
    }

    private void UpdateAccessMode()
    {
      AccessMode accessMode = _device.GetAccessMode();

      // For Local or Remote just one button is marked active; any other mode, such as Locked,
      // marks neither.
      _toolbarButtonLocal.IsActive = accessMode == AccessMode.Local;
      _toolbarButtonRemote.IsActive = accessMode == AccessMode.Remote;

      // While the mode is Locked, neither mode can be chosen.
      _toolbarButtonLocal.IsEnabled = accessMode != AccessMode.Locked;
      _toolbarButtonRemote.IsEnabled = accessMode != AccessMode.Locked;
    }

    private void Device_OnAccessModeChanged(object sender, EventArgs args)
    {
      UpdateAccessMode();
    }

    protected override void OnDispose()
    {
      _device.AccessModeChanged -= Device_OnAccessModeChanged;

      base.OnDispose();
    }
  }
}

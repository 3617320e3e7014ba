using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Dialogs.Help;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Dialogs
{
    /// <summary>
    /// Base of the dialog view models. The dialog window that shows it sets the Request callbacks,
    /// adds the tool bar buttons and key bindings, and passes its closing on to OnClosing and
    /// OnDispose.
    /// </summary>
    public class DialogViewModel : DisposableViewModel
    {
        private readonly List<ToolBarButtonViewModel> _toolBarButtons;
        private readonly List<KeyBinding> _keyBindings;

        public DialogViewModel(string title)
        {
            Title = title;
            _toolBarButtons = new List<ToolBarButtonViewModel>();
            _keyBindings = new List<KeyBinding>();
        }

        public string Title { get; private set; }

        /// <summary>
        /// Shown at the bottom of the dialog when set.
        /// </summary>
        public string Version { get; set; }

        public bool CanResize { get; set; }

        public int MinWidth { get; set; }

        public int MinHeight { get; set; }

        public IEnumerable<ToolBarButtonViewModel> ToolBarButtons
        {
            get { return _toolBarButtons; }
        }

        public IEnumerable<KeyBinding> KeyBindings
        {
            get { return _keyBindings; }
        }

        /// <summary>
        /// Closes the dialog window; the bool is the dialog result.
        /// </summary>
        public Action<bool> RequestClose { get; set; }

        public Action<bool> RequestWaitCursor { get; set; }

        public Func<DialogWindowPosition> RequestWindowPosition { get; set; }

        public void AddToolBarButton(ToolBarButtonViewModel button)
        {
            _toolBarButtons.Add(button);
        }

        public void AddHelpToolBarButton(HelpTopic topic)
        {
            AddToolBarButton(new ToolBarButtonViewModel(string.Empty, new BaseCommand(obj => WebHelp.ShowHelpTopic(topic)), ToolbarButtonImage.Help, Dock.Right));
        }

        public void AddKeyBinding(KeyBinding keyBinding)
        {
            _keyBindings.Add(keyBinding);
        }

        public void Close(bool result)
        {
            RequestClose(result);
        }

        /// <summary>
        /// Does nothing before the window is there: Parameters already selects the last tree item,
        /// and builds its editor, in its constructor.
        /// </summary>
        public void ShowWaitCursor(bool wait)
        {
            RequestWaitCursor?.Invoke(wait);
        }

        public DialogWindowPosition GetWindowPosition()
        {
            return RequestWindowPosition();
        }

        /// <summary>
        /// Called when the window is about to close; setting Cancel keeps it open.
        /// </summary>
        public virtual void OnClosing(CancelEventArgs args)
        {
        }
    }
}

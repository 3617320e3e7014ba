/*
 * Resizable dialog for browsing and editing device parameters. It shows a parameter tree and an
 * editor for the selected tree item. Whenever the selection changes, show-all is toggled, the
 * features dialog returns or a queued device change is handled, the editor is rebuilt after first
 * offering to save unsaved edits. A one-second DispatcherTimer refreshes the editor values for the
 * selected item and handles one queued ParameterChanged notification per tick. The last selected
 * item is kept in a static field, so a new dialog restores it. Commands copy a parameter ID in
 * several formats, or name and value lines, to the clipboard. OnDispose stops the timer and
 * detaches from the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.ParameterEditor;
using QuavoVik.Presentation.Controls.ParameterTree;
using QuavoVik.Presentation.Controls.ToolBarButton;
using QuavoVik.Presentation.Helpers;
using Clipboard = System.Windows.Clipboard;

namespace QuavoVik.Presentation.Dialogs.Parameters
{
    internal class ParametersViewModel : LocalRemoteBaseViewModel
    {
        public string SerialNumber { get; private set; }

        private readonly IDevice _device;

        private readonly ParameterTreeViewModel _parameterTreeViewModel;

        private readonly DispatcherTimer _timer;

        private ParameterEditorViewModel _editorViewModel;
        /// <summary>
        /// When true, the tree and editor also include items that IsVisible would otherwise hide.
        /// It is toggled only by ShowAll.
        /// </summary>
        private bool _showAll;
        private string _statusBarText;
        /// <summary>
        /// Static, so it outlives a single dialog and is handed to CreateViewModels as the item to
        /// restore. It is also the item that the copy commands act on.
        /// </summary>
        private static IParameterTreeItem _lastSelectedItem;

        /// <summary>
        /// Count of device changes not yet handled. ParameterChanged increments it and each timer
        /// tick decrements it, both through Interlocked.
        /// </summary>
        private int _statusUpdateCount;

        ICommand _copyIdToClipboardCommand;
        private Visibility _contextMenuStatusBarVisibility;

        #region Constructor

        public ParametersViewModel(IDevice device)
            : base(device, "Parameters")
        {
            this.CanResize = true;
            this.MinWidth = 800;
            this.MinHeight = 600;

            _device = device;

            _parameterTreeViewModel = new ParameterTreeViewModel();
            _parameterTreeViewModel.SelectedItemChanged += TreeView_OnSelectedItemChanged;
            // The handler is attached before CreateViewModels, so any selection change raised
            // while the tree is being built is also handled.
            _parameterTreeViewModel.CreateViewModels(_device.GetParameterTree(), _lastSelectedItem);

            _timer = new DispatcherTimer();
            InitializeTimer();

            _device.ParameterChanged += Device_OnParameterChanged;

            // Ctrl+Shift+H toggles show-all. No toolbar button does this.
            AddKeyBinding(new KeyBinding(ShowAllCommand, new KeyGesture(Key.H, ModifierKeys.Control | ModifierKeys.Shift)));

            // Right-docked settings button that opens the parameter features dialog.
            AddToolBarButton(new ToolBarButtonViewModel(String.Empty, new BaseCommand(
                (action) =>
                {
                    ShowParameterFeatures();
                },
                (canExecute) =>
                {
                    return true;
                }), ToolbarButtonImage.Settings, Dock.Right));

            AddHelpToolBarButton(HelpTopic.Parameters);

            SerialNumber = _device.GetSerialNumber();
        }

        #endregion //Constructor

        #region Properties

        public ParameterTreeViewModel TreeViewModel
        {
            get { return _parameterTreeViewModel; }
        }

        public ParameterEditorViewModel EditorViewModel
        {
            get { return _editorViewModel; }
            set
            {
                _editorViewModel = value;
                OnPropertyChanged(() => EditorViewModel);
            }
        }

        public string StatusBarText
        {
            get { return _statusBarText; }
            set
            {
                _statusBarText = value;
                OnPropertyChanged(() => StatusBarText);
            }
        }

        #endregion //Properties

        #region Methods

        void TreeView_OnSelectedItemChanged(object sender, EventArgs args)
        {
            UpdateEditorViewModel();
        }

        /// <summary>
        /// Expects the tree to have a selected item. ShowAll, RefreshState and
        /// ShowParameterFeatures check for this first. The save prompt must run before
        /// EditorViewModel is replaced, because once the old editor is replaced, its unsaved edits
        /// can no longer be saved.
        /// </summary>
        void UpdateEditorViewModel()
        {
            ShowWaitCursor(true);

            PromptSaveParameterChanges();

            IParameterTreeItem selectedItem = _parameterTreeViewModel.SelectedItem.ParameterTreeItem;

            _lastSelectedItem = selectedItem;

            // Settings are read on each rebuild, so changes to the highlighting or autosave
            // options take effect the next time the editor is built.
            ParameterSettings settings = ApplicationConfig.Instance.Parameters;

            var editorSettings = new EditorSettings(_device, settings.HighlightNonVolatile, settings.Autosave);

            EditorViewModel = new ParameterEditorViewModel(_device, _lastSelectedItem, _showAll, editorSettings);

            EditorViewModel.ViewTreeItem += TreeItem_OnView;

            // The context menu appears only for a leaf that holds a parameter, not for a group
            // node.
            ContextMenuStatusBarVisibility = ((_lastSelectedItem is object) && (_lastSelectedItem.Parameter is object)) ? Visibility.Visible : Visibility.Collapsed;

            // Updates the status bar text for the selected item; UpdateStatusBarText dereferences
            // the item, so it must not be null.
            UpdateStatusBarText(_lastSelectedItem);

            ShowWaitCursor(false);
        }

        /// <summary>
        /// Asks only when an editor exists and reports changes. Answering No leaves the edits
        /// unsaved, and the caller then goes on to replace the editor or close the dialog.
        /// </summary>
        private void PromptSaveParameterChanges()
        {
            if ((_editorViewModel != null) && (_editorViewModel.HasChanged))
            {
                if (MessageBox.Show("Do you want to save the parameter changes?", "CPA", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    _editorViewModel.SaveCommand.Execute(null);
                }
            }
        }

        #endregion //Methods

        #region CopyIdToClipboard Command

        public ICommand CopyIdToClipboardCommand
        {
            get
            {
                if (_copyIdToClipboardCommand is null)
                {
                    _copyIdToClipboardCommand = new BaseCommand(
                        CopyIdToClipboard,
                        (canExecute) => {return ((_lastSelectedItem is object) && (_lastSelectedItem.Parameter is object));});
                }
                return _copyIdToClipboardCommand;
            }
        }

        public Visibility ContextMenuStatusBarVisibility
        {
            get { return _contextMenuStatusBarVisibility; }
            set
            {
                _contextMenuStatusBarVisibility = value;
                OnPropertyChanged(() => ContextMenuStatusBarVisibility);
            }
        }
        /// <summary>
        /// Formats the selected parameter's ID as eight hex digits, selected by a case-insensitive
        /// command parameter. For ID 0x1234, "parameter_id" gives 00001234, "set_command" gives
        /// p:010000123400 and "get_command" gives p:0B0000123400. A null parameter throws
        /// ArgumentNullException, and any other text throws.
        /// </summary>
        private void CopyIdToClipboard(object type)
        {
            if (type is null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var id = _lastSelectedItem.Parameter.Id.ToString("X8");

            switch (type.ToString().ToLower())
            {
                case "set_command":
                    id = id.Insert(0, "p:01");
                    id += "00";
                    break;

                case "get_command":
                    id = id.Insert(0, "p:0B");
                    id += "00";
                    break;

                case "parameter_id":
                    break;

                default:
                    throw new Exception("type is unknown");
            }

            Clipboard.SetText(id);
        }

        #endregion CopyIdToClipboard Command


        #region ShowAll Command

        private ICommand _showAllCommand;

        /// <summary>
        /// Returns the ShowAll Command.
        /// </summary>
        public ICommand ShowAllCommand
        {
            get
            {
                if (_showAllCommand == null)
                {
                    _showAllCommand = new BaseCommand(
                        ShowAll,
                        (canExecute) => { return true; });
                }
                return _showAllCommand;
            }
        }

        /// <summary>
        /// Flips the flag, updates which tree items are visible, and rebuilds the editor with the
        /// new flag when an item is selected.
        /// </summary>
        private void ShowAll(object args)
        {
            _showAll = !_showAll;

            _parameterTreeViewModel.UpdateStatus(_showAll);

            if (_parameterTreeViewModel.SelectedItem != null)
            {
                UpdateEditorViewModel();
            }
        }

        #endregion //ShowAll Command

        #region CopyToClipboard Command

        private ICommand _copyToClipboardCommand;

        /// <summary>
        /// Returns the CopyToClipboard Command.
        /// </summary>
        public ICommand CopyToClipboardCommand
        {
            get
            {
                if (_copyToClipboardCommand == null)
                {
                    _copyToClipboardCommand = new BaseCommand(
                        CopyToClipboard,
                        (canExecute) => { return true; });
                }
                return _copyToClipboardCommand;
            }
        }

        /// <summary>
        /// Produces tab-separated name and value lines for the visible parameters under the
        /// selected item. Single values and strings use DisplayValue. Arrays get one line per
        /// element, such as "Gain [0]" and "Gain [1]". When nothing is selected, it returns without
        /// touching the clipboard.
        /// </summary>
        private void CopyToClipboard(object args)
        {
            var builder = new StringBuilder();

            var parameters = GetCopyParameters();

            if (parameters == null)
            {
                return;
            }

            foreach (var parameter in parameters)
            {
                if (parameter.NumberOfElements == 1 || parameter.DataType == Communication.Parameters.DataType.String)
                {
                    builder.Append(parameter.Name);
                    builder.Append("\t");
                    builder.Append(parameter.DisplayValue);
                    builder.Append(Environment.NewLine);
                }
                else
                {
                    // Arrays are read from the device before their elements are listed; single
                    // values use DisplayValue as it stands, without a read here.
                    _device.Read(parameter);

                    var valueList = parameter.Value.ToList();

                    for (int i = 0; i < valueList.Count; i++)
                    {
                        var value = valueList[i];

                        builder.Append(parameter.Name + string.Format(" [{0}]", i));
                        builder.Append("\t");
                        builder.Append(value.ToString());
                        builder.Append(Environment.NewLine);
                    }
                }
            }

            Clipboard.SetText(builder.ToString());
        }

        /// <summary>
        /// Returns null when nothing is selected. Otherwise it returns the tree items under the
        /// selection that pass IsVisible for the current show-all flag, keeping only entries that
        /// carry a parameter. ToArray takes the snapshot at this point.
        /// </summary>
        private IList<Communication.Parameters.IParameter> GetCopyParameters()
        {
            if (_lastSelectedItem is object)
            {
                var parameterTree = _device.GetParameterTree();

                var parameterTreeItems = _device.GetTreeParameters(_lastSelectedItem).Where(treeItem => parameterTree.IsVisible(treeItem, _showAll));

                var parameterList = parameterTreeItems.Select(item => item.Parameter).Where(item => item != null);

                return parameterList.ToArray();
            }

            return null;
        }

        #endregion

        #region DispatchTimer

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the handler can update bound properties
        /// directly.
        /// </summary>
        private void InitializeTimer()
        {
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += Timer_OnTick;
            _timer.Start();
        }

        /// <summary>
        /// Handles at most one queued device change per tick. For example, three ParameterChanged
        /// events lead to three rebuilds on three consecutive ticks. A DeviceException only skips
        /// the rest of that tick, and the timer keeps running; other exceptions are not caught.
        /// </summary>
        private void Timer_OnTick(object sender, EventArgs args)
        {
            try
            {
                if (_statusUpdateCount > 0)
                {
                    RefreshState();
                    Interlocked.Decrement(ref _statusUpdateCount);
                }

                if (_parameterTreeViewModel.SelectedItem != null)
                {
                    _device.GetTreeParameters(_parameterTreeViewModel.SelectedItem.ParameterTreeItem);
                    // Assumes that an editor exists whenever an item is selected, because each
                    // selection change builds one.
                    _editorViewModel.RefreshValues();
                }
            }
            catch (DeviceException)
            {
            }
        }

        #endregion //DispatchTimer

        #region Helpers

        private void RefreshState()
        {
            _parameterTreeViewModel.UpdateStatus(_showAll);

            if (_parameterTreeViewModel.SelectedItem != null)
            {
                UpdateEditorViewModel();
            }
        }

        /// <summary>
        /// Stops the timer and detaches from the device event, so no further ticks or change counts
        /// reach this instance.
        /// </summary>
        protected override void OnDispose()
        {
            _timer.Stop();
            _timer.Tick -= Timer_OnTick;

            _device.ParameterChanged -= Device_OnParameterChanged;

            base.OnDispose();
        }

        /// <summary>
        /// Offers to save before the base closing logic runs.
        /// </summary>
        public override void OnClosing(CancelEventArgs args)
        {
            PromptSaveParameterChanges();

            base.OnClosing(args);
        }

        /// <summary>
        /// A parameter shows its ID as eight hex digits. A group shows its own ID padded to an even
        /// number of hex digits; for example, 0x1A3 gives "1A3" and is shown as "01A3".
        /// </summary>
        private void UpdateStatusBarText(IParameterTreeItem treeItem)
        {
            string status;

            if (treeItem.Parameter is object)
            {
                status = string.Format("Parameter ID: {0}", treeItem.Parameter.Id.ToString("X8"));
            }
            else
            {
                var id = treeItem.Id.ToString("X");

                if (id.Length%2 != 0)
                {
                    id = "0" + id;
                }

                status = string.Format("Parameter Group: {0}", id);
            }

            StatusBarText = status;
        }

        #endregion //Helpers

        #region Event Handlers

        /// <summary>
        /// Only counts the change. The tree and editor refresh is deferred to the next timer tick.
        /// </summary>
        void Device_OnParameterChanged(object sender, EventArgs args)
        {
            Interlocked.Increment(ref _statusUpdateCount);
        }

        /// <summary>
        /// Raised by the editor to jump to another tree item, which is then selected in the tree.
        /// </summary>
        void TreeItem_OnView(object sender, ViewTreeItemEventArgs args)
        {
            _parameterTreeViewModel.SelectTreeItem(args.TreeItem);
        }

        #endregion

        #region Parameter Features

        /// <summary>
        /// Rebuilds the editor after the features dialog call returns, if an item is selected.
        /// </summary>
        private void ShowParameterFeatures()
        {
            DialogFactory.Instance.Show(DialogType.ParameterFeatures, _device, null);

            if (_parameterTreeViewModel.SelectedItem != null)
            {
                UpdateEditorViewModel();
            }
        }

        #endregion //Parameter Features

   }
}

/*
 * Builds the editors for the parameters shown under a selected tree entry, tracks which editors
 * hold unsaved edits and writes them to the device. The constructor asks the device for the
 * entry's tree parameters and keeps the visible ones. It then creates either one editor per array
 * element (array layout) or one editor per parameter, chosen by type. Every editor's
 * PropertyChanged re-evaluates SaveCommand, which writes either the whole array or each changed
 * editor. SelectTreeItem only re-raises ViewTreeItem for its listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Helpers;
namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    internal class ParameterEditorViewModel
    {
        private readonly IDevice _device;
        private readonly IParameterTree _parameterTree;
        private readonly List<EditorViewModel> _viewModels;
        private readonly EditorSettings _editorSettings;

        private BaseCommand _saveCommand;
        private bool _isArrayLayout;

        public ParameterEditorViewModel(IDevice device, IParameterTreeItem selectedTreeItem, bool showAll, EditorSettings editorSettings)
        {
            _device = device;
            _editorSettings = editorSettings;
            _parameterTree = _device.GetParameterTree();

            // The filtered sequence is turned into an array, so Count and First below read the
            // same items.
            IList<IParameterTreeItem> parameters = GetVisibleParameters(selectedTreeItem, showAll);
            _viewModels = new List<EditorViewModel>();

            // Array layout needs exactly one visible parameter that has more than one element, is
            // not a string and is the selected entry's own parameter. Example: selecting a
            // four-element integer array gives four editors with indexes 0 to 3, while selecting
            // its parent group shows the array as a single "<Array>" row.
            if (parameters.Count == 1)
            {
                IParameter parameter = parameters.First().Parameter;
                if (parameter != null && parameter.NumberOfElements > 1 && parameter.DataType != DataType.String && parameter == selectedTreeItem.Parameter)
                {
                    CreateArrayViewModels(parameter);
                    _isArrayLayout = true;
                }
            }

            if (! _isArrayLayout)
            {
                CreateViewModels(parameters);
            }
         }

        private IList<IParameterTreeItem> GetVisibleParameters(IParameterTreeItem selectedTreeItem, bool showAll)
        {
            return _device.GetTreeParameters(selectedTreeItem).Where(treeItem => _parameterTree.IsVisible(treeItem, showAll)).ToArray();
        }

        /// <summary>
        /// The order of the checks matters: password comes before string, and string before the
        /// element-count test, so a multi-element string gets one StringEditorViewModel rather than
        /// an "&lt;Array&gt;" row.
        /// </summary>
        private void CreateViewModels(IEnumerable<IParameterTreeItem> treeItems)
        {
            foreach (IParameterTreeItem treeItem in treeItems)
            {
                IParameter parameter = treeItem.Parameter;

                EditorViewModel viewModel;
                if (parameter == null)
                {
                    // Entries without a parameter are groups, so their state comes from the tree
                    // rather than from a parameter.
                    viewModel = new TreeItemViewModel(treeItem, _parameterTree.GetState(treeItem), string.Empty);
                }
                else if (parameter.IsPassword)
                {
                    viewModel = new PasswordEditorViewModel(parameter, _editorSettings);
                }
                else if (parameter.DataType == DataType.String)
                {
                    viewModel = new StringEditorViewModel(parameter, _editorSettings);
                }
                else if (parameter.NumberOfElements > 1)
                {
                    viewModel = new TreeItemViewModel(treeItem, parameter.State, "<Array>");
                }
                else if (parameter.EnumValues != null || parameter.DataType == DataType.Bool)
                {
                    // Bitmap parameters with enum values or Bool type are edited as integers, with
                    // BitmapStrings attached to that same integer editor.
                    if (parameter.IsBitmap)
                    {
                        // -1 => index
                        viewModel = new IntegerEditorViewModel(parameter, _editorSettings, -1, SaveCommand);
                        viewModel.BitmapStrings = new BitmapStringsViewModel(parameter, (IntegerEditorViewModel)viewModel);
                    }
                    else
                    {
                        // -1 => index
                        viewModel = new EnumEditorViewModel(_device, parameter, _editorSettings, -1);
                    }
                }
                else if (DataTypeHelper.IsFloat(parameter.DataType))
                {
                    // -1 => index
                    viewModel = new FloatEditorViewModel(parameter, _editorSettings, -1, SaveCommand);
                }
                else if (ParameterOptionsHelper.IsHexDisplay(parameter.Options))
                {
                    // -1 => index
                    viewModel = new HexEditorViewModel(parameter, _editorSettings, -1);
                }
                else
                {
                    // -1 => index
                    viewModel = new IntegerEditorViewModel(parameter, _editorSettings, -1, SaveCommand);
                }
                // This subscription lets CanSave be queried again whenever any editor changes a
                // property.
                viewModel.PropertyChanged += ViewModel_OnPropertyChanged;
                _viewModels.Add(viewModel);
            }
        }

        private void CreateArrayViewModels(IParameter parameter)
        {
            // One editor is made per element, each given its element index instead of -1. Strings
            // never reach this method, because the constructor excludes them from array layout.
            for (int index = 0; index < parameter.NumberOfElements; index++)
            {
                EditorViewModel viewModel;
                if (parameter.EnumValues != null || parameter.DataType == DataType.Bool)
                {
                    viewModel = new EnumEditorViewModel(_device, parameter, _editorSettings, index);
                }
                else if (DataTypeHelper.IsFloat(parameter.DataType))
                {
                    viewModel = new FloatEditorViewModel(parameter, _editorSettings, index, SaveCommand);
                }
                else if (ParameterOptionsHelper.IsHexDisplay(parameter.Options))
                {
                    viewModel = new HexEditorViewModel(parameter, _editorSettings, index);
                }
                else
                {
                    viewModel = new IntegerEditorViewModel(parameter, _editorSettings, index, SaveCommand);
                }
                viewModel.PropertyChanged += ViewModel_OnPropertyChanged;
                _viewModels.Add(viewModel);
            }
        }

        public event EventHandler<ViewTreeItemEventArgs> ViewTreeItem;

        /// <summary>
        /// Each editor reloads its own value; StringEditorViewModel keeps a pending edit instead of
        /// overwriting it.
        /// </summary>
        public void RefreshValues()
        {
            foreach (EditorViewModel viewModel in _viewModels)
            {
                viewModel.RefreshValue();
            }
        }

        public IEnumerable<EditorViewModel> ParameterViewModels
        {
            get { return _viewModels; }
        }

        /// <summary>
        /// The command is created on first use. CreateViewModels already reads it for integer and
        /// float editors, so it exists before those editors raise PropertyChanged.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new BaseCommand(Save, CanSave);
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Writes the array whole when the constructor built the array layout, otherwise the
        /// changed editors; with no editors nothing is written.
        /// </summary>
        private void Save(object args)
        {
            if (_isArrayLayout)
            {
                WriteArrayParameter();
            }
            else
            {
                WriteParameters();
            }
        }

        private void WriteParameters()
        {
            foreach (EditorViewModel viewModel in _viewModels)
            {
                // ParameterValue is read only for changed editors; reading it on a
                // TreeItemViewModel throws. Clearing HasChanged after the write keeps a second
                // Save from sending the value again.
                if (viewModel.HasChanged)
                {
                    _device.Write(viewModel.Parameter, viewModel.ParameterValue);
                    viewModel.HasChanged = false;
                }
            }
        }

        private void WriteArrayParameter()
        {
            // First cannot fail here: array layout is chosen only for more than one element, so
            // there are at least two editors, and all of them share one parameter.
            IParameter parameter = _viewModels.First().Parameter;
            // Element values are gathered in editor order, which matches element index, and
            // written as one array value. Every flag is then cleared, even for elements that were
            // not changed.
            ParameterValue[] parameterValues = _viewModels.Select(item => item.ParameterValue).ToArray();
            _device.Write(parameter, new ParameterValue(parameterValues));
            foreach(EditorViewModel viewModel in _viewModels)
            {
                viewModel.HasChanged = false;
            }
        }

        private bool CanSave(object parameter)
        {
            // Save is enabled only while at least one editor holds an unsaved change; with no
            // editors, Any returns false.
            return _viewModels.Any(item => item.HasChanged);
        }

        public bool HasChanged
        {
            get { return _viewModels.Any(viewModel => viewModel.HasChanged); }
        }
        
        private void ViewModel_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The notification is skipped when the command has never been created, since nothing
            // can hold it yet.
            if (_saveCommand != null)
            {
                _saveCommand.RaiseCanExecuteChanged();
            }
        }

        public void SelectTreeItem(IParameterTreeItem treeItem)
        {
            OnViewTreeItem(new ViewTreeItemEventArgs(treeItem));
        }

        private void OnViewTreeItem(ViewTreeItemEventArgs args)
        {
            if (ViewTreeItem != null)
            {
                ViewTreeItem(this, args);
            }
        }
    }
}

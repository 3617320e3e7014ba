using System;
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ParameterTree
{
    /// <summary>
    /// The device's parameter tree. Which nodes show depends on the parameter states and on
    /// showAll; a selection raises SelectedItemChanged.
    /// </summary>
    internal class ParameterTreeViewModel : BaseViewModel
    {
        private IParameterTree _parameterTree;
        private ParameterTreeItemViewModel[] _items = new ParameterTreeItemViewModel[0];
        private ParameterTreeItemViewModel _selectedItem;

        public IEnumerable<ParameterTreeItemViewModel> Items
        {
            get { return _items; }
        }

        public ParameterTreeItemViewModel SelectedItem
        {
            get { return _selectedItem; }
        }

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Builds the nodes and selects the node of selectedItem, if given and still present; items
        /// are matched by id, so an item of an earlier connection is found again.
        /// </summary>
        public void CreateViewModels(IParameterTree parameterTree, IParameterTreeItem selectedItem)
        {
            _parameterTree = parameterTree;
            _items = parameterTree.GetChildren(null).Select(item => new ParameterTreeItemViewModel(parameterTree, item, null, OnItemSelected)).ToArray();
            UpdateStatus(false);
            OnPropertyChanged(() => Items);

            if (selectedItem != null)
            {
                SelectTreeItem(selectedItem);
            }
        }

        public void SelectTreeItem(IParameterTreeItem treeItem)
        {
            var item = _items.SelectMany(node => node.Descendants).FirstOrDefault(node => node.ParameterTreeItem.Id == treeItem.Id);
            if (item != null)
            {
                for (var parent = item.Parent; parent != null; parent = parent.Parent)
                {
                    parent.IsExpanded = true;
                }
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Applies the current parameter states.
        /// </summary>
        public void UpdateStatus(bool showAll)
        {
            foreach (var item in _items.SelectMany(node => node.Descendants))
            {
                item.IsVisible = _parameterTree.IsVisible(item.ParameterTreeItem, showAll);
            }
        }

        private void OnItemSelected(ParameterTreeItemViewModel item)
        {
            if (_selectedItem != null && _selectedItem != item)
            {
                _selectedItem.IsSelected = false;
            }
            _selectedItem = item;
            OnPropertyChanged(() => SelectedItem);
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, EventArgs.Empty);
            }
        }
    }
}

/*
 * Wraps one item of an IParameterTree and, in the constructor, recursively builds view models for
 * its whole subtree. Each child is linked to its Parent and shares the same selected callback.
 * IsVisible and IsExpanded are plain bindable flags. IsSelected reports to the callback only when
 * it turns true, so the owner learns which node was picked. Descendants walks the built nodes, so
 * the owner can visit every node without asking the IParameterTree again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ParameterTree
{
    /// <summary>
    /// A node of the parameter tree, a group or a parameter, with its children built at once.
    /// </summary>
    internal class ParameterTreeItemViewModel : BaseViewModel
    {
        /// <summary>
        /// Every node of the tree shares this callback, so one handler receives selections from all
        /// of them.
        /// </summary>
        private readonly Action<ParameterTreeItemViewModel> _selected;
        private bool _isVisible;
        private bool _isExpanded;
        private bool _isSelected;

        public ParameterTreeItemViewModel(IParameterTree parameterTree, IParameterTreeItem treeItem, ParameterTreeItemViewModel parent, Action<ParameterTreeItemViewModel> selected)
        {
            ParameterTreeItem = treeItem;
            Parent = parent;
            _selected = selected;
            // ToArray builds the children now. A lazy Select would create new view models on every
            // enumeration and lose their flags.
            Children = parameterTree.GetChildren(treeItem).Select(child => new ParameterTreeItemViewModel(parameterTree, child, this, selected)).ToArray();
        }

        public IParameterTreeItem ParameterTreeItem { get; private set; }

        public ParameterTreeItemViewModel Parent { get; private set; }

        public IEnumerable<ParameterTreeItemViewModel> Children { get; private set; }

        public string Name
        {
            get { return ParameterTreeItem.Name; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged(() => IsVisible);
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged(() => IsExpanded);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // This check stops a repeated true from calling the callback twice.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(() => IsSelected);
                    if (value)
                    {
                        _selected(this);
                    }
                }
            }
        }

        /// <summary>
        /// This node and all below it.
        /// </summary>
        public IEnumerable<ParameterTreeItemViewModel> Descendants
        {
            // Pre-order: a parent comes before its children. For a root with children A (which has
            // child A1) and B, the order is root, A, A1, B. Each read walks the tree again
            // recursively.
            get { return new[] { this }.Concat(Children.SelectMany(child => child.Descendants)); }
        }
    }
}

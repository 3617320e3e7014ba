/*
 * Holds the data for one node of the parameter editor's tree: its name, the tree item it stands
 * for, a state, a parameter id and whether it is a group or non-volatile. A node counts as a group
 * when it has a tree item whose Parameter is null. Name raises change notification, while the
 * other values are fixed at construction.
 */
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    internal class EditorTreeItemViewModel : BaseViewModel
    {
        public IParameterTreeItem TreeItem { get; private set; }

        private string _name;

        public EditorTreeItemViewModel(string name, uint parameterId, IParameterTreeItem treeItem, int state, bool isNonVolatile)
        {
            _name = name;
            TreeItem = treeItem;
            State = state;
            IsGroup = treeItem != null && treeItem.Parameter == null;
            IsNonVolatile = isNonVolatile;
            ParameterId = parameterId;
            
            CreateChildren();
        }

        private void CreateChildren()
        {
            // Any node with a tree item gets one empty child, so HasChildren reports true. That
            // child has a null tree item and therefore no children, which ends the recursion after
            // one level.
            if (TreeItem != null)
            {
                EditorTreeItemViewModel child = new EditorTreeItemViewModel(string.Empty, 0, null, 0, false);
                Children = new[] { child };
            }
            else
            {
                Children = new EditorTreeItemViewModel[0];
            }
        }

        public IEnumerable<EditorTreeItemViewModel> Children { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        public int State { get; protected set; }

        public bool HasChildren {  get { return Children.Any(); } }

        public bool IsGroup { get; private set; }

        public bool IsNonVolatile { get; private set; }

        public uint ParameterId { get; private set; }
    }
}

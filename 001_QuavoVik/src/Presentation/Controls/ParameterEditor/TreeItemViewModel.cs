/*
 * Shows a tree entry that is not edited directly, such as a group or an array, as a row with a
 * state and a text. Asking it for a ParameterValue throws InvalidOperationException.
 */
using System;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    class TreeItemViewModel : EditorViewModel
    {
        public string Text { get; private set; }

        public TreeItemViewModel(IParameterTreeItem treeItem, ParameterState state, string text)
            :base(treeItem, state)
        {
            Text = text;
        }

        public override ParameterValue ParameterValue
        {
            get { throw new InvalidOperationException("Object does not support ParameterValue"); }
        }
    }
}

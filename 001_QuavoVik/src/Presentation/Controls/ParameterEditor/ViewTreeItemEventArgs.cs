/*
 * Carries the tree entry named in a ViewTreeItem event from the parameter editor view model to its
 * subscribers.
 */
using System;
using QuavoVik.Communication.Interface;
namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    internal class ViewTreeItemEventArgs : EventArgs
    {
        public IParameterTreeItem TreeItem { get; private set; }

        public ViewTreeItemEventArgs(IParameterTreeItem treeItem)
        {
            TreeItem = treeItem;
        }
    }
}

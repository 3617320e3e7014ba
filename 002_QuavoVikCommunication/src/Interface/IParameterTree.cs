/*
 * Navigates the parameter tree: children of an item, its state, and its visibility given the
 * showAll flag.
 */
using System.Collections.Generic;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IParameterTree
    {
        IEnumerable<IParameterTreeItem> GetChildren(IParameterTreeItem item);

        ParameterState GetState(IParameterTreeItem item);

        bool IsVisible(IParameterTreeItem treeItem, bool showAll);
        }
}

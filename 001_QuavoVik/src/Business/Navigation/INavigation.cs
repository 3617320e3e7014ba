/*
 * Exposes the top-level menu items and runs the command chosen for an item.
 */
using System.Collections.Generic;

namespace QuavoVik.Business.Navigation
{
    public interface INavigation
    {
        IEnumerable<INavigationItem> Items { get; }

        void ExecuteCommand(INavigationItem item);
    }
}

/*
 * A menu node: a name, its child nodes, and an error-background flag.
 */
using System.Collections.Generic;

namespace QuavoVik.Business.Navigation
{
    public interface INavigationItem
    {
        string Name { get; }
        IEnumerable<INavigationItem> Children { get; }
        bool HasErrorBackground { get; }
    }
}

/*
 * Wraps navigation entries so a navigation view can bind to them. A group holds a name and one
 * action view model for each child entry. An action exposes its entry's name, the entry itself and
 * a background brush that raises change notification when set. Groups build their action list once
 * in the constructor, so later changes to the source sequence are not reflected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.ViewModels;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Business.Navigation;
namespace QuavoVik.Presentation.Controls.Navigation
{
    internal class NavigationItemViewModel : BaseViewModel
    {
        public NavigationItemViewModel()
        {
        }
    }
    internal class NavigationGroupViewModel : NavigationItemViewModel
    {
        private readonly List<NavigationActionViewModel> _items;

        public NavigationGroupViewModel(string name, IEnumerable<INavigationItem> items)
        {
            Name = name;
            // ToList wraps each child exactly once, so every read of Items returns the same action
            // instances, and a Background set on one of them sticks.
            _items = items.Select(item => new NavigationActionViewModel(item)).ToList();
        }

        public string Name { get; private set; }

        public IEnumerable<NavigationActionViewModel> Items
        {
            get { return _items; }
        }
    }
    internal class NavigationActionViewModel : NavigationItemViewModel
    {
        private readonly INavigationItem _item;

        private Brush _background;

        public NavigationActionViewModel(INavigationItem item)
        {
            _item = item;
        }

        public string Name
        {
            get { return _item.Name; }
        }

        public INavigationItem NavigationItem
        {
            get { return _item; }
        }

        public Brush Background
        {
            get { return _background; }
            set
            {
                _background = value;
                OnPropertyChanged(() => Background);
            }
        }
    }
}

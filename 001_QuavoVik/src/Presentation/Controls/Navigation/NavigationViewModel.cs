/*
 * Turns an INavigation's top-level entries into bindable items and sends chosen actions back to
 * it. Entries with children become groups whose children are all wrapped as actions, and entries
 * without children become actions directly. ShowItemCommand hands the chosen action's entry to
 * ExecuteCommand. Setting ErrorBackground pushes a brush onto flagged actions inside groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using QuavoVik.Communication.Interface;
using QuavoVik.Presentation.ViewModels;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Business.Navigation;

namespace QuavoVik.Presentation.Controls.Navigation
{
    class NavigationViewModel : BaseViewModel
    {
        private readonly INavigation _navigation;
        private readonly List<NavigationItemViewModel> _items;
        private ICommand _showItemCommand;

        public NavigationViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _items = new List<NavigationItemViewModel>();
            CreateViewModels(navigation);
        }

        private void CreateViewModels(INavigation navigation)
        {
            foreach(INavigationItem navigationItem in navigation.Items)
            {
                // Example: an entry with children A and B yields one group of two actions. A
                // grandchild under A is not shown, since only A itself is wrapped.
                if (navigationItem.Children.Any())
                {
                    _items.Add(new NavigationGroupViewModel(navigationItem.Name, navigationItem.Children));
                }
                else
                {
                    _items.Add(new NavigationActionViewModel(navigationItem));
                }
            }
        }

        public IEnumerable<NavigationItemViewModel> Items
        {
            get { return _items; }
        }

        public ICommand ShowItemCommand
        {
            get
            { 
                if (_showItemCommand == null)
                {
                    _showItemCommand = new BaseCommand(ShowItem, CanShowItem);
                }
                return _showItemCommand;
            }
       }

        private void ShowItem(object args)
        {
            // The command parameter must be an action view model; the direct cast throws
            // InvalidCastException for a group or any other object.
            NavigationActionViewModel actionViewModel = (NavigationActionViewModel)args;
            _navigation.ExecuteCommand(actionViewModel.NavigationItem);
        }

        private bool CanShowItem(object parameter)
        {
            return true;
        }

        public Brush ErrorBackground
        {
            // The property has no getter. Only actions inside groups whose entry reports
            // HasErrorBackground receive the brush; top-level actions are never changed by it.
            set
            {
                foreach(NavigationItemViewModel item in _items)
                {
                    NavigationGroupViewModel group = item as NavigationGroupViewModel;
                    if (group != null)
                    {
                        foreach(NavigationActionViewModel child in group.Items)
                        {
                            if (child.NavigationItem.HasErrorBackground)
                            {
                                child.Background = value;
                            }
                        }
                    }
                }
             }
        }
    }
}

/*
 * A menu node built by one of three constructors: a dialog item, an action item, or a group that
 * only holds children. ExecuteCommand runs the action when it is set, and otherwise shows the
 * DialogType.
 */
using System;
using System.Collections.Generic;
using QuavoVik.Presentation.Dialogs;

namespace QuavoVik.Business.Navigation
{

    internal class NavigationItem : INavigationItem
    {
        private readonly List<INavigationItem> _children;

        public string Name { get; private set; }

        public DialogType DialogType { get; private set; }

        public Action Action { get; private set; }

        public bool HasErrorBackground { get; set; }

        public NavigationItem(string name, DialogType dialogType)
        {
            Name = name;
            DialogType = dialogType;
            _children = new List<INavigationItem>();
        }

        /// <summary>
        /// No child list is created here, so for action items Children returns null and Add throws
        /// NullReferenceException.
        /// </summary>
        public NavigationItem(string name, Action action)
        {
            Name = name;
            Action = action;
        }

        /// <summary>
        /// DialogType stays at its default, CpaScaling, because nothing assigns it.
        /// </summary>
        public NavigationItem(string name)
        {
            Name = name;
            _children = new List<INavigationItem>();
        }

        public IEnumerable<INavigationItem> Children
        {
            get { return _children; }
        }

        public void Add(NavigationItem navigationItem)
        {
            _children.Add(navigationItem);
        }
    }
}

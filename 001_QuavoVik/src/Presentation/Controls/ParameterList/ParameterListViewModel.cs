using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ParameterList
{
    /// <summary>
    /// One slot of the list; an empty slot has no parameter.
    /// </summary>
    internal class ParameterListItem
    {
        public ParameterListItem(IParameter parameter)
        {
            Parameter = parameter;
        }

        public IParameter Parameter { get; private set; }

        public string Name
        {
            get { return Parameter != null ? Parameter.Name : "-"; }
        }
    }

    /// <summary>
    /// The member slots of a display element. The number of slots stays fixed: adding fills the
    /// selected slot or else the first empty one, removing empties the selected slot. Each change
    /// raises ListChanged.
    /// </summary>
    internal class ParameterListViewModel : BaseViewModel
    {
        private readonly ObservableCollection<ParameterListItem> _items;
        private ICommand _removeCommand;

        public ParameterListViewModel(IDevice device, IList<IParameter> parameters)
        {
            _items = new ObservableCollection<ParameterListItem>(parameters.Select(parameter => new ParameterListItem(parameter)));
            SelectedIndex = -1;
        }

        public event EventHandler ListChanged;

        public IEnumerable<ParameterListItem> Items
        {
            get { return _items; }
        }

        public int SelectedIndex { get; set; }

        /// <summary>
        /// All slots in order, null for an empty one.
        /// </summary>
        public IEnumerable<IParameter> ParameterList
        {
            get { return _items.Select(item => item.Parameter).ToArray(); }
        }

        public void AddParameter(IParameter parameter)
        {
            int index = SelectedIndex >= 0 ? SelectedIndex : _items.ToList().FindIndex(item => item.Parameter == null);
            SetParameter(index, parameter);
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new BaseCommand(obj => SetParameter(SelectedIndex, null), obj => SelectedIndex >= 0)); }
        }

        private void SetParameter(int index, IParameter parameter)
        {
            if (index >= 0)
            {
                _items[index] = new ParameterListItem(parameter);
                SelectedIndex = index;
                OnPropertyChanged(() => SelectedIndex);
                if (ListChanged != null)
                {
                    ListChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}

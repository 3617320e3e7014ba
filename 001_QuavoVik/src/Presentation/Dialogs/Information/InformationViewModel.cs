/*
 * Builds a read-only list of name and display-value pairs from the device's information parameter
 * list when the view model is created. The list is a snapshot and is not refreshed while the
 * dialog is open.
 */
using System.Collections.Generic;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Dialogs.Information
{
    /// <summary>
    /// One row of the information dialog: a parameter name and its value already formatted as text.
    /// </summary>
    internal class InformationItem
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public InformationItem(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    internal class InformationViewModel : DialogViewModel
    {

        private readonly List<InformationItem> _items;

        public InformationViewModel(IDevice device)
            : base("Information")
        {
            _items = new List<InformationItem>();

            GetParameters(device);
        }

        /// <summary>
        /// Copies the parameters in the order the device returns them. The values are read at this
        /// moment only.
        /// </summary>
        void GetParameters(IDevice device)
        {
            foreach (var parameter in device.GetParameterList(ParameterListType.InformationList))
            {
                _items.Add(new InformationItem(parameter.Name, parameter.DisplayValue));
            }
        }

        public IEnumerable<InformationItem> Items
        {
            get
            {
                // Returns the list itself rather than a copy.
                return _items;
            }
        }
    }

}

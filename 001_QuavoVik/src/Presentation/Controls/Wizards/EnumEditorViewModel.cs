/*
 * Wizard editor for a parameter whose value is chosen from a list of numbered items. Its static
 * helpers, which other editors also use, build that list, map a parameter value to the matching
 * item, and map an item back to a ParameterValue of the parameter's type. Selecting a non-null
 * item raises ValueChanged through the base class. UpdateValue follows the device's value only
 * while no edit is pending.
 */
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.Wizards
{
    /// <summary>
    /// Selects one of the parameter's enum values; a boolean without enum values offers False and
    /// True.
    /// </summary>
    internal class EnumEditorViewModel : WizardEditorViewModel
    {
        private ParameterEnumValue _selectedItem;

        public EnumEditorViewModel(IParameter parameter, int textWidth, int editorWidth)
            : base(parameter, textWidth, editorWidth)
        {
            Items = GetItems(parameter);
            _selectedItem = GetItem(Items, parameter.Value);
        }

        public static IEnumerable<ParameterEnumValue> GetItems(IParameter parameter)
        {
            if (parameter.EnumValues != null)
            {
                // ToArray takes a snapshot, so Items keeps the same entries each time it is
                // enumerated.
                return parameter.EnumValues.ToArray();
            }
            // Any parameter whose EnumValues is null gets these two items, whatever its data type.
            return new[] { new ParameterEnumValue(0, "False"), new ParameterEnumValue(1, "True") };
        }

        /// <summary>
        /// Null when no item has the value.
        /// </summary>
        public static ParameterEnumValue GetItem(IEnumerable<ParameterEnumValue> items, ParameterValue value)
        {
            // Items are matched on the value's signed 32-bit form; for example, 3 selects the item
            // whose Value is 3.
            int number = value.ToSInt32();
            return items.FirstOrDefault(item => item.Value == number);
        }

        public static ParameterValue GetValue(IParameter parameter, ParameterEnumValue item)
        {
            // A Bool parameter gets a bool, true for any nonzero item. Other types get the item's
            // integer, so item 3 gives a ParameterValue of 3. The item must not be null.
            return parameter.DataType == DataType.Bool ? new ParameterValue(item.Value != 0) : new ParameterValue(item.Value);
        }

        public IEnumerable<ParameterEnumValue> Items { get; private set; }

        public ParameterEnumValue SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(() => SelectedItem);
                if (value != null)
                {
                    // Clearing the selection to null raises no ValueChanged, so nothing is written
                    // for it.
                    OnValueChanged();
                }
            }
        }

        public override void UpdateValue()
        {
            // HasChanged comes from the base class; while it is set, the user's pending choice is
            // kept.
            if (!HasChanged)
            {
                _selectedItem = GetItem(Items, Parameter.Value);
                OnPropertyChanged(() => SelectedItem);
            }
        }

        protected override ParameterValue GetParameterValue()
        {
            return GetValue(Parameter, _selectedItem);
        }
    }
}

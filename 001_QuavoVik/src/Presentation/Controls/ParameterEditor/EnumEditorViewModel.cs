/*
 * Edits one enum or boolean parameter through the static helpers of the wizard
 * EnumEditorViewModel, which build the item list, find the item for a value and turn an item back
 * into a ParameterValue. HasChanged records whether the selection differs from the parameter's
 * current value. RefreshValue replaces the selection only while no change is pending.
 */
using System.Collections.Generic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Selects an enum or boolean value. With autosave a selection of a single parameter is
    /// written at once.
    /// </summary>
    internal class EnumEditorViewModel : EditorViewModel
    {
        private readonly IDevice _device;
        private readonly bool _autosave;
        private ParameterEnumValue _selectedItem;

        public EnumEditorViewModel(IDevice device, IParameter parameter, EditorSettings settings, int index)
            : base(parameter, settings, index)
        {
            _device = device;
            // Only an index below zero can write on selection; any other index keeps autosave off
            // even when the settings ask for it.
            _autosave = settings.Autosave && index < 0;
            Items = Wizards.EnumEditorViewModel.GetItems(parameter);
            _selectedItem = Wizards.EnumEditorViewModel.GetItem(Items, GetValue());
        }

        public IEnumerable<ParameterEnumValue> Items { get; private set; }

        public ParameterEnumValue SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // A null selection, or one that matches the current value, is not a change. For
                // example, picking value 2 while the parameter reads 2 leaves HasChanged false and
                // writes nothing.
                HasChanged = value != null && value.Value != GetValue().ToSInt32();
                if (HasChanged && _autosave)
                {
                    // A successful write clears HasChanged. A failed write leaves it true, which
                    // also stops RefreshValue from replacing the user's selection.
                    HasChanged = !_device.Write(Parameter, ParameterValue);
                }
            }
        }

        public override ParameterValue ParameterValue
        {
            get { return Wizards.EnumEditorViewModel.GetValue(Parameter, _selectedItem); }
        }

        public override void RefreshValue()
        {
            if (!HasChanged)
            {
                // GetItem returns null when no item has the current value, which leaves nothing
                // selected.
                _selectedItem = Wizards.EnumEditorViewModel.GetItem(Items, GetValue());
                OnPropertyChanged(() => SelectedItem);
            }
        }
    }
}

using System.Collections.Generic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Base of the editors in the parameter editor: one parameter, or one element of an array
    /// parameter when index is 0 or more, or a group or array entry that only leads to its tree item.
    /// </summary>
    internal abstract class EditorViewModel : BaseViewModel
    {
        private readonly int _index;
        private bool _hasChanged;

        protected EditorViewModel(IParameter parameter, EditorSettings settings, int index)
        {
            Parameter = parameter;
            _index = index;
            Name = index < 0 ? parameter.Name : string.Format("{0} [{1}]", parameter.Name, index);
            ParameterId = parameter.Id;
            IsHighlighted = settings.HighlightNonVolatile && parameter.IsNonVolatile;
        }

        /// <summary>
        /// The entry shows as a tree node with an expander; expanding or selecting it selects the
        /// item in the parameter tree.
        /// </summary>
        protected EditorViewModel(IParameterTreeItem treeItem, ParameterState state)
        {
            Parameter = treeItem.Parameter;
            _index = -1;
            Name = treeItem.Name;
            ParameterId = treeItem.Id;
            bool isNonVolatile = Parameter != null && Parameter.IsNonVolatile;
            TreeItems = new[] { new EditorTreeItemViewModel(treeItem.Name, treeItem.Id, treeItem, (int)state, isNonVolatile) };
        }

        public IParameter Parameter { get; private set; }

        public string Name { get; private set; }

        public uint ParameterId { get; private set; }

        /// <summary>
        /// A non-volatile parameter is highlighted when the settings ask for it.
        /// </summary>
        public bool IsHighlighted { get; private set; }

        public IEnumerable<EditorTreeItemViewModel> TreeItems { get; private set; }

        public BitmapStringsViewModel BitmapStrings { get; set; }

        public bool HasChanged
        {
            get { return _hasChanged; }
            set
            {
                _hasChanged = value;
                OnPropertyChanged(() => HasChanged);
            }
        }

        /// <summary>
        /// The device value the editor compares its entry with.
        /// </summary>
        public ParameterValue OriginalValue
        {
            get { return GetValue(); }
        }

        /// <summary>
        /// The device value of the parameter or of its element.
        /// </summary>
        public ParameterValue GetValue()
        {
            return _index < 0 ? Parameter.Value : Parameter.Value[_index];
        }

        /// <summary>
        /// The value to write.
        /// </summary>
        public abstract ParameterValue ParameterValue { get; }

        /// <summary>
        /// Shows the device value again; editors with a pending edit keep it.
        /// </summary>
        public virtual void RefreshValue()
        {
        }
    }
}

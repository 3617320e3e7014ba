using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Names the bits set in the value of a bitmap's integer editor, following each entry: 5 with
    /// bit names 0:Open, 2:Closed gives "Open", "Closed".
    /// </summary>
    internal class BitmapStringsViewModel : BaseViewModel
    {
        private readonly IParameter _parameter;
        private readonly IntegerEditorViewModel _editor;

        public BitmapStringsViewModel(IParameter parameter, IntegerEditorViewModel editor)
        {
            _parameter = parameter;
            _editor = editor;
            _editor.PropertyChanged += (sender, args) => OnPropertyChanged(() => Strings);
        }

        public IEnumerable<string> Strings
        {
            get
            {
                ulong value = (ulong)_editor.Value;
                return _parameter.EnumValues.Where(item => ((value >> item.Value) & 1) == 1).Select(item => item.Name).ToArray();
            }
        }
    }
}

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ToolBarButton
{
    /// <summary>
    /// ViewModel of one tool bar button.
    /// </summary>
    public class ToolBarButtonViewModel : BaseViewModel
    {
        private bool _isActive;
        private bool _isEnabled;
        private Brush _background;

        /// <summary>
        /// Button text.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Pack path of the button image, null for ToolbarButtonImage.None.
        /// </summary>
        public string Image { get; private set; }

        /// <summary>
        /// Command which is executed when the button is pressed.
        /// </summary>
        public ICommand Command { get; private set; }

        /// <summary>
        /// Side of the tool bar the button is placed on.
        /// </summary>
        public Dock Dock { get; private set; }

        /// <summary>
        /// A null command leaves the button disabled.
        /// </summary>
        public ToolBarButtonViewModel(string text, ICommand command, ToolbarButtonImage imageType, Dock dock = Dock.Left)
        {
            Text = text;
            Command = command;
            Dock = dock;
            Image = imageType == ToolbarButtonImage.None ? null : string.Format("/CPA4;component/Presentation/Icons/{0}.png", imageType);
            _isEnabled = command != null;
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(() => IsActive);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        /// <summary>
        /// A null brush keeps the default background.
        /// </summary>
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

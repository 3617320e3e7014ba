/*
 * Describes one toolbar button for binding. The constructor maps the image enum to a pack URI
 * path, stores text and command, and enables the button only when a command is supplied. IsActive
 * and IsEnabled raise change notifications through BaseViewModel. The visibility and brush
 * properties are computed on each read from Text, Image and the enabled flag.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace QuavoVik.Update.Presentation.ToolBarButton
{
    /// <summary>
    /// ViewModel of one tool bar button.
    /// </summary>
    public class ToolBarButtonViewModel : BaseViewModel
    {
        private const string ImageLoad = "/CPA4.Update;component/Presentation/Icons/LoadIcon.png";
        private const string ImageReport = "/CPA4.Update;component/Presentation/Icons/ReportIcon.png";
        private const string ImageHelp = "/CPA4.Update;component/Presentation/Icons/HelpIcon.png";

        /// <summary>
        /// Tool tip text.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Relative path to button image.
        /// </summary>
        public string Image { get; private set; }

        /// <summary>
        /// Command which is executed when the button is pressed.
        /// </summary>
        public ICommand Command { get; private set; }


        public ToolBarButtonViewModel(string text, ICommand command, ToolbarButtonImage imageType)
        {
            Text = text;
            Command = command;

            // Only Load, Report and Help map to an image, and each constant is non-empty. Any
            // other value, including an integer cast to the enum, throws
            // InvalidEnumArgumentException, so a constructed button always has an image path.
            switch (imageType)
            {
                case ToolbarButtonImage.Load:
                    Image = ImageLoad;
                    break;
                case ToolbarButtonImage.Report:
                    Image = ImageReport;
                    break;
                case ToolbarButtonImage.Help:
                    Image = ImageHelp;
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }

            // This sets the field rather than the property, so no notification is raised during
            // construction. A null command gives a disabled button with gray text.
            _isEnabled = (command != null);
        }

        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                // Notification is raised on every set, even when the value is unchanged.
                OnPropertyChanged(() => IsActive);
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
                // TextBrush is computed from _isEnabled, so it is announced here as well. Without
                // this, bound text would keep its old color after the enabled state changes.
                OnPropertyChanged(() => TextBrush);
            }
        }

        /// <summary>
        /// Gets the visibility of the image.
        /// </summary>
        public Visibility ImageVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(Image))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the visibility of the text.
        /// </summary>
        public Visibility TextVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(Text))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the brush which is used for the text.
        /// </summary>
        public Brush TextBrush
        {
            get
            {
                // Disabled buttons use the system gray text brush and enabled ones use the normal
                // control text brush. Both are read live from SystemColors.
                if (!_isEnabled)
                    return System.Windows.SystemColors.GrayTextBrush;

                return System.Windows.SystemColors.ControlTextBrush;
            }
        }
    }
}

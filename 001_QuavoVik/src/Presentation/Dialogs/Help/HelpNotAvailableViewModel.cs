namespace QuavoVik.Presentation.Dialogs.Help
{
    using System.Drawing;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using QuavoVik.Presentation.Helpers;
    using QuavoVik.Data;

    /// <summary>
    /// View model for the help not available masks
    /// </summary>
    internal class HelpNotAvailableViewModel : DialogViewModel
    {
        /// <summary>
        /// the command for updating the manual
        /// </summary>
        private ICommand _updateCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpNotAvailableViewModel"/> class
        /// </summary>
        public HelpNotAvailableViewModel()
            : base("CPA Manual")
        {
        }

        /// <summary>
        /// Gets the exclamation image.
        /// </summary>
        public ImageSource ExclamationImage
        {
            get
            {
                // Creates a new bitmap from the system exclamation icon on every read.
                return Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Exclamation.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// Gets the update command.
        /// </summary>
        /// <value>
        /// The update command.
        /// </value>
        public ICommand UpdateCommand
        {
            get
            {
                if (_updateCommand == null)
                {
                    _updateCommand = new BaseCommand(Update);
                }

                return _updateCommand;
            }
        }

        /// <summary>
        /// Updates the specified arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void Update(object args)
        {
            // The manual dialog is shown before the check, so help availability is re-checked
            // after the user has had the chance to install the manual.
            DialogFactory.Instance.Show(DialogType.Manual, null, null);
            if (WebHelp.IsHelpAvailable())
            {
                // Stays open when the help is still unavailable, so the user can try again.
                Close(true);
            }
        }
    }
}

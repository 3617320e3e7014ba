namespace QuavoVik.Presentation.Dialogs.ParameterFeatures
{
    using System.Windows.Input;
    using QuavoVik.Communication.Diagnostic;
    using QuavoVik.Communication.Interface;
    using QuavoVik.Data;
    using QuavoVik.Presentation.Helpers;

    /// <summary>
    /// Parameter Features
    /// </summary>
    internal class ParameterFeaturesViewModel : DialogViewModel
    {
        /// <summary>
        /// the communication device
        /// </summary>
        private readonly IDevice _device;

        /// <summary>
        /// the parameter settings
        /// </summary>
        private readonly ParameterSettings _settings;

        /// <summary>
        /// the export parameters command
        /// </summary>
        private ICommand _exportParametersCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterFeaturesViewModel"/> class
        /// </summary>
        /// <param name="device">the communication device</param>
        public ParameterFeaturesViewModel(IDevice device)
            : base("Parameter Features")
        {
            // The device is kept only to pass to the export; settings are taken from the shared
            // application config, so changes here alter the global settings object directly.
            _device = device;
            _settings = ApplicationConfig.Instance.Parameters;

            // Adds the toolbar button that opens the help on the parameter features topic.
            AddHelpToolBarButton(HelpTopic.ParameterFeatures);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [highlight non volatile]
        /// </summary>
        public bool HighlightNonVolatile
        {
            get
            {
                return _settings.HighlightNonVolatile;
            }

            set
            {
                // Written straight to the shared settings before notifying, so the binding reads
                // back the stored value.
                _settings.HighlightNonVolatile = value;
                OnPropertyChanged(() => HighlightNonVolatile);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [autosave]
        /// </summary>
        public bool Autosave
        {
            get
            {
                return _settings.Autosave;
            }

            set
            {
                _settings.Autosave = value;
                OnPropertyChanged(() => Autosave);
            }
        }

        /// <summary>
        /// Gets the export parameters command.
        /// </summary>
        public ICommand ExportParametersCommand
        {
            get
            {
                if (_exportParametersCommand == null)
                {
                    // Created once on first access and reused; it can always execute.
                    _exportParametersCommand = new BaseCommand(
                        action => { ExportParameters(); },
                        canExecute => { return true; });
                }

                return _exportParametersCommand;
            }
        }

        /// <summary>
        /// Exports the parameters
        /// </summary>
        private void ExportParameters()
        {
            // The wait cursor is shown only while the export runs synchronously on this thread.
            RequestWaitCursor.Invoke(true);
            ParameterInformationService.Export(_device, ParameterInformationType.Full);
            // Always reached: the export shows its own errors and does not throw.
            RequestWaitCursor.Invoke(false);
        }
    }
}

namespace QuavoVik.Data
{
    /// <summary>
    /// Lazy singleton without locking; the first call from two threads at once could create two
    /// instances.
    /// </summary>
    internal class ApplicationConfig
    {
        private static ApplicationConfig _instance;

        /// <summary>
        /// Gets or sets the chart settings.
        /// </summary>
        /// <value>The settings.</value>
        public ChartSettings Chart { get; private set; }

        /// <summary>
        /// Gets or sets the file dialog settings.
        /// </summary>
        /// <value>The file dialog.</value>
        public FileDialogSettings FileDialog { get; private set; }

        /// <summary>
        /// Gets or sets the line color settings.
        /// </summary>
        /// <value>The line colors.</value>
        public LineColorSettings LineColors { get; private set; }

        /// <summary>
        /// Gets the parameter settings.
        /// </summary>
        public ParameterSettings Parameters { get; private set; }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ApplicationConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApplicationConfig();
                }

                return _instance;
            }
        }

        /// <summary>
        ///  Prevents a default instance of the <see cref="ApplicationConfig"/> class from being created.
        /// </summary>
        private ApplicationConfig()
        {
            Chart = new ChartSettings();
            FileDialog = new FileDialogSettings();
            LineColors = new LineColorSettings();
            Parameters = new ParameterSettings();
        }
    }
}

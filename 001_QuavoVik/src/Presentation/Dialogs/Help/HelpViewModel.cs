namespace QuavoVik.Presentation.Dialogs.Help
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using QuavoVik.Data;

    /// <summary>
    /// the view model for the help
    /// </summary>
    internal class HelpViewModel : DialogViewModel
    {
        /// <summary>
        /// the server for providing the user help files
        /// </summary>
        private HttpServer _httpServer;

        /// <summary>
        /// the window position of the last window
        /// </summary>
        private static DialogWindowPosition _windowPosition;

        /// <summary>
        /// The request navigate callback
        /// </summary>
        public Action<string> RequestNavigate;

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpViewModel"/> class
        /// </summary>
        public HelpViewModel()
            : base("CPA Help")
        {
            // The help window may be resized but not below 1024x768.
            CanResize = true;
            MinWidth = 1024;
            MinHeight = 768;
        }

        /// <summary>
        /// Navigates to the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        public void Navigate(string source)
        {
            // The server is started lazily on the first navigation and reused by later ones.
            if (_httpServer == null)
            {
                _httpServer = new HttpServer();
                _httpServer.Init();

                // GetContext blocks, so listening runs on a background thread that does not keep
                // the process alive.
                Thread thread = new Thread(_httpServer.Listen);
                thread.IsBackground = true;

                thread.Start();
            }

            // Source is appended to a base URL ending in '/', so it must be a path relative to the
            // help folder.
            source = _httpServer.BaseUrl + source;

            // Throws if the view has not yet assigned the callback.
            RequestNavigate(source);
        }

        /// <summary>
        /// before the dialog is closing
        /// </summary>
        /// <param name="args">the arguments</param>
        public override void OnClosing(CancelEventArgs args)
        {
            if (_httpServer != null)
            {
                // Stopping the listener makes the blocked GetContext throw, which ends the listen
                // loop.
                _httpServer.Stop();
            }

            _windowPosition = GetWindowPosition();
            base.OnClosing(args);
        }
    }
}

namespace QuavoVik.Presentation.Dialogs.Manual
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.IO;
    using System.ComponentModel;
    using C1.C1Zip;
    using QuavoVik.Data;

    /// <summary>
    /// Service for dealing with the manual
    /// </summary>
    internal class ManualService
    {
        /// <summary>
        /// URL to the manual download, the ManualUrl setting of the config file
        /// </summary>
        private static string Url
        {
            get { return ConfigurationManager.AppSettings["ManualUrl"]; }
        }

        /// <summary>
        /// Folder for the manual
        /// </summary>
        private const string PathHelp = "Help";

        /// <summary>
        /// File name with the version number
        /// </summary>
        private const string HelpVersion = "help_version.txt";

        /// <summary>
        /// the web client for downloading the update
        /// </summary>
        private readonly WebClient _client;

        /// <summary>
        /// the download progress of the manual has changed
        /// </summary>
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        /// <summary>
        /// the manual download has ended and the manual is installed, or the download or the
        /// extraction failed and the arguments (AsyncCompletedEventArgs) hold its Error
        /// </summary>
        public event EventHandler<EventArgs> DownloadCompleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualService"/> class
        /// </summary>
        public ManualService()
        {
            // One client serves every download of this service; its events are forwarded to this
            // service's own events.
            _client = new WebClient();
            _client.DownloadProgressChanged += OnProgressChanged;
            _client.DownloadFileCompleted += OnCompleted;

            // The download link requires TLS12
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Downloads the latest manual asynchronous
        /// </summary>
        public void DownloadLatestManualAsync()
        {
            // A blocking HEAD request is made first so the file is saved under the server's name;
            // this can throw a WebException when offline.
            string fileName = GetFileNameFromWebServer();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

            // The local path is passed as user state so the completion handler knows which archive
            // to extract.
            _client.DownloadFileAsync(new Uri(Url), path, path);
        }

        /// <summary>
        /// Called when [progress changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DownloadProgressChangedEventArgs"/> instance containing the event data.</param>
        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged.Invoke(this, args);
            }
        }

        /// <summary>
        /// Called when [completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="AsyncCompletedEventArgs"/> instance containing the event data.</param>
        private void OnCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // A cancelled download is neither extracted nor reported as completed. A failed
            // download is not extracted; the handlers find its error, or that of a corrupt
            // archive, in the arguments.
            if (!args.Cancelled)
            {
                string path = (string)args.UserState;
                Exception error = args.Error;
                // Extraction runs before the completion event, so the handlers see the new manual
                // already installed.
                if (error == null)
                {
                    try
                    {
                        Extract(path);
                    }
                    catch (Exception exception)
                    {
                        error = exception;
                    }
                }

                EventHandler<EventArgs> handler = DownloadCompleted;

                if (handler != null)
                {
                    handler.Invoke(this, new AsyncCompletedEventArgs(error, false, path));
                }
            }
        }

        /// <summary>
        /// calls the API to cancel the WebClient operation
        /// </summary>
        public void Cancel()
        {
            if (_client != null)
            {
                _client.CancelAsync();
            }
        }

        /// <summary>
        /// Gets the file name from web server.
        /// </summary>
        /// <returns>the name of the file</returns>
        public string GetFileNameFromWebServer()
        {
            string filename = string.Empty;
            WebRequest req = WebRequest.Create(Url);
            req.Method = "HEAD";

            using (WebResponse resp = req.GetResponse())
            {
                if (!string.IsNullOrEmpty(resp.Headers["Content-Disposition"]))
                {
                    // Takes everything after "filename=" and strips the quotes. If the marker is
                    // missing, IndexOf returns -1 and the +9 starts the substring at index 8.
                    filename = resp.Headers["Content-Disposition"].Substring(resp.Headers["Content-Disposition"].IndexOf("filename=") + 9).Replace("\"", string.Empty);
                }
                else
                {
                    // Without Content-Disposition the last segment of the final URL, after
                    // redirects, is used.
                    filename = resp.ResponseUri.Segments.LastOrDefault();
                }
            }

            // GetFileName drops any directory parts the server sent, so the download stays in the
            // base directory.
            return filename == null ? null : Path.GetFileName(filename);
        }

        /// <summary>
        /// Extracts the specified zip file path.
        /// </summary>
        /// <param name="zipFilePath">The zip file path.</param>
        public void Extract(string zipFilePath)
        {
            string helpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PathHelp);

            var file = new C1ZipFile(zipFilePath)
            {
                OverwriteReadOnly = true
            };

            // every entry has to stay inside the help folder
            string rootPath = Path.GetFullPath(helpFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

            // Every entry is checked before anything is deleted, so a rejected archive leaves the
            // installed manual untouched.
            foreach (C1ZipEntry entry in file.Entries)
            {
                string entryPath = Path.GetFullPath(Path.Combine(helpFolder, entry.FileName));

                if (!entryPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException(string.Format("Invalid entry '{0}' in manual archive", entry.FileName));
                }
            }

            // remove the old manual
            if (Directory.Exists(helpFolder))
            {
                // The whole help folder, including the version file, is replaced rather than
                // merged.
                Directory.Delete(helpFolder, true);
            }

            file.Entries.ExtractFolder(helpFolder);

            // Must run after extraction, because it reads the new help folder.
            UpdateParameterDescriptions();

            // save the version
            Version version = GetVersion(Path.GetFileNameWithoutExtension(zipFilePath));

            if (version != null)
            {
                // Written as e.g. "v4-19" so that GetVersion can parse it back through the dash
                // form.
                string versionString = string.Format("v{0}-{1}", version.Major, version.Minor);
                File.WriteAllText(GetHelpVersionFilePath(), versionString);
            }
        }

        /// <summary>
        /// Updates the parameter descriptions.
        /// </summary>
        private void UpdateParameterDescriptions()
        {
            string executablePath = AppDomain.CurrentDomain.BaseDirectory;
            ParameterDescriptionPersistence.UpdateSettings(Path.Combine(executablePath, PathHelp), executablePath);
        }

        /// <summary>
        /// Gets the version.  Expected as v4-13 or v4-15 or v419 or v431
        /// </summary>
        /// <param name="versionString">The version string.</param>
        /// <returns>the version</returns>
        public Version GetVersion(string versionString)
        {
            Version version = null;

            try
            {
                // Uses the last 'v', so a name like "manual_v4-13" yields "4-13".
                int lastIndx = versionString.LastIndexOf('v');

                if (lastIndx >= 0)
                {
                    // remove the characters before the last 'v'
                    versionString = versionString.Substring(lastIndx + 1);

                    string[] split = versionString.Split('-');

                    // "4-13" gives 4.13. Only the first two dash parts are used and any further
                    // ones are ignored.
                    if (split.Length > 1)
                    {
                        int major = int.Parse(split[0]);
                        int minor = int.Parse(split[1]);
                        version = new Version(major, minor);
                    }
                    else
                    {
                        // some versions for first releases were only created by the digits of the version without a separator
                        int version419 = int.Parse(versionString);
                        // The form without a separator has a one-digit major and a two-digit
                        // minor, e.g. "419" gives 4.19 and "431" gives 4.31.
                        int major = version419 / 100;
                        int minor = version419 % 100;
                        version = new Version(major, minor);
                    }
                }
            }
            catch (FormatException)
            {
                // invalid version => return null
            }

            // A null result means no 'v' was present or the digits were not numeric. A value too
            // large for int raises OverflowException, which is not caught here.
            return version;
        }

        /// <summary>
        /// Gets the installed version
        /// </summary>
        /// <returns>the installed version</returns>
        public Version GetInstalledVersion()
        {
            Version version = null;

            string versionFile = GetHelpVersionFilePath();

            if (File.Exists(versionFile))
            {
                string versionString = File.ReadAllText(versionFile);
                version = GetVersion(versionString);
            }

            return version;
        }

        /// <summary>
        /// Gets the help version file path.
        /// </summary>
        /// <returns>the help version file path</returns>
        private string GetHelpVersionFilePath()
        {
            return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PathHelp), HelpVersion);
        }
    }
}

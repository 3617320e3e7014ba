/*
 * Shows a loading animation while a background worker unpacks a bundled archive into a versioned
 * temp folder and then starts the packaged program from there. The constructor attaches the work
 * and completion handlers and starts the worker at once, so extraction runs off the UI thread.
 * When needed, the work handler extracts the archive and lowers the integrity level of the help
 * files before launching the program. Any exception it throws goes to the completion handler,
 * which reports it and then shuts the launcher down in every case.
 */
namespace Launcher.Loading
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Windows;
    using Zip;
    using Image = System.Drawing.Image;

    public partial class LoadingView
    {
        private readonly BackgroundWorker _backgroundWorker;
        private readonly IZipFileService _zipFileService;
        private const string TargetDirectory = @"C:\Temp";

        public LoadingView()
        {
            InitializeComponent();
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += BackgroundWorker_OnCopy;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_OnCopyCompleted;
            MessageBlock.Text = "Copying data...";
            _zipFileService = new ZipFileService();
            _backgroundWorker.RunWorkerAsync();
        }

        private void BackgroundWorker_OnCopy(object sender, DoWorkEventArgs args)
        {
            var directoryPath = GetTargetDirectory();

            // Extraction is skipped only when a process with that name is already running and the
            // executable already exists in the folder; otherwise the archive is unpacked again
            // over any earlier files.
            if (Process.GetProcessesByName("CPA4").Length == 0 || !File.Exists(Path.Combine(directoryPath, "CPA4.exe")))
            {
                var zipFilePath = AppDomain.CurrentDomain.BaseDirectory;
                zipFilePath = Path.Combine(zipFilePath, "CPA.zip");

                _zipFileService.Extract(zipFilePath, directoryPath);
                SetHelpFileAttributes(directoryPath);
            }
            // This runs on both paths, so the program is started even when an instance is already
            // running.
            Process.Start(Path.Combine(directoryPath, "CPA4.exe"));
        }

        private string GetTargetDirectory()
        {
            var executingAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var versionNumber = $"{executingAssemblyVersion.Major}.{executingAssemblyVersion.Minor}.{executingAssemblyVersion.Build}";
            var targetDirectory = Path.Combine(Path.GetTempPath(), "Northwind_" + versionNumber);

            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }
            return targetDirectory;
        }

        private void BackgroundWorker_OnCopyCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Exceptions from the work handler, including a failed post-extraction check, arrive
            // here as args.Error rather than being thrown.
            if (args.Error != null)
            {
                ShowExceptionMessage(args.Error);
            }
            Application.Current.Shutdown();
        }

        private void LoadingView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The missing-resource case is guarded by the null check, so the animation is simply
            // not shown.
            var stream = Application.GetResourceStream(new Uri("/Launcher;component/Icons/Loading.gif", UriKind.Relative));
            if (stream != null)
            {
                PictureBoxLoading.Image = Image.FromStream(stream.Stream);
            }
        }

        private void ShowExceptionMessage(Exception ex)
        {
            MessageBox.Show($"An internal error has occured:{Environment.NewLine}{ex.Message}", "Launcher", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Sets the file attributes for the help files (html files and contents of the halp folder)
        /// </summary>
        private void SetHelpFileAttributes(string directory)
        {
            var helpDirectoryPath = Path.Combine(directory, "Help");
            SetHelpFileAttributes(helpDirectoryPath, "*.*");
            SetHelpFileAttributes(directory, "*.htm");
        }

        private void SetHelpFileAttributes(string directory, string wildcard)
        {
            string filePattern = Path.Combine(directory, wildcard);
            // Quotes are removed from the path and the whole pattern is wrapped in one pair, so a
            // folder with spaces reaches icacls as one argument.
            string arguments = string.Format("\"{0}\" /setintegritylevel Low", filePattern.Replace("\"", string.Empty));

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "icacls.exe",
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // Returns as soon as icacls has started, without waiting for it or reading its exit
            // code.
            Process.Start(startInfo);
        }
    }
}

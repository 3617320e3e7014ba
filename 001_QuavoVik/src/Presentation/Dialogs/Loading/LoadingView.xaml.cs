/*
 * Window shown while a background worker connects to the device. The worker is started from the
 * constructor, and its result is reported through the callback as true or false. On an error, the
 * device is disconnected first. When the window loads, it shows a loading GIF from the application
 * resources as a System.Drawing image. When it closes, it empties its grid and disposes the
 * WindowsFormsHost.
 */
using System;
using System.ComponentModel;
using System.Windows;
using QuavoVik.Communication.Interface;

namespace QuavoVik.Presentation.Dialogs.Loading
{
    /// <summary>
    /// Interaction logic for LoadingView.xaml
    /// </summary>
    public partial class LoadingView : Window
    {
        private readonly IDevice _device;
        /// <summary>
        /// Receives true when Connect returned normally and false when it threw.
        /// </summary>
        private readonly Action<bool> _connectedAction;
        private readonly BackgroundWorker _backgroundWorker;

        public LoadingView(IDevice device, Action<bool> connectedAction)
        {
            InitializeComponent();

            _device = device;
            _connectedAction = connectedAction;

            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += BackgroundWorker_OnConnect;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_OnConnectCompleted;

            MessageBlock.Text = "Loading...";

            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Any exception thrown by Connect is caught by BackgroundWorker and reaches the completion
        /// handler as args.Error.
        /// </summary>
        void BackgroundWorker_OnConnect(object sender, DoWorkEventArgs args)
        {
            _device.Connect(true);
        }

        void BackgroundWorker_OnConnectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Any error, whatever its type, leads to Disconnect and then a false callback, in that
            // order.
            if (args.Error is object)
            {
                _device.Disconnect();
                _connectedAction.Invoke(false);
            }
            else
            {
                _connectedAction.Invoke(true);
            }
        }

        private void LoadingView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loads the GIF as a pack resource from the application assembly.
            var resource = Application.GetResourceStream(new Uri("/CPA4;component/Presentation/Icons/Loading.gif", UriKind.Relative));

            // The null check skips the image when no resource stream is returned.
            if (resource is object)
            {
                PictureBoxLoading.Image = System.Drawing.Image.FromStream(resource.Stream);
            }
        }

        private void LoadingView_OnClosed(object sender, EventArgs e)
        {
            // The host is removed from the visual tree before it is disposed.
            Grid.Children.Clear();
            WindowsFormsHost.Dispose();
        }


    }
}

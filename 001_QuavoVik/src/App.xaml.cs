using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using QuavoVik.Business;
using QuavoVik.Business.ValveData;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;
using QuavoVik.Presentation;
using QuavoVik.Presentation.Dialogs;
using QuavoVik.Presentation.Dialogs.Loading;
using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik
{
    /// <summary>
    /// Program start: reads the settings, connects the first attached valve and shows the main
    /// window, online or, when the user gives up connecting, offline. Writes the settings at exit.
    /// </summary>
    public partial class App : Application
    {
        private ErrorHandlingDevice _device;
        private MainWindow _mainWindow;
        private MainWindowViewModel _mainWindowViewModel;

        protected override void OnStartup(StartupEventArgs args)
        {
            base.OnStartup(args);
            // Windows close and open again on a restart, so only closing the main window ends the
            // program.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            LanguageHelper.CheckInputLanguage();
            ApplicationConfigPersistence.ReadSettings();
            ParameterNamesPersistence.ReadSettings();
            ParameterDescriptionPersistence.ReadSettings();

            Start(DeviceFactory.CreateInstance(DeviceFactory.AnyDevice() ?? DeviceInfo.Default));
        }

        protected override void OnExit(ExitEventArgs args)
        {
            CloseDevice();
            ApplicationConfigPersistence.WriteSettings();
            ParameterNamesPersistence.WriteSettings();
            base.OnExit(args);
        }

        /// <summary>
        /// Reconnects the device while the update thread keeps running, e.g. for a running sequence
        /// after a communication error.
        /// </summary>
        public void ConnectToDevice(bool readParameters)
        {
            _device.Connect(readParameters);
        }

        /// <summary>
        /// Closes all windows and starts again with the given valve. Throws, leaving everything
        /// open, when the valve is not attached.
        /// </summary>
        public void Restart(DeviceInfo deviceInfo)
        {
            IDevice device = DeviceFactory.CreateInstance(deviceInfo);

            _mainWindow.Closed -= MainWindow_OnClosed;
            // Latest first, so dialogs close before the windows that own them.
            foreach (Window window in Windows.Cast<Window>().Reverse().ToArray())
            {
                window.Close();
            }
            CloseDevice();

            Start(device);
        }

        public void DisplayException(Exception exception)
        {
            MessageBox.Show(exception.Message, "CPA", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The error handling device captures the dispatcher of this (the UI) thread.
        /// </summary>
        private void Start(IDevice device)
        {
            _device = new ErrorHandlingDevice(device);

            LoadingView loadingView = null;
            loadingView = new LoadingView(_device, isConnected =>
            {
                loadingView.Close();
                if (!isConnected)
                {
                    // Retries until connected or started offline.
                    DialogFactory.Instance.Show(DialogType.Connect, _device, null);
                }
                ShowMainWindow();
            });
            loadingView.Show();
        }

        private void ShowMainWindow()
        {
            IDataManager dataManager = null;
            if (_device.IsConnected())
            {
                _device.Start();
                dataManager = _device.DataManager;
            }

            _mainWindowViewModel = new MainWindowViewModel(_device, dataManager);
            _mainWindow = new MainWindow { DataContext = _mainWindowViewModel };
            _mainWindow.Closing += MainWindow_OnClosing;
            _mainWindow.Closed += MainWindow_OnClosed;
            MainWindow = _mainWindow;
            _mainWindow.Show();
        }

        private void CloseDevice()
        {
            if (_mainWindowViewModel != null)
            {
                _mainWindowViewModel.Dispose();
                _mainWindowViewModel = null;
            }

            if (_device != null && _device.IsConnected())
            {
                _device.Disconnect();
            }
        }

        private void MainWindow_OnClosing(object sender, CancelEventArgs args)
        {
            _mainWindowViewModel.OnClosing();
        }

        private void MainWindow_OnClosed(object sender, EventArgs args)
        {
            Shutdown();
        }
    }
}

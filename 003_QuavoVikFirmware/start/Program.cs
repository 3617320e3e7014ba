/*
 * Entry point of the firmware loader. It binds a FirmwareLoaderView to a FirmwareLoaderViewModel
 * built for the device from DeviceFactory. It then hosts the view in a 480-wide window that sizes
 * its height to the content and runs the WPF application on it.
 */
using System;
using System.Windows;
using QuavoVik.Communication.Interface;
using QuavoVik.Firmware.Business;
using QuavoVik.Firmware.Presentation;

namespace QuavoVik.FirmwareLoader
{
    /// <summary>
    /// Start of the firmware loader: one window hosting FirmwareLoaderView on the default device.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF needs the UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var view = new FirmwareLoaderView();
            view.DataContext = new FirmwareLoaderViewModel(DeviceFactory.CreateInstance(), new FirmwareLoaderConfig());

            var window = new Window();
            window.Title = "USB Firmware Loader";
            window.Width = 480;
            window.SizeToContent = SizeToContent.Height;
            window.Content = view;

            new Application().Run(window);
        }
    }
}

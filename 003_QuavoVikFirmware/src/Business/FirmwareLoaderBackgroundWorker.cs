/*
 * Runs a firmware update on a BackgroundWorker thread. StartUpdate packs its arguments into
 * FirmwareLoaderSettings for the DoWork handler. The handler first loads and validates the image
 * through a helper chosen by file extension and target. It then finds and opens a USB device,
 * downloads the image, and polls progress. After a restart it watches the device through the
 * communication layer until the update state reports it ready. The shared _deviceInfo identifies
 * the device across reconnects, and the finally block always unloads the image and closes the
 * device handle.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Prinonex.TUSBBootloader;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;

namespace QuavoVik.Firmware.Business
{
	public class FirmwareLoaderBackgroundWorker : BackgroundWorker
	{
		private const int EnumerationWaitTime = 500;
		private const int MaxEnumerationTime = 20 * 1000;
		private const int DownloadProgressDisplayTime = 500;
		/// <summary>
		/// Devices at this revision or above are matched by USB serial number. Older devices are
		/// accepted only when exactly one is enumerated.
		/// </summary>
		private const UInt16 BcdDeviceNewFirmware = 0x300;

		private readonly FirmwareHelperFactory _firmwareHelperFactory;
		/// <summary>
		/// Reconnect looks for this device by its serial number, and replaces it when it falls back
		/// to any device.
		/// </summary>
		private DeviceInfo _deviceInfo;

		public FirmwareLoaderBackgroundWorker(IDevice device)
		{
			_deviceInfo = device.GetDeviceInfo();
			_firmwareHelperFactory = new FirmwareHelperFactory();
			WorkerReportsProgress = true;
			WorkerSupportsCancellation = true;
			DoWork += BackgroundWorker_OnDoWork;
		}

		private void BackgroundWorker_OnDoWork(object sender, DoWorkEventArgs args)
		{
			var settings = (FirmwareLoaderSettings) args.Argument;

			try
			{
				// The image is validated before the device is touched, so a bad file fails without
				// resetting anything.
				byte[] firmwareBuffer = LoadFirmwareImage(settings.ImageFilePath, settings.Target);

				if (settings.Target == (int)Target.ValvePic)
				{
					// Only the valve PIC target is reset, and enumeration then looks for the
					// bootloader VID/PID rather than the application VID/PID.
					SendResetCommand(settings.SerialNumber);
				}

				ReportProgress(-1, "Enumerating devices, this may take some time to complete...");
				EnumerateDevices(settings.Target, settings.SerialNumber);

				ReportProgress(0, "Start updating the device...");
				BeginDownload(firmwareBuffer, settings.Target);
				DisplayDownloadProgress();

				RestartDevice(settings.Target);
				if (settings.Target != (int)Target.ValvePic)
				{
					CheckUpdateFirmwareState();
				}

				// Only the Interface target waits for readiness with no time limit.
				bool hasTimeout = settings.Target != (int)Target.Interface;
				WaitForDeviceReady(hasTimeout);

				ReportProgress(0, "Firmware update successfully finished.");
			}
			catch (DllVersionMismatchException versionMismatchException)
			{
				throw new FirmwareLoaderException("Version mismatch", versionMismatchException);
			}
			catch (DllFunctionDelegateException loadLibraryException)
			{
				throw new FirmwareLoaderException("DLL loading failure", loadLibraryException);
			}
			finally
			{
				// Unload errors are swallowed so the Close below still runs, even though
				// RestartDevice may already have unloaded the image.
				try
				{
					TBL_FirmwareUpdate.UnloadFirmwareImage();
				}
				catch
				{
				}

				TBL_Device.Close();
			}
		}

		/// <summary>
		/// With an empty serial number, the reset goes to any device with the application VID/PID;
		/// otherwise it goes to the matching instance. A "device is restarting" status counts as
		/// success, two other statuses become readable messages, and the rest are rethrown.
		/// </summary>
		private void SendResetCommand(string serialNumber)
		{
			try
			{
				if (string.IsNullOrEmpty(serialNumber))
				{
					TBL_Device.SendResetCmdToUsbDevice(Properties.Settings.Default.ApplicationVid, Properties.Settings.Default.ApplicationPid, 0);
				}
				else
				{
					TBL_Device.SendResetCmdToUsbDeviceInst(Properties.Settings.Default.ApplicationVid, Properties.Settings.Default.ApplicationPid, serialNumber, 0);
				}
			}
			catch (TBL_ApiException tblApiException)
			{
				if (tblApiException.ErrorCode == TBL_Status.TBL_STATUS_DEVICE_IS_RESTARTING)
				{
					return;
				}

				if (tblApiException.ErrorCode == TBL_Status.TBL_STATUS_NOT_POSSIBLE)
				{
					throw new FirmwareLoaderException("Too many devices are connected. Please connect exactly one device and try again.");
				}

				if (tblApiException.ErrorCode == TBL_Status.TBL_STATUS_NO_SUCH_DEVICE)
				{
					throw new FirmwareLoaderException("No USB Device found with serial number '" + serialNumber + "'");
				}

				throw;
			}
		}

		/// <summary>
		/// Re-enumerates every 500 ms for up to 20 s and tries to open each device until one is
		/// accepted. The accepted device stays open for the download. With no serial number, the
		/// first device that opens is accepted.
		/// </summary>
		private void EnumerateDevices(int target, string serialNumber)
		{
			UInt16 vid, pid;
			bool count1DeviceOpen = false;
			bool timeout = false;

			if (target == (int)Target.ValvePic)
			{
				vid = Properties.Settings.Default.BootloaderVid;
				pid = Properties.Settings.Default.BootloaderPid;
			}
			else
			{
				vid = Properties.Settings.Default.ApplicationVid;
				pid = Properties.Settings.Default.ApplicationPid;
			}

			var timer = new Stopwatch();
			timer.Start();

			var enumerator = new TBL_Enumerator();
			while (!count1DeviceOpen && !timeout)
			{
				// The sleep comes before the first enumeration, which gives a device time to
				// reappear after a reset.
				Thread.Sleep(EnumerationWaitTime);

				enumerator.EnumerateHidDevice(vid, pid);
				for (uint enumeratorIndex = 0; enumeratorIndex < enumerator.DeviceCount && !count1DeviceOpen; enumeratorIndex++)
				{
					try
					{
						TBL_Device.Open(enumeratorIndex);

						if (string.IsNullOrEmpty(serialNumber))
						{
							count1DeviceOpen = true;
						}
						else if (TBL_Device.GetDeviceInfoInteger(TBL_InfoType.TBL_DEVINFO_INT_DEVREV) >= BcdDeviceNewFirmware)
						{
							if (TBL_Device.GetDeviceInfoString(TBL_InfoType.TBL_DEVINFO_STRING_USB_SERIAL) == serialNumber)
							{
								count1DeviceOpen = true;
							}
						}
						else
						{
							count1DeviceOpen = enumerator.DeviceCount == 1;
						}

						// A rejected device is closed so the next index can be opened.
						if (!count1DeviceOpen)
						{
							TBL_Device.Close();
						}
					}
					catch
					{
						TBL_Device.Close();
					}
				}

				// The timeout is checked only after a full pass over the enumerated devices.
				timeout = timer.ElapsedMilliseconds >= MaxEnumerationTime;
			}

			if (!count1DeviceOpen)
			{
				throw new FirmwareLoaderException("Could not find any device to update. Please connect a device and try again.");
			}
		}

		/// <summary>
		/// Every TBL API failure here becomes one generic message, and the original status is
		/// dropped.
		/// </summary>
		private void BeginDownload(byte[] firmwareBuffer, int target)
		{
			try
			{
				TBL_FirmwareUpdate.LoadFirmwareImageFromBuffer(firmwareBuffer, 0);
				TBL_FirmwareUpdate.StartDownloadEx((uint) target, 0);
			}
			catch (TBL_ApiException)
			{
				throw new FirmwareLoaderException("Failed to download firmware image.");
			}
		}

		private byte[] LoadFirmwareImage(string imageFilePath, int target)
		{
			string extension = Path.GetExtension(imageFilePath);
			FirmwareHelper firmwareHelper = _firmwareHelperFactory.CreateFirmwareHelper(extension, target);

			// Ok falls through the switch to GetBinary, which returns the bytes that are sent to
			// the device.
			switch (firmwareHelper.IsBinImageValid(imageFilePath))
			{
				case FirmwareCheckResult.FileOpenError:
					throw new FirmwareLoaderException("Failed to load firmware image '" + imageFilePath + "'");
				case FirmwareCheckResult.InvalidImageError:
					throw new FirmwareLoaderException("Firmware image not valid");
			}

			return firmwareHelper.GetBinary(imageFilePath);
		}

		private void DisplayDownloadProgress()
		{
			uint numBytesDownloaded = 0;
			uint numBytesTotal = 0;

			TBL_DownloadState state;

			do
			{
				Thread.Sleep(DownloadProgressDisplayTime);
				state = TBL_FirmwareUpdate.GetDownloadStatus(out numBytesDownloaded, out numBytesTotal);
				if (state == TBL_DownloadState.DownloadStateFailed)
				{
					throw new FirmwareLoaderException("Download failed");
				}

				// The product is computed in uint before the division, so 30000 of 120000 bytes
				// gives 25.
				int percentage = (int) (numBytesDownloaded*100/numBytesTotal);
				string message = string.Format("{0} of {1} bytes downloaded...", numBytesDownloaded, numBytesTotal);

				ReportProgress(percentage, message);
			} while (state != TBL_DownloadState.DownloadStateFinished);
		}

		/// <summary>
		/// Only the valve PIC is rebooted into application run mode, followed by a fixed 8 s wait.
		/// The bootloader handle is closed for every target, so later steps talk through IDevice.
		/// </summary>
		private void RestartDevice(int target)
		{
			TBL_FirmwareUpdate.UnloadFirmwareImage();

			if (target == (int)Target.ValvePic)
			{
				TBL_Device.RebootDevice(TBL_Runmode.TBL_RUNMODE_APP, 0);

				ReportProgress(0, "Restarting...");

				// Wait a while to give the firmware time to update before proceeding.
				Thread.Sleep(8000);
			}

			TBL_Device.Close();
		}

		/// <summary>
		/// Watches the state value until it reaches 2 or more, or until the state type is NotSupported.
		/// A value of 0 after a 1 means the device restarted partway. A final value above 2 is a
		/// device error code.
		/// </summary>
		private void CheckUpdateFirmwareState()
		{
			// This flag is cleared when the device cannot report its update state, which ends the
			// loop without checking a final value.
			var doCheck = true;
			var disconnectOccurred = false;
			UpdateFirmwareState updateFirmwareState;
			IDevice device = Reconnect();
			var timeout = DateTime.Now.AddSeconds(20);

			do
			{
				updateFirmwareState = device != null ? device.GetUpdateFirmwareState() : UpdateFirmwareState.NoAnswer;

				switch (updateFirmwareState.Type)
				{
					case UpdateFirmwareStateType.NotSupported:
						doCheck = false;
						break;

					case UpdateFirmwareStateType.NoAnswer:
						// A failed reconnect is ignored here; the next poll reports NoAnswer
						// again.
						TryConnect(device);
						break;

					case UpdateFirmwareStateType.Valid:

						ReportProgress(-1, "Updating firmware...");
						// A value of 1 marks the update as running, so a later 0 is read as a
						// restart partway through.
						if (updateFirmwareState.Value == 1)
						{
							disconnectOccurred = true;
						}

						if (disconnectOccurred && updateFirmwareState.Value == 0)
						{
							device.Disconnect();
							throw new FirmwareLoaderException("Updating firmware failed - unexpected restart.");
						}

						break;
				}

				Thread.Sleep(1000);

				// The 20 s limit counts from after Reconnect succeeds and is checked after each 1
				// s pause.
				if (DateTime.Now > timeout)
				{
					device.Disconnect();
					throw new FirmwareLoaderException("Timeout while updating firmware.");
				}
			} while (updateFirmwareState.Value < 2 && doCheck);

			if (doCheck)
			{
				// For example, a final value of 5 gives the message "Error '5'" and an ErrorCode
				// of 5. A value of exactly 2 counts as success.
				if (updateFirmwareState.Value > 2)
				{
					device.Disconnect();
					throw new FirmwareLoaderException(string.Format("Updating firmware failed - Error '{0}'.", updateFirmwareState.Value), (int) updateFirmwareState.Value);
				}

				ReportProgress(-1, "Restarting...");
			}

			device.Disconnect();
		}

		/// <summary>
		/// Waits until the device reports NotSupported, or reports state 0, after the restart.
		/// </summary>
		private void WaitForDeviceReady(bool hasTimeout)
		{
			// This flag is set by a NotSupported answer or by state 0, and either one ends the
			// wait.
			var disconnectOccurred = false;
			IDevice device = Reconnect();
			var timeout = DateTime.Now.AddSeconds(20);
			UpdateFirmwareState updateFirmwareState;

			do
			{
				updateFirmwareState = device != null ? device.GetUpdateFirmwareState() : UpdateFirmwareState.NoAnswer;

				switch (updateFirmwareState.Type)
				{
					case UpdateFirmwareStateType.NoAnswer:
						TryConnect(device);
						break;

					case UpdateFirmwareStateType.NotSupported:
						disconnectOccurred = true;
						break;

					case UpdateFirmwareStateType.Valid:
						if (updateFirmwareState.Value == 0)
						{
							disconnectOccurred = true;
						}
						break;
				}

				Thread.Sleep(1000);

				// Without a timeout, the loop polls every second until one of those two answers
				// arrives.
				if (hasTimeout && DateTime.Now > timeout)
				{
					device.Disconnect();
					throw new FirmwareLoaderException("Timeout while restarting.");
				}
			} while (!disconnectOccurred);

			device.Disconnect();
		}

		/// <summary>
		/// Searches by serial number every 3 s for 20 s, and the pause follows even a successful
		/// attempt. It then makes one try with any device and throws if that fails too. If that try
		/// succeeds, _deviceInfo is replaced so that later reconnects search for that device.
		/// </summary>
		private IDevice Reconnect()
		{
			IDevice connectedDevice = null;

			var timeout = DateTime.Now.AddSeconds(20);

			do
			{
				DeviceInfo enumeratedDevice = DeviceFactory.FindDevice(_deviceInfo.SerialNumber);
				connectedDevice = TryConnect(enumeratedDevice);
				Thread.Sleep(3000);
			} while (connectedDevice == null && DateTime.Now < timeout);

			if (connectedDevice == null)
			{
				DeviceInfo device = DeviceFactory.AnyDevice();
				connectedDevice = TryConnect(device);

				if (connectedDevice == null)
				{
					throw new FirmwareLoaderException("Timeout while connecting to device.");
				}

				_deviceInfo = device;
			}
			return connectedDevice;
		}

		/// <summary>
		/// Returns null when the info is null or when creating or connecting the device throws.
		/// </summary>
		private IDevice TryConnect(DeviceInfo deviceInfo)
		{
			IDevice deviceOpen = null;
			try
			{
				if (deviceInfo != null)
				{
					deviceOpen = DeviceFactory.CreateInstance(deviceInfo);
					deviceOpen.Connect(false);
				}
			}
			catch
			{
				deviceOpen = null;
			}
			return deviceOpen;
		}

		private void TryConnect(IDevice device)
		{
			try
			{
				device.Connect(false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Picks the helper the same way LoadFirmwareImage does, but checks the raw file bytes
		/// without validating the image first.
		/// </summary>
		public bool IsControllerTypeCorrect(ushort controllerType, string imageFilePath, int target)
		{
			var firmwareFileContent = File.ReadAllBytes(imageFilePath);
			var fileInfo = new FileInfo(imageFilePath);

			FirmwareHelper firmwareHelper = _firmwareHelperFactory.CreateFirmwareHelper(fileInfo.Extension, target);
			return firmwareHelper.IsControllerTypeValid(firmwareFileContent, controllerType);
		}

		/// <summary>
		/// RunWorkerAsync throws InvalidOperationException if an update is already running.
		/// </summary>
		public void StartUpdate(string imageFilePath, int target, string serialNumber)
		{
			var settings = new FirmwareLoaderSettings();
			settings.ImageFilePath = imageFilePath;
			settings.Target = target;
			settings.SerialNumber = serialNumber;

			RunWorkerAsync(settings);
		}
	}
}

/*
 * ErrorCode is 1 unless a device error code is passed in. FirmwareLoaderSettings carries
 * StartUpdate's arguments to the worker's DoWork handler.
 */
using System;

namespace QuavoVik.Firmware.Business
{
	public class FirmwareLoaderException : Exception
	{
		public int ErrorCode { get; private set; }

		public FirmwareLoaderException(string message)
			: base(message)
		{
			ErrorCode = 1;
		}

		public FirmwareLoaderException(string message, Exception exception)
			: base(message, exception)
		{
			ErrorCode = 1;
		}

		public FirmwareLoaderException(string message, int errorCode)
			: base(message)
		{
			ErrorCode = errorCode;
		}
	}

	class FirmwareLoaderSettings
	{
		public string ImageFilePath { get; set; }
		public int Target { get; set; }
		public string SerialNumber { get; set; }

		public FirmwareLoaderSettings()
		{
			ImageFilePath = string.Empty;
			Target = 0;
			SerialNumber = string.Empty;
		}
	}
}

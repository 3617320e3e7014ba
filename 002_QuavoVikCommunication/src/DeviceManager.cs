using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Prinonex.TUSBBootloader;
using QuavoVik.Communication.Properties;

namespace QuavoVik.Communication
{
  public class DeviceManager
  {
    /// <summary>
    /// Devices reporting a BCD revision below this value are treated as old firmware without a
    /// readable serial number.
    /// </summary>
    public const ushort cBcdDeviceNewFirmware = 0x300; // FW >= V3.00

    readonly List<DeviceInfo> _devices;
    int _rawDeviceCount;

    /// <summary>
    /// Named system-wide so that separate processes never enumerate and open USB devices at the
    /// same time.
    /// </summary>
    const string MutexName = "SYBEVAN_USB_SEARCH";

    public DeviceManager()
    {
      _devices = new List<DeviceInfo>();
    }

    public IEnumerable<string> SerialNumbers
    {
      get
      {
        return _devices.Select(item => item.SerialNumber);
      }
    }

    /// <summary>
    /// Holds the shared mutex around enumeration and returns the internal list itself, so callers
    /// see later changes to it.
    /// </summary>
    public IList<DeviceInfo> BuildDeviceList()
    {
      using (var mutex = new Mutex(false, MutexName))
      {
        // Blocks with no timeout; if another process holds the mutex forever this call never
        // returns.
        mutex.WaitOne();
        // The list is built anew on each call, so a refresh holds every device once.
        _devices.Clear();
        EnumerateDevices(Settings.Default.ApplicationVid, Settings.Default.ApplicationPid);
        mutex.ReleaseMutex();
      }
      return _devices;
    }

    /// <summary>
    /// Opens each enumerated HID device in turn. Any device whose open or query throws is silently
    /// left out of the list, but it still counts in _rawDeviceCount.
    /// </summary>
    void EnumerateDevices(ushort usbVid, ushort usbPid)
    {
      var enumerator = new TBL_Enumerator();
      enumerator.EnumerateHidDevice(usbVid, usbPid);
      // The raw count includes devices later skipped by the catch, which SupportsUpdate relies on.
      _rawDeviceCount = (int) enumerator.DeviceCount;
      for (uint index = 0; index < enumerator.DeviceCount; ++index)
      {
        try
        {
          TBL_Device.Open(index);
          var revision = TBL_Device.GetDeviceInfoInteger(TBL_InfoType.TBL_DEVINFO_INT_DEVREV);
          if (revision < cBcdDeviceNewFirmware)
          {
            _devices.Add(new DeviceInfo((int) index, revision, null));
          }
          else
          {
            var serialNumber = TBL_Device.GetDeviceInfoString(TBL_InfoType.TBL_DEVINFO_STRING_USB_SERIAL);
            if (IsValidSerialNumber(serialNumber))
            {
              _devices.Add(new DeviceInfo((int) index, revision, serialNumber));
            }
            else
            {
              // A new-firmware device with a bad serial is stored with revision 0 and no serial,
              // so HasNewFirmware is false for it and it shows as needing a firmware update.
              _devices.Add(new DeviceInfo((int) index, 0, null));
            }
          }
        }
        catch
        {
        }
        finally
        {
          // Runs even after a failed Open, so each loop pass leaves no device open.
          TBL_Device.Close();
        }
      }
    }

    bool IsValidSerialNumber(string serialNumber)
    {
      // Accepts only characters below 0xFF; an empty string passes because All is true on an empty
      // sequence.
      return serialNumber.All(c => c < 0xff);// Serial numbers valid for software version < V4.1 were 8 digits (ASCII numbers).
                                                   // Starting with software version >= V4.1, the serial numbers can also contain letters.
                                                   // We only have to check for (invalid) Unicode characters in order to find devices with invalid serial numbers, which are present if serial number has to be written
    }

    /// <summary>
    /// Update is allowed whenever every listed device has new firmware; otherwise exactly one raw
    /// device must be present. With no devices at all, the result is true.
    /// </summary>
    public bool SupportsUpdate()
    {
      var supportsUpdate = true;
      if (_devices.Any(item => item.Revision < cBcdDeviceNewFirmware))
      {
        // update is only supported if there is exactly one connected device
        supportsUpdate = _rawDeviceCount == 1;
      }
      return supportsUpdate;
    }
  }
}

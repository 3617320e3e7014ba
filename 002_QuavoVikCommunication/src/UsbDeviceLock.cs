/*
 * Keeps a shared list of locked device serial numbers in "DeviceLock.txt" next to the application.
 * A named system mutex serializes access to that file across processes. Add, Remove and
 * GetLockedDevices each wait up to one second for the mutex, read the file, and rewrite it only
 * when they change the list. If the mutex can't be acquired in time, the operation is skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace QuavoVik.Communication
{
    internal class UsbDeviceLock
    {
        private const string MutexName = "DRASATIA_CPA_USB_LOCK";
        private readonly Mutex _mutex;
        private readonly string _filePath;

        public UsbDeviceLock()
        {
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            _filePath = Path.Combine(basePath, "DeviceLock.txt");

            // Open or create mutex
            bool createdNew;
            _mutex = new Mutex(false, MutexName, out createdNew);
            // Only the first process to create the mutex deletes the file, so serial numbers left
            // over from earlier sessions are dropped. File.Delete doesn't throw if the file is
            // missing.
            if (createdNew) // first time
            {
                File.Delete(_filePath);
            }
        }

        public void Add(string serialNumber)
        {
            if (AcquireLock())
            {
                try
                {
                    List<string> devices = ReadSerialNumbers();
                    devices.Add(serialNumber);
                    WriteSerialNumbers(devices);
                }
                finally
                {
                    // Released even when the file cannot be read or written, so other programs
                    // still get the lock.
                    ReleaseLock();
                }
            }
        }

        public void Remove(string serialNumber)
        {
            if (AcquireLock())
            {
                try
                {
                    List<string> devices = ReadSerialNumbers();
                    // Removes only the first matching entry, so a serial number added twice stays
                    // listed once.
                    devices.Remove(serialNumber);
                    WriteSerialNumbers(devices);
                }
                finally
                {
                    ReleaseLock();
                }
            }
        }

        public IList<string> GetLockedDevices()
        {
            IList<string> lockedDevices;
            if (AcquireLock())
            {
                try
                {
                    lockedDevices = ReadSerialNumbers();
                }
                finally
                {
                    ReleaseLock();
                }
            }
            else
            {
                // On timeout an empty list is returned, so every device is treated as unlocked.
                lockedDevices = new string[0];
            }

            return lockedDevices;
        }

        private List<string> ReadSerialNumbers()
        {
            List<string> result = new List<string>();
            if (File.Exists(_filePath))
            {
                result.AddRange(File.ReadAllLines(_filePath));
            }

            return result;
        }

        private void WriteSerialNumbers(IList<string> devices)
        {
            // Lines are joined without a trailing newline. An empty list writes an empty file,
            // which reads back as no entries.
            string text = string.Join(Environment.NewLine, devices.ToArray());
            File.WriteAllText(_filePath, text);
        }

        private bool AcquireLock()
        {
            try
            {
                return _mutex.WaitOne(1000);
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }

        private void ReleaseLock()
        {
            _mutex.ReleaseMutex();
        }
    }
}

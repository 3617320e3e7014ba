// Device stand-in, not part of the product: starts the simulated valve controller on a
// pseudo-terminal and keeps it running until Enter is pressed.
using System;

namespace QuavoVik.DeviceSimulator
{
    internal static class Program
    {
        private static void Main()
        {
            using (SimulatedDevice device = SimulatedDevice.Start())
            {
                Console.WriteLine("Simulated valve controller on {0}", device.PortName);
                Console.WriteLine("Point the program at it with the settings CommunicationType = RS232 and PortName = {0}.", device.PortName);
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}

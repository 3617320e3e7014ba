using System;
using System.Configuration;
using System.IO;
using QuavoVik.DeviceSimulator;
using Xunit;

namespace QuavoVik.Tests
{
    /// <summary>
    /// Starts the device stand-in once for the test run and points 002's settings at it: the config
    /// file that the test host reads gets CommunicationType = RS232 and PortName = the stand-in's
    /// pseudo-terminal. 002 reads its settings once per process, so every test that reaches them
    /// joins the collection [Collection(DeviceCollection.Name)] and takes this fixture in its
    /// constructor.
    /// </summary>
    public class DeviceFixture : IDisposable
    {
        private const string Section = "QuavoVik.Communication.Properties.Settings";

        public DeviceFixture()
        {
            Device = SimulatedDevice.Start();
            string path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <sectionGroup name=""applicationSettings"" type=""System.Configuration.ApplicationSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""{Section}"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" requirePermission=""false"" />
    </sectionGroup>
  </configSections>
  <applicationSettings>
    <{Section}>
      <setting name=""CommunicationType"" serializeAs=""String"">
        <value>RS232</value>
      </setting>
      <setting name=""PortName"" serializeAs=""String"">
        <value>{Device.PortName}</value>
      </setting>
    </{Section}>
  </applicationSettings>
</configuration>
");
            ConfigurationManager.RefreshSection("applicationSettings/" + Section);
        }

        /// <summary>
        /// The stand-in the program talks to; tests read and set its table through it.
        /// </summary>
        public SimulatedDevice Device { get; private set; }

        public void Dispose()
        {
            Device.Stop();
        }
    }

    [CollectionDefinition(Name)]
    public class DeviceCollection : ICollectionFixture<DeviceFixture>
    {
        public const string Name = "Simulated device";
    }
}

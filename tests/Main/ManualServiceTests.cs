using System;
using QuavoVik.Presentation.Dialogs.Manual;
using Xunit;

namespace QuavoVik.Tests.Main
{
    public class ManualServiceTests
    {
        [Fact]
        public void VersionIsReadAfterTheLastV()
        {
            var service = new ManualService();

            Assert.Equal(new Version(4, 13), service.GetVersion("v4-13"));
            Assert.Equal(new Version(4, 19), service.GetVersion("manual_v4-19"));
            Assert.Equal(new Version(4, 19), service.GetVersion("v419"));
            Assert.Equal(new Version(4, 31), service.GetVersion("v431"));
            Assert.True(service.GetVersion("v4-20") > service.GetVersion("v419"));
            Assert.Null(service.GetVersion("vx"));
            Assert.Null(service.GetVersion("help"));
        }
    }
}

/*
 * Tests ManualService, which reads manual versions from names, looks up the newest manual name at
 * the address in the ManualUrl app setting, and downloads it. Both network tests start a local
 * HttpListener on a port found free just before, set ManualUrl to a zip name on it at runtime, and
 * answer only the requests the service is expected to make. Download results arrive through the
 * DownloadCompleted event and are awaited with an AutoResetEvent.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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

            // The version is read after the last 'v'. A dash separates major from minor, as in
            // "4-13" giving 4.13.
            Assert.Equal(new Version(4, 13), service.GetVersion("v4-13"));
            Assert.Equal(new Version(4, 19), service.GetVersion("manual_v4-19"));
            // Without a dash the first digit is the major version and the remaining digits are the
            // minor version: "419" gives 4.19 and "431" gives 4.31.
            Assert.Equal(new Version(4, 19), service.GetVersion("v419"));
            Assert.Equal(new Version(4, 31), service.GetVersion("v431"));
            // The minor parts compare as numbers, so 20 beats 19 even though the second name has
            // no dash.
            Assert.True(service.GetVersion("v4-20") > service.GetVersion("v419"));
            // A 'v' followed by no digits, or a name with no 'v' at all, gives null instead of
            // throwing.
            Assert.Null(service.GetVersion("vx"));
            Assert.Null(service.GetVersion("help"));
        }

        [Fact]
        public void OnlineVersionIsReadFromTheFileNameAtTheConfiguredAddress()
        {
            // Binding port 0 lets the system pick a free port. The listener is stopped at once so
            // HttpListener can take that port for its prefix.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Answers exactly one request with an empty 200 response. The file name therefore
                // has to come from the configured address, not from the response body.
                listener.BeginGetContext(result => listener.EndGetContext(result).Response.Close(), null);
                ConfigurationManager.AppSettings["ManualUrl"] = prefix + "CPA_Manual_v4-20.zip";
                var service = new ManualService();

                string fileName = service.GetFileNameFromWebServer();

                Version online = service.GetVersion(Path.GetFileNameWithoutExtension(fileName));
                Assert.Equal(new Version(4, 20), online);
                // The online manual must count as newer than the installed one, the case in which
                // an update would be offered.
                Assert.True(online.CompareTo(service.GetInstalledVersion()) > 0);
            }
        }

        [Fact]
        public void FailedDownloadOrCorruptArchiveReachesTheHandlersWithItsError()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            // The download is saved under the URL's file name in the base directory, so it is
            // deleted once the test ends.
            string archive = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPA_Manual_v4-21.zip");
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Each time the name is found; then the server fails the download, and next it sends
                // a page that is no zip archive.
                new Thread(() =>
                {
                    try
                    {
                        // Requests 1 and 3 are the name lookups, each answered with an empty 200
                        // response. Request 2 is the download that fails with 500, and request 4
                        // is the download that gets a short non-zip body.
                        listener.GetContext().Response.Close();
                        HttpListenerResponse download = listener.GetContext().Response;
                        download.StatusCode = (int)HttpStatusCode.InternalServerError;
                        download.Close();
                        listener.GetContext().Response.Close();
                        // The false argument makes Close send the body synchronously before the
                        // response is finished.
                        listener.GetContext().Response.Close(new byte[] { 60, 104, 116, 109, 108, 62 }, false);
                    }
                    catch (HttpListenerException)
                    {
                        // the test ended before every request came
                    }
                }) { IsBackground = true }.Start();
                ConfigurationManager.AppSettings["ManualUrl"] = prefix + "CPA_Manual_v4-21.zip";
                var service = new ManualService();
                var completed = new AutoResetEvent(false);
                AsyncCompletedEventArgs result = null;
                service.DownloadCompleted += (sender, args) =>
                {
                    // Keeps the arguments for the assertions below, then signals the waiting test
                    // thread.
                    result = (AsyncCompletedEventArgs)args;
                    completed.Set();
                };

                service.DownloadLatestManualAsync();
                // AutoResetEvent clears itself after each successful wait, so the second wait
                // needs a second completion. The 10 second limit turns a missing event into a
                // failure.
                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(10)));
                // An HTTP 500 reaches the handler as a WebException in Error, not as an exception
                // thrown from the call.
                Assert.IsType<WebException>(result.Error);

                service.DownloadLatestManualAsync();
                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(10)));
                // A body that cannot be opened as an archive is reported as InvalidDataException
                // through the same event.
                Assert.IsType<InvalidDataException>(result.Error);
            }
            File.Delete(archive);
        }
    }
}

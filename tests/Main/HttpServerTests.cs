/*
 * Tests the help server, which serves files from the Help folder next to the test binaries over a
 * local HTTP address. Each test fills that folder, calls Init, runs the blocking Listen loop on a
 * background thread so a hanging server cannot keep the process alive, talks to BaseUrl and
 * finally calls Stop. The first test checks content type, query handling and refusal of paths
 * outside the folder. The second checks that a client dropping the connection during a large
 * transfer does not stop later requests being served.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using QuavoVik.Presentation.Dialogs.Help;
using Xunit;

namespace QuavoVik.Tests.Main
{
    /// <summary>
    /// The help server on localhost serves the Help folder beside the program.
    /// </summary>
    public class HttpServerTests : IDisposable
    {
        /// <summary>
        /// Both tests create this folder, and Dispose removes it with everything in it.
        /// </summary>
        private readonly string _helpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");
        /// <summary>
        /// Lies one level above the Help folder, so a request climbing out of Help by one parent
        /// step would reach it.
        /// </summary>
        private readonly string _secretFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secret.txt");

        public void Dispose()
        {
            Directory.Delete(_helpFolder, true);
            File.Delete(_secretFile);
        }

        [Fact]
        public void HelpPageIsServedAndPathsOutsideTheHelpFolderAreRefused()
        {
            Directory.CreateDirectory(_helpFolder);
            File.WriteAllText(Path.Combine(_helpFolder, "index.htm"), "<html>help</html>");
            File.WriteAllText(_secretFile, "secret");
            var server = new HttpServer();
            server.Init();
            new Thread(server.Listen) { IsBackground = true }.Start();

            using (var client = new HttpClient { BaseAddress = new Uri(server.BaseUrl) })
            {
                // The query string must be ignored when the file is looked up, so the request
                // still maps to index.htm.
                HttpResponseMessage page = client.GetAsync("index.htm?topic=1").Result;
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);
                Assert.Equal("<html>help</html>", page.Content.ReadAsStringAsync().Result);

                // Both requests use percent-encoded forms of the parent step, and each must give
                // 404 like a file that does not exist.
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("..%2fsecret.txt").Result.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("%2e%2e/secret.txt").Result.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("missing.htm").Result.StatusCode);
            }
            server.Stop();
        }

        [Fact]
        public void HelpIsStillServedAfterTheBrowserAbortsAPageLoad()
        {
            Directory.CreateDirectory(_helpFolder);
            // 64 MiB of zeros takes long enough to send that the client can drop the connection
            // while the body is still being written.
            File.WriteAllBytes(Path.Combine(_helpFolder, "manual.png"), new byte[64 * 1024 * 1024]);
            File.WriteAllText(Path.Combine(_helpFolder, "index.htm"), "<html>help</html>");
            var server = new HttpServer();
            server.Init();
            new Thread(server.Listen) { IsBackground = true }.Start();
            var uri = new Uri(server.BaseUrl);

            // The browser navigates away while the large picture is still being sent.
            using (var browser = new TcpClient(uri.Host, uri.Port))
            {
                NetworkStream stream = browser.GetStream();
                byte[] request = Encoding.ASCII.GetBytes("GET /manual.png HTTP/1.1\r\nHost: " + uri.Authority + "\r\n\r\n");
                stream.Write(request, 0, request.Length);
                // ReadExactly blocks until 1024 bytes have arrived, so the server has sent its
                // headers and begun the body before the socket is closed.
                stream.ReadExactly(new byte[1024]);
                // A zero linger time makes the close at the end of the using block reset the
                // connection instead of closing it gracefully, so the server's write fails
                // partway.
                browser.LingerState = new LingerOption(true, 0);
            }

            // The 10 second timeout makes the test fail quickly instead of hanging if the server
            // stopped accepting requests after the reset.
            using (var client = new HttpClient { BaseAddress = uri, Timeout = TimeSpan.FromSeconds(10) })
            {
                Assert.Equal("<html>help</html>", client.GetStringAsync("index.htm").Result);
            }
            server.Stop();
        }
    }
}

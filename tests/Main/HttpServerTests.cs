using System;
using System.IO;
using System.Net;
using System.Net.Http;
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
        private readonly string _helpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");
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
                HttpResponseMessage page = client.GetAsync("index.htm?topic=1").Result;
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);
                Assert.Equal("<html>help</html>", page.Content.ReadAsStringAsync().Result);

                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("..%2fsecret.txt").Result.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("%2e%2e/secret.txt").Result.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("missing.htm").Result.StatusCode);
            }
            server.Stop();
        }
    }
}

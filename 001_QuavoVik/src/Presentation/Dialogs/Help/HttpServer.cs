namespace QuavoVik.Presentation.Dialogs.Help
{
    using System;
    using System.IO;
    using System.Net;
    using System.Web;

    /// <summary>
    /// the http server for providing the help contents
    /// </summary>
    internal class HttpServer
    {
        /// <summary>
        /// the http listener
        /// </summary>
        private HttpListener _listener;
        /// <summary>
        /// the default port of the web server
        /// </summary>
        private const int DefaultPort = 49215;
        /// <summary>
        /// the retry count for port opening
        /// </summary>
        private const int RetryCount = 100;
        /// <summary>
        /// the path to the help
        /// </summary>
        private const string PathHelp = "Help";

        /// <summary>
        /// Gets the base URL to the web server
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// Initializes the http server
        /// </summary>
        /// <returns>whether the initialization succeeded</returns>
        public bool Init()
        {
            _listener = CreateListener();
            return _listener != null;
        }

        /// <summary>
        /// Listens this instance.
        /// </summary>
        public void Listen()
        {
            try
            {
                // run infinite
                while (true)
                {
                    // Requests are handled one at a time on this thread.
                    HttpListenerContext context = _listener.GetContext();
                    HttpListenerRequest request = context.Request;

                    HttpListenerResponse response = context.Response;

                    // get the requested url file
                    string fileName = request.RawUrl.Substring(1);
                    // Decoded before the checks below, so encoded forms such as "%2e%2e" are still
                    // caught as "..".
                    fileName = HttpUtility.UrlDecode(fileName);

                    // Index 0 is not treated as a query, because the name would then be empty.
                    int indx = fileName.IndexOf('?');

                    // is there a search query in the url
                    if (indx > 0)
                    {
                        // remove the search query
                        fileName = fileName.Substring(0, indx);
                    }

                    string filePath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PathHelp), fileName);

                    // only serve files inside the help folder
                    if (!Path.IsPathRooted(fileName) && !fileName.Contains("..") && File.Exists(filePath))
                    {
                        byte[] data = File.ReadAllBytes(filePath);
                        response.ContentLength64 = data.Length;
                        response.ContentType = GetContentType(filePath);

                        Stream stream = response.OutputStream;
                        try
                        {
                            stream.Write(data, 0, data.Length);

                            // Closing the stream flushes the body before the response is closed.
                            stream.Close();
                        }
                        catch (HttpListenerException)
                        {
                            // the browser aborted the request, e.g. by navigating away; serve the next one
                        }
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                    }

                    // close the connection
                    response.Close();
                }
            }
            catch (HttpListenerException)
            {
                // ignore the exception which occurred when the listener has been aborted
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
        }

        /// <summary>
        /// Create the listener
        /// </summary>
        /// <returns>the created listener</returns>
        private HttpListener CreateListener()
        {
            // Tries ports DefaultPort to DefaultPort+100, i.e. 101 attempts, with 49215 as the
            // first.
            HttpListener listener = null;

            // try to initialize the listener
            for (int i = 0; i <= RetryCount; i++)
            {
                try
                {
                    listener = new HttpListener();
                    // BaseUrl is set on every attempt, so after success it holds the port that
                    // opened.
                    BaseUrl = string.Format("http://localhost:{0}/", DefaultPort + i);
                    listener.Prefixes.Add(BaseUrl);
                    listener.Start();
                }
                catch (HttpListenerException httpException)
                {
                    if (i == RetryCount)
                    {
                        // Only after the last port fails; the caller's null check in Init
                        // therefore never sees a failed listener.
                        throw new ApplicationException("Unable to display help", httpException);
                    }

                    // try the next available port
                    continue;
                }

                // everything worked => break
                break;
            }

            return listener;
        }

        /// <summary>
        /// Gets the types of the content
        /// </summary>
        /// <param name="filePath">the requested file path</param>
        /// <returns> the content type</returns>
        private string GetContentType(string filePath)
        {
            // Unknown extensions get an empty content type, leaving the browser to guess.
            string contentType = string.Empty;

            string extension = Path.GetExtension(filePath);

            switch (extension)
            {
                case ".htm":
                case ".html":
                    contentType = "text/html";
                    break;

                case ".js":
                    contentType = "application/x-javascript";
                    break;

                case ".css":
                    contentType = "text/css";
                    break;

                case ".png":
                    contentType = "image/png";
                    break;

                case ".gif":
                    contentType = "image/gif";
                    break;
            }

            return contentType;
        }
    }
}

/*
 * A loopback HTTP server for tests. The constructor binds a free port and starts a background loop
 * that answers each request with whatever Status and Body hold at that moment. AsRootUrl
 * temporarily points the add-in's config at it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>An HTTP endpoint on 127.0.0.1 answering every request with the status and body set on it.</summary>
    internal sealed class TestEndpoint : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public TestEndpoint()
        {
            Url = "http://127.0.0.1:" + FreePort();
            // HttpListener prefixes must end with a slash.
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }
        public int Status { get; set; } = 200;
        public string Body { get; set; } = string.Empty;

        internal static int FreePort()
        {
            // Binding to port 0 lets the OS pick an unused port; the listener is stopped at once
            // so HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Points the add-in at this endpoint until disposed.</summary>
        public IDisposable AsRootUrl()
        {
            var config = AddInFixture.Application.CurrentApplicationConfig;
            var previous = config.RootUrl;
            config.UseNewRootUrl(Url);
            // Disposing the returned object puts back the root URL captured before the switch.
            return new Restore(() => config.UseNewRootUrl(previous));
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Dispose closes the listener, which makes the pending GetContextAsync throw
                    // and ends the loop.
                    return;
                }
                // Read per request, so a test can change Status or Body between calls.
                var body = Encoding.UTF8.GetBytes(Body);
                context.Response.StatusCode = Status;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();

        internal sealed class Restore : IDisposable
        {
            private readonly Action _restore;

            public Restore(Action restore) => _restore = restore;

            public void Dispose() => _restore();
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QualaTra.Structs;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>Serves fixed answers on 127.0.0.1 and records the paths asked for.</summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Pages = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();
        public readonly string Url;

        public LocalServer()
        {
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Add(string pathAndQuery, string text)
        {
            Pages[pathAndQuery] = Encoding.UTF8.GetBytes(text);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string path = context.Request.Url.PathAndQuery;
                lock (Requests)
                    Requests.Add(path);
                byte[] body;
                if (Pages.TryGetValue(path, out body))
                    context.Response.OutputStream.Write(body, 0, body.Length);
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    [CollectionDefinition("Host", DisableParallelization = true)]
    public class HostCollection
    {
    }

    /// <summary>
    /// The host's part, as the example program does it: a main window, the plug-in, its Host and
    /// the account loaded, with the host's app folder in a fresh temporary folder.
    /// </summary>
    public static class TestHost
    {
        private static AbPluginHost host;

        public static AbPluginHost Start()
        {
            if (host == null)
            {
                TickerManagement.AppPath = Path.Combine(Path.GetTempPath(), "valmedex-" + Guid.NewGuid().ToString("N"));
                host = new AbPluginHost(new Form());
                PlugIn plugIn = new PlugIn();
                plugIn.Host = host;
                plugIn.LoadingAccountCompleted("test");
            }
            return host;
        }

        /// <summary>Runs the window messages until the condition holds or 20 seconds pass.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }
    }
}

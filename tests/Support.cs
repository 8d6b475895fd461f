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

        /// <summary>Runs the window messages until the condition holds or the seconds pass.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }
    }

    /// <summary>Answers the windows a test opens, from a timer of the test's thread.</summary>
    internal static class Dialogs
    {
        /// <summary>Runs the action once on the first shown form that matches, even inside a modal loop.</summary>
        public static System.Windows.Forms.Timer When(Func<Form, bool> match, Action<Form> action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                foreach (Form form in new List<Form>(OpenForms()))
                {
                    if (form.Visible && match(form))
                    {
                        timer.Stop();
                        timer.Dispose();
                        action(form);
                        return;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        public static void CloseMessageBox()
        {
            When(f => f.GetType().DeclaringType == typeof(MessageBox), f => f.Close());
        }

        public static IEnumerable<Form> OpenForms()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            Control[] found = parent.Controls.Find(name, true);
            Assert.Single(found);
            return (T)found[0];
        }
    }

    /// <summary>Reads the private members of the plug-in's windows that a test drives.</summary>
    internal static class Internals
    {
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}

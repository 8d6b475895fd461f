using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QualaTra.Structs;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>Serves fixed answers on 127.0.0.1 and records the paths and methods asked for.</summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Pages = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> Methods = new List<string>();
        public readonly Dictionary<string, string> Types = new Dictionary<string, string>();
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
                {
                    Requests.Add(path);
                    Methods.Add(context.Request.HttpMethod);
                }
                byte[] body;
                string type;
                if (Types.TryGetValue(path, out type))
                    context.Response.ContentType = type;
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

        /// <summary>The host's Tools menu item with that text, or null.</summary>
        public static ToolStripMenuItem Tools(string text)
        {
            return Start().ToolsMenu.DropDownItems.OfType<ToolStripMenuItem>().SingleOrDefault(i => i.Text == text);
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

        /// <summary>Every control inside the parent, at any depth.</summary>
        public static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>The visible button with that caption ("&" left out), or null.</summary>
        public static Button Button(Control parent, string text)
        {
            return All(parent).OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", string.Empty) == text);
        }
    }

    /// <summary>Drives the cells of the grid replacement as a user does.</summary>
    internal static class GridCells
    {
        private static object Call(SourceGrid.Grid grid, string method, params object[] arguments)
        {
            return typeof(SourceGrid.Grid).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, arguments);
        }

        /// <summary>A click on a cell, as the grid handles a mouse click or the space bar.</summary>
        public static void Click(SourceGrid.Grid grid, int row, int column)
        {
            Call(grid, "CellClick", new SourceGrid.Position(row, column), false);
        }

        /// <summary>Opens the cell's editor, types or picks the value and presses Enter.</summary>
        public static void Edit(SourceGrid.Grid grid, int row, int column, string value)
        {
            Call(grid, "BeginEdit", new SourceGrid.Position(row, column), null);
            Control editor = Internals.Field<Control>(grid, "editControl");
            ComboBox combo = editor as ComboBox;
            if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList)
                combo.SelectedItem = value;
            else
                editor.Text = value;
            Call(grid, "EndEdit", true);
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

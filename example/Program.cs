using System;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.Structs;
using QualaTra.ValmeDex;

namespace Example
{
    /// <summary>
    /// Plays the host's part: its main window with the Tools menu, toolbar and charts, the
    /// plug-in, its Host and the loaded account. The first argument, when given, is the host's
    /// app folder; the second and third are the symbols of a daily and an intraday chart.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
                TickerManagement.AppPath = args[0];

            Form form = new Form();
            form.Text = "Example host";
            form.Size = new Size(900, 600);
            AbPluginHost host = new AbPluginHost(form);
            if (args.Length > 2)
            {
                host.AddChart(args[1], true);
                host.AddChart(args[2], false);
            }

            PlugIn plugIn = new PlugIn();
            plugIn.Host = host;
            plugIn.LoadingAccountCompleted("example");

            Application.Run(form);
        }
    }
}

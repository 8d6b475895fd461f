// Stand-in for the host program (the trading and charting program that loads this plug-in):
// its plug-in base classes, its host object with menus, toolbar and charts, its settings store,
// its lists of stored items, its symbols and its script types. Plain working replacements of the
// members the plug-in calls; a chart is a record of what was asked of it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace QualaTra
{
    /// <summary>Stand-in for the host's hidden string table: hands back the key as text.</summary>
    public static class Tr
    {
        public static string _(long key)
        {
            return "0x" + key.ToString("x8");
        }
    }

    /// <summary>Stand-in for the host's image index.</summary>
    public static class AzClasses
    {
        public static Image GetImageManger(QualaTra.Synchronization.Images.Idx index)
        {
            return new Bitmap(16, 16);
        }
    }
}

namespace QualaTra.Synchronization
{
    public static class Images
    {
        public enum Idx { del, exporter }
    }
}

namespace QualaTra.DataManipulation
{
    public static class Images
    {
        public static System.Drawing.Image DeleteIcon()
        {
            return new System.Drawing.Bitmap(16, 16);
        }
    }
}


namespace QualaTra.Structs
{
    public enum LogType { Always, Error, File, Others, System, ValmeDex }
    public enum LogLevel { Detail, Error, Fatal, Information, Normal, Programming }
    public enum DefinedParentMenuName { Tools }
    public enum WidgetItemState { Default }
    public enum ItemChange { Added, Updated }

    public delegate void UpdatedItem(ListItemsItem item, ItemChange change);
    public delegate void RenamedItem(ListItemsItem before, ListItemsItem after);

    public static class General
    {
        public static string ProductName = "Host";
        public static readonly List<string> Log = new List<string>();

        public static void WriteLine(LogType type, LogLevel level, string text)
        {
            lock (Log)
                Log.Add(type + " " + level + ": " + text);
        }

        public static void WriteException(LogLevel level, Exception e)
        {
            WriteLine(LogType.Error, level, e.ToString());
        }

        public static void pause(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        /// <summary>A deep copy made by binary serialisation.</summary>
        public static object GetClone(object o)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, o);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        public static void InitSourceGrid(Control grid)
        {
        }
    }

    /// <summary>The host's key/value settings, kept in a file of the app folder.</summary>
    public static class DataFile
    {
        public const string AZDICAF = "AZDICAF";
        public const string AZDICTAD = "AZDICTAD";
        public const string AZDINEXF = "AZDINEXF";
        public const string AZDINODA = "AZDINODA";

        public static string GetData(string key, bool encrypted)
        {
            Dictionary<string, string> data = Load();
            string value;
            return data.TryGetValue(key, out value) ? value : null;
        }

        public static void SetData(string key, string value, bool encrypted)
        {
            lock (typeof(DataFile))
            {
                Dictionary<string, string> data = Load();
                data[key] = value;
                Store.Write(Path.Combine(TickerManagement.GetAppPath(), "DataFile.bin"), data);
            }
        }

        private static Dictionary<string, string> Load()
        {
            return Store.Read<Dictionary<string, string>>(Path.Combine(TickerManagement.GetAppPath(), "DataFile.bin")) ?? new Dictionary<string, string>();
        }
    }

    internal static class Store
    {
        public static T Read<T>(string path) where T : class
        {
            if (!File.Exists(path))
                return null;
            using (FileStream stream = File.OpenRead(path))
                return new BinaryFormatter().Deserialize(stream) as T;
        }

        public static void Write(string path, object value)
        {
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                new BinaryFormatter().Serialize(stream, value);
        }
    }

    [Serializable]
    public partial class TickerStruct
    {
        public string Name;
        public string Name1;
        public string Name2;
        public string Name3;
    }

    /// <summary>The host's symbols and app folder.</summary>
    public static partial class TickerManagement
    {
        private static string appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appdata") + Path.DirectorySeparatorChar;
        public static readonly Dictionary<string, TickerStruct> Tickers = new Dictionary<string, TickerStruct>(StringComparer.InvariantCultureIgnoreCase);

        public static string AppPath
        {
            get { return appPath; }
            set { appPath = value.EndsWith(Path.DirectorySeparatorChar.ToString()) ? value : value + Path.DirectorySeparatorChar; }
        }

        public static string GetAppPath()
        {
            System.IO.Directory.CreateDirectory(appPath);
            return appPath;
        }

        public static TickerStruct GetTicker(string symbol)
        {
            TickerStruct ticker;
            return symbol != null && Tickers.TryGetValue(symbol, out ticker) ? ticker : null;
        }

        public static bool IsTickerExist(string symbol)
        {
            return GetTicker(symbol) != null;
        }

        /// <summary>Stores an object under a name in a file of the app folder.</summary>
        public static void SerializeManager(object o, string fileName, string name, bool a, bool b)
        {
            Store.Write(Path.Combine(GetAppPath(), fileName + "." + name + ".bin"), o);
        }

        public static object DeserializeManager(string fileName, string name, bool a, bool b)
        {
            return Store.Read<object>(Path.Combine(GetAppPath(), fileName + "." + name + ".bin"));
        }
    }

    public partial class ChartProperties
    {
        public string tickerName;
        public bool isHistorical;
        public int nbQuotes;
        public long windowId;
    }

    public delegate void IconShortCutClick(IconShortCut iconShortCut);

    public partial class IconShortCutSettings
    {
        public IconShortCutSettings(bool visible)
        {
            Visible = visible;
        }

        public bool Visible;
    }

    public partial class IconShortCut
    {
        public IconShortCut(string text, Image image, IconShortCutSettings settings, IconShortCutClick click)
        {
            Text = text;
            Image = image;
            Settings = settings;
            Click = click;
        }

        public string Text;
        public Image Image;
        public IconShortCutSettings Settings;
        public IconShortCutClick Click;
    }

    /// <summary>Base of the host's plug-ins.</summary>
    public abstract partial class AbPlugin
    {
        public abstract AbPluginHost Host { get; set; }
        public abstract string Name { get; set; }
        public virtual void CallSelectedChartChanged(TickerStruct ts, long chartId, ChartProperties chartProperties) { }
        public virtual void BeforeChangingAccount(string accountName) { }
        public virtual void AfterChangingAccount(string accountName) { }
        public virtual void LoadingAccountCompleted(string accountName) { }
        public virtual WeifenLuo.WinFormsUI.Docking.DockContent ShowForm(string persistantString, string windowName) { return null; }
        public virtual WeifenLuo.WinFormsUI.Docking.DockContent ShowWindow(string windowName) { return null; }
    }

    /// <summary>
    /// The host as a plug-in sees it: its main window with a Tools menu, a toolbar and a list of
    /// its charts, each a symbol with what was written on it and how often it was updated.
    /// Selecting a chart in the list tells the plug-ins, as selecting a chart window does.
    /// </summary>
    public partial class AbPluginHost
    {
        public class Chart
        {
            public ChartProperties Properties = new ChartProperties();
            public readonly List<string> Texts = new List<string>();
            public int Updates;
        }

        private readonly Form mainForm;
        private readonly ListBox chartList = new ListBox();
        private readonly List<AbPlugin> plugins = new List<AbPlugin>();
        public readonly ToolStripMenuItem ToolsMenu = new ToolStripMenuItem("Tools");
        public readonly ToolStrip ToolBar = new ToolStrip();
        public readonly Dictionary<long, Chart> Charts = new Dictionary<long, Chart>();
        public long SelectedChartId = -1;

        public AbPluginHost(Form mainForm)
        {
            this.mainForm = mainForm;
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(ToolsMenu);
            chartList.Dock = DockStyle.Fill;
            chartList.SelectedIndexChanged += (s, e) => SelectChart(chartList.SelectedIndex + 1);
            mainForm.Controls.Add(chartList);
            mainForm.Controls.Add(ToolBar);
            mainForm.Controls.Add(menu);
            mainForm.MainMenuStrip = menu;
            IntPtr handle = mainForm.Handle;
        }

        public Form GetMainForm()
        {
            return mainForm;
        }

        public void RegisterInMenu(AbPlugin plugin, int id, string text, DefinedParentMenuName parent, bool separator)
        {
            if (!plugins.Contains(plugin))
                plugins.Add(plugin);
            ToolsMenu.DropDownItems.Add(new ToolStripMenuItem(text, null, (s, e) => plugin.ShowWindow(text)));
        }

        public void RegisterInMenu(AbPlugin plugin, int id, List<ToolStripMenuItem> items, DefinedParentMenuName parent, bool separator)
        {
            ToolsMenu.DropDownItems.AddRange(items.ToArray());
        }

        public void RegisterIconShortCutInMenu(AbPlugin plugin, IconShortCut iconShortCut)
        {
            ToolBar.Items.Add(new ToolStripButton(iconShortCut.Text, iconShortCut.Image, (s, e) => iconShortCut.Click(iconShortCut)));
        }

        public long AddChart(string symbol, bool isHistorical)
        {
            long id = Charts.Count + 1;
            Chart chart = new Chart();
            chart.Properties.tickerName = symbol;
            chart.Properties.isHistorical = isHistorical;
            chart.Properties.windowId = id;
            Charts.Add(id, chart);
            chartList.Items.Add(string.Empty);
            ShowChart(id);
            return id;
        }

        /// <summary>Makes a chart the selected one and tells the plug-ins.</summary>
        public void SelectChart(long chartId)
        {
            Chart chart;
            if (chartId == SelectedChartId || !Charts.TryGetValue(chartId, out chart))
                return;
            SelectedChartId = chartId;
            TickerStruct ticker = TickerManagement.GetTicker(chart.Properties.tickerName) ?? new TickerStruct { Name = chart.Properties.tickerName };
            foreach (AbPlugin plugin in plugins)
                plugin.CallSelectedChartChanged(ticker, chartId, chart.Properties);
        }

        private void ShowChart(long chartId)
        {
            if (chartList.InvokeRequired)
            {
                chartList.BeginInvoke(new MethodInvoker(() => ShowChart(chartId)));
                return;
            }
            Chart chart = Charts[chartId];
            string text;
            lock (chart.Texts)
                text = chart.Texts.Count > 0 ? chart.Texts[chart.Texts.Count - 1] : string.Empty;
            chartList.Items[(int)chartId - 1] = "Chart " + chartId + ": " + chart.Properties.tickerName + (chart.Properties.isHistorical ? " (daily)" : " (intraday)") + ", updated " + chart.Updates + " times  " + text.Replace(Environment.NewLine, " ");
        }

        public long[] GetAllChartsIds()
        {
            return new List<long>(Charts.Keys).ToArray();
        }

        public long GetSelectedChartId()
        {
            return SelectedChartId;
        }

        public string GetSelectedChartSymbol()
        {
            return GetChartSymbol(SelectedChartId);
        }

        public string GetChartSymbol(long chartId)
        {
            Chart chart;
            return Charts.TryGetValue(chartId, out chart) ? chart.Properties.tickerName : null;
        }

        public ChartProperties GetChartWindowProperties(long chartId)
        {
            Chart chart;
            return Charts.TryGetValue(chartId, out chart) ? chart.Properties : null;
        }

        public void WriteTextOnChart(long chartId, int pane, string text, Color color, int milliseconds, bool bold)
        {
            Chart chart;
            if (Charts.TryGetValue(chartId, out chart))
            {
                lock (chart.Texts)
                    chart.Texts.Add(text);
                ShowChart(chartId);
            }
        }

        public void UpdateChart(long chartId, string symbol)
        {
            UpdateChart(chartId, symbol, true);
        }

        public void UpdateChart(long chartId, string symbol, bool reload)
        {
            Chart chart;
            if (Charts.TryGetValue(chartId, out chart))
            {
                chart.Properties.tickerName = symbol;
                chart.Updates++;
                ShowChart(chartId);
            }
        }

        public ChartProperties AddNewChart(string symbol, string prefix, string name)
        {
            return Charts[AddChart(symbol, true)].Properties;
        }

        public void AddNewPane(long windowId, int position, string field, string instruction)
        {
            WriteTextOnChart(windowId, position, field + ": " + instruction, Color.Black, -1, false);
        }
    }

    /// <summary>The host's named commands that plug-ins offer each other.</summary>
    public static class PluginCommands
    {
        public static readonly Dictionary<string, Delegate> Commands = new Dictionary<string, Delegate>();

        public static void AddCommand(string name, Delegate command)
        {
            Commands[name] = command;
        }

        public static object Call(string name, params object[] args)
        {
            return Commands[name].DynamicInvoke(args);
        }
    }

    public static class MainScriptVariables
    {
        public static readonly Dictionary<string, Type> MainScriptTypes = new Dictionary<string, Type>();
        public static readonly List<Type> ReferencedTypes = new List<Type>();

        public static void AddMainScriptType(string name, string description, Type type, bool isStatic)
        {
            MainScriptTypes[name] = type;
        }

        public static void AddReferencedType(Type type, bool isStatic)
        {
            ReferencedTypes.Add(type);
        }
    }

    /// <summary>The assemblies a script references.</summary>
    [Serializable]
    public partial class ExternalDlls
    {
        public readonly List<string> Paths = new List<string>();
    }

    public partial interface IAfterDownloadInformation { }

    public partial interface IScriptClass
    {
        ExternalDlls GetExternalDlls();
        QualaTra.AzLanguage.PreInitializedVariables GetPreCode();
        List<ScriptVariableDetails> GetVariables();
        string GetScriptDescription();
        string GetScriptName();
        List<Type> GetClasses();
    }

    public partial class ScriptVariableDetails
    {
        public ScriptVariableDetails(string name, Color color, Type type, string description)
        {
            Name = name;
            Color = color;
            Type = type;
            Description = description;
        }

        public string Name;
        public Color Color;
        public Type Type;
        public string Description;
    }
}

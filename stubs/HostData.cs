// Stand-in for the host program's text parser and importer, its databases and its import
// controls. The parser splits lines by the settings' separator into the settings' columns and
// keeps what it imported in ParserClass.Imported, where a test or the example can read it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.DataManipulation
{
    public enum ColumnSeparator { Comma, Semicolon, Tab, Space, Pipe }
    public enum FileDate { Auto, Custom }
    public enum DatabaseFieldType { Text, Float, DateTime, Integer }
    public enum DatabaseType { Legacy }

    [Serializable]
    public class ColumnSettings
    {
        public ColumnSettings(string databaseName, string fieldName, string format, DatabaseFieldType type, byte position)
        {
            DatabaseName = databaseName;
            FieldName = fieldName;
            Format = format;
            FieldType = type;
        }

        public string DatabaseName;
        public string FieldName;
        public string Format;
        public DatabaseFieldType FieldType;

        public override string ToString()
        {
            return string.IsNullOrEmpty(DatabaseName) ? FieldName : DatabaseName + "." + FieldName;
        }
    }

    /// <summary>How a text content is read: separator, lines to skip, dates and columns.</summary>
    [Serializable]
    public class AsciiSettings
    {
        public AsciiSettings()
        {
            Separator = ColumnSeparator.Comma;
            DateCustom = "yyyy-MM-dd";
            Columns = new List<ColumnSettings>();
        }

        public ColumnSeparator Separator { get; set; }
        public int NbLinesToSkip { get; set; }
        public FileDate DateType { get; set; }
        public string DateCustom { get; set; }
        public List<ColumnSettings> Columns { get; set; }
        public string TimeFrame { get; set; }
        public bool ReplaceData { get; set; }
        public bool RemoveOldData { get; set; }
        public bool ContinueEvenIfThereIsErrors { get; set; }

        public string GetDatabaseNameFromColumns(int column)
        {
            return Columns[column].DatabaseName ?? string.Empty;
        }

        public string GetFieldNameFromColumns(int column)
        {
            return Columns[column].FieldName;
        }
    }

    public class FileParserDetails
    {
        public FileParserDetails(string symbol, DateTime date, string source, string[] lines)
        {
            Symbol = symbol;
            Date = date;
            Source = source;
            Lines = lines;
        }

        public string Symbol;
        public DateTime Date;
        public string Source;
        public string[] Lines;
    }

    /// <summary>What a pre-parse found: the rows of each symbol and the errors.</summary>
    public class PrimaryParserReport
    {
        public readonly List<string> LogErrors = new List<string>();
        public readonly List<KeyValuePair<string, string[]>> Rows = new List<KeyValuePair<string, string[]>>();
        public List<string> Fields = new List<string>();
    }

    public class ASCIIParsingProgressEventArgs : EventArgs
    {
        public ASCIIParsingProgressEventArgs(string message, int progress, bool isFinish)
        {
            Message = message;
            Progress = progress;
            IsFinish = isFinish;
        }

        public string Message { get; private set; }
        public int Progress { get; private set; }
        public bool IsFinish { get; private set; }
    }

    public delegate void ASCIIParsingProgressEventHandler(object sender, ASCIIParsingProgressEventArgs e);

    public class NotificationClass
    {
        public int Notifications;

        public void Notify()
        {
            Notifications++;
        }
    }

    /// <summary>One imported content: the symbol, where it came from and its rows.</summary>
    public class ImportedContent
    {
        public string Symbol;
        public string Source;
        public List<string[]> Rows = new List<string[]>();
        public List<string> Fields;
    }

    public class ParserClass
    {
        public static readonly List<ImportedContent> Imported = new List<ImportedContent>();
        private readonly AsciiSettings settings;

        public event ASCIIParsingProgressEventHandler PreParseShowProgress;

        public ParserClass(AsciiSettings settings)
        {
            this.settings = settings ?? new AsciiSettings();
        }

        public static string GetSeparator(AsciiSettings settings)
        {
            switch (settings == null ? ColumnSeparator.Comma : settings.Separator)
            {
                case ColumnSeparator.Semicolon: return ";";
                case ColumnSeparator.Tab: return "\t";
                case ColumnSeparator.Space: return " ";
                case ColumnSeparator.Pipe: return "|";
                default: return ",";
            }
        }

        public string[] Split(string line)
        {
            return line.TrimEnd('\r').Split(new string[] { GetSeparator(settings) }, StringSplitOptions.None);
        }

        public PrimaryParserReport PreParse(List<FileParserDetails> files, long maximumLines)
        {
            PrimaryParserReport report = new PrimaryParserReport();
            report.Fields = settings.Columns.ConvertAll(c => c.FieldName);
            foreach (FileParserDetails file in files)
            {
                for (int i = settings.NbLinesToSkip; i < file.Lines.Length && report.Rows.Count < maximumLines; i++)
                {
                    if (file.Lines[i].Trim().Length == 0)
                        continue;
                    string[] values = Split(file.Lines[i]);
                    if (settings.Columns.Count > 0 && values.Length < settings.Columns.Count)
                        report.LogErrors.Add("Line " + (i + 1) + ": " + values.Length + " columns, " + settings.Columns.Count + " expected");
                    else
                        report.Rows.Add(new KeyValuePair<string, string[]>(file.Symbol, values));
                }
                if (PreParseShowProgress != null)
                    PreParseShowProgress(this, new ASCIIParsingProgressEventArgs(file.Source, 100, true));
            }
            return report;
        }

        public List<string> Parse(PrimaryParserReport report, object database, ref NotificationClass notification)
        {
            Dictionary<string, ImportedContent> bySymbol = new Dictionary<string, ImportedContent>();
            foreach (KeyValuePair<string, string[]> row in report.Rows)
            {
                ImportedContent content;
                if (!bySymbol.TryGetValue(row.Key ?? string.Empty, out content))
                {
                    content = new ImportedContent();
                    content.Symbol = row.Key;
                    content.Fields = report.Fields;
                    bySymbol.Add(row.Key ?? string.Empty, content);
                }
                content.Rows.Add(row.Value);
            }
            lock (Imported)
                Imported.AddRange(bySymbol.Values);
            if (notification != null)
                notification.Notify();
            return new List<string>();
        }
    }

    [Serializable]
    public class DatabaseHeader
    {
        public string DatabaseName;
        public string AssociatedDownloadItem;
        public string AssociatedDownloadItemBySymbol;

        public static DatabaseHeader CreateDatabaseHeader(string name, byte type)
        {
            DatabaseHeader header = new DatabaseHeader();
            header.DatabaseName = name;
            return header;
        }
    }

    public class DatabaseFieldInfo
    {
        public DatabaseFieldInfo(string name, DatabaseFieldType type)
        {
            Name = name;
            DatabaseFieldType = type;
        }

        public string Name;
        public DatabaseFieldType DatabaseFieldType;
    }

    public class DatabaseFields
    {
        public DatabaseFields(DatabaseHeader header)
        {
            Header = header;
        }

        public readonly DatabaseHeader Header;
        public readonly List<DatabaseFieldInfo> Fields = new List<DatabaseFieldInfo>();

        public void AddField(string name, DatabaseFieldType type)
        {
            Fields.Add(new DatabaseFieldInfo(name, type));
        }
    }

    /// <summary>The host's databases: their headers, fields and stored dates.</summary>
    public static class TableDatabase
    {
        public static readonly Dictionary<string, DatabaseFields> Databases = new Dictionary<string, DatabaseFields>(StringComparer.InvariantCultureIgnoreCase);
        public static readonly Dictionary<string, List<DateTime>> Dates = new Dictionary<string, List<DateTime>>(StringComparer.InvariantCultureIgnoreCase);

        public static List<string> GetDatabases()
        {
            return new List<string>(Databases.Keys);
        }

        public static bool IsDatabaseExist(string name)
        {
            return name != null && Databases.ContainsKey(name);
        }

        public static DatabaseHeader GetDatabaseHeader(string name)
        {
            return IsDatabaseExist(name) ? Databases[name].Header : null;
        }

        public static List<DatabaseFieldInfo> GetFields(string name)
        {
            return IsDatabaseExist(name) ? new List<DatabaseFieldInfo>(Databases[name].Fields) : new List<DatabaseFieldInfo>();
        }

        public static KeyValuePair<bool, string> CreateDatabase(DatabaseFields fields, bool overwrite)
        {
            if (IsDatabaseExist(fields.Header.DatabaseName) && !overwrite)
                return new KeyValuePair<bool, string>(false, "The database already exists.");
            Databases[fields.Header.DatabaseName] = fields;
            return new KeyValuePair<bool, string>(true, string.Empty);
        }

        public static object OpenConnection(DatabaseHeader header)
        {
            return header;
        }

        public static List<DateTime> ReadDatesFromDatabase(object connection, string database, string symbol)
        {
            List<DateTime> dates;
            return Dates.TryGetValue(database + "|" + symbol, out dates) ? dates : new List<DateTime>();
        }
    }

    /// <summary>The host's import settings control: separator, lines to skip, date format, columns.</summary>
    public class CsvImport : UserControl
    {
        private readonly ComboBox separator = new ComboBox();
        private readonly NumericUpDown skip = new NumericUpDown();
        private readonly TextBox dateFormat = new TextBox();
        private readonly TextBox timeFrame = new TextBox();
        private readonly TextBox columns = new TextBox();
        private AsciiSettings loaded = new AsciiSettings();

        public CsvImport()
        {
            separator.DropDownStyle = ComboBoxStyle.DropDownList;
            separator.Items.AddRange(Array.ConvertAll(Enum.GetNames(typeof(ColumnSeparator)), n => (object)n));
            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            AddRow(table, "Separator", separator);
            AddRow(table, "Lines to skip", skip);
            AddRow(table, "Date format", dateFormat);
            AddRow(table, "Time frame (empty: none)", timeFrame);
            AddRow(table, "Columns (database.field, ...)", columns);
            columns.Width = 400;
            Controls.Add(table);
        }

        private static void AddRow(TableLayoutPanel table, string text, Control control)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            table.Controls.Add(label);
            table.Controls.Add(control);
        }

        public void LoadData(AsciiSettings settings)
        {
            loaded = settings ?? new AsciiSettings();
            separator.SelectedItem = loaded.Separator.ToString();
            skip.Value = loaded.NbLinesToSkip;
            dateFormat.Text = loaded.DateCustom;
            timeFrame.Text = loaded.TimeFrame;
            columns.Text = string.Join(", ", loaded.Columns.ConvertAll(c => c.ToString()).ToArray());
        }

        public AsciiSettings SaveData(string name, List<string> databases, List<string> fields)
        {
            AsciiSettings settings = (AsciiSettings)QualaTra.Structs.General.GetClone(loaded);
            if (separator.SelectedItem != null)
                settings.Separator = (ColumnSeparator)Enum.Parse(typeof(ColumnSeparator), (string)separator.SelectedItem);
            // Read from the text, as the plug-in reads its number boxes: under Mono a typed number
            // reaches Value only on Enter or the arrows.
            decimal lines;
            settings.NbLinesToSkip = decimal.TryParse(skip.Text, out lines) ? (int)lines : (int)skip.Value;
            settings.DateCustom = dateFormat.Text;
            settings.TimeFrame = timeFrame.Text.Length == 0 ? null : timeFrame.Text;
            settings.Columns = new List<ColumnSettings>();
            foreach (string column in columns.Text.Split(','))
            {
                string text = column.Trim();
                if (text.Length == 0)
                    continue;
                int dot = text.IndexOf('.');
                settings.Columns.Add(new ColumnSettings(dot < 0 ? string.Empty : text.Substring(0, dot), text.Substring(dot + 1), string.Empty, DatabaseFieldType.Text, 1));
            }
            return settings;
        }
    }

    /// <summary>The host's preview: the lines split into columns.</summary>
    public class CsvOutput : UserControl
    {
        private readonly ListView view = new ListView();

        public CsvOutput()
        {
            view.Dock = DockStyle.Fill;
            view.View = View.Details;
            Controls.Add(view);
        }

        public void Update(string[] lines, string source, ParserClass parser)
        {
            view.Clear();
            foreach (string line in lines)
            {
                string[] values = parser.Split(line);
                while (view.Columns.Count < values.Length)
                    view.Columns.Add("Column " + (view.Columns.Count + 1));
                view.Items.Add(new ListViewItem(values));
            }
        }
    }
}

namespace QualaTra.DataManipulation.ImportGrid
{
    /// <summary>The host's window that shows a parse report.</summary>
    public class ImportGrid : Form
    {
        public ImportGrid(PrimaryParserReport report)
        {
            Text = "Import";
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            foreach (string error in report.LogErrors)
                list.Items.Add(error);
            foreach (KeyValuePair<string, string[]> row in report.Rows)
                list.Items.Add(row.Key + ": " + string.Join(" | ", row.Value));
            Controls.Add(list);
        }
    }
}

// Stand-in for the host program's external price databases, its historical, intraday and tick
// storage, its spreadsheet converter, its translated texts and the `Language` translation table.
using System;
using System.Collections.Generic;
using System.IO;
using QualaTra.Structs;

namespace QualaTra.DataManipulation
{
    public partial interface IExternalDatabase
    {
        string GetName();
        bool DisplaySettingsControl();
    }

    [Serializable]
    public partial class ExternalDatabaseSettings
    {
        public bool AddNewSymbols;
        public bool EnableEOD = true;
        public bool EnableIntraday;
    }

    /// <summary>The host's built-in provider of a price-database folder.</summary>
    [Serializable]
    public class MetastockPlug : IExternalDatabase
    {
        public string GetName()
        {
            return "Metastock";
        }

        public bool DisplaySettingsControl()
        {
            return true;
        }
    }

    /// <summary>The chosen external database and its settings.</summary>
    [Serializable]
    public partial class MyExternalDatabase
    {
        public MyExternalDatabase(IExternalDatabase database)
        {
            Database = database;
            Settings = new ExternalDatabaseSettings();
        }

        public IExternalDatabase Database;
        public ExternalDatabaseSettings Settings;
    }

    public static class ExternalDatabase
    {
        public static MyExternalDatabase Database;
    }

    /// <summary>The quotes of one symbol in the host's historical database.</summary>
    public class AbTickerData
    {
        private readonly TickerStruct ticker;
        private DateTime[] dates = new DateTime[0];

        public AbTickerData(TickerStruct ticker)
        {
            this.ticker = ticker;
        }

        public void ImportHistoricalData()
        {
            List<DateTime> list;
            dates = TickerDataBuilder.Quotes.TryGetValue(ticker.Name ?? string.Empty, out list) ? list.ToArray() : new DateTime[0];
        }

        public DateTime[] GetTVectorDate()
        {
            return dates;
        }
    }

    public static class TickerDataBuilder
    {
        public static readonly Dictionary<string, List<DateTime>> Quotes = new Dictionary<string, List<DateTime>>(StringComparer.InvariantCultureIgnoreCase);
        public static int ExternalDatabaseInitializations;

        public static AbTickerData Create(TickerStruct ticker)
        {
            return ticker == null ? null : new AbTickerData(ticker);
        }

        public static void InitializeExternalDatabase()
        {
            ExternalDatabaseInitializations++;
        }
    }

    /// <summary>The host's converter of spreadsheet files to CSV text.</summary>
    public static class ApplicationConversion
    {
        /// <summary>Converts each sheet to CSV text: (sheet name, CSV text).</summary>
        public static List<KeyValuePair<string, string>> ConvertExcelToCSV(string file, string folder)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            using (FileStream stream = File.OpenRead(file))
            using (ExcelDataReader.IExcelDataReader reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    using (StringWriter writer = new StringWriter())
                    {
                        while (reader.Read())
                        {
                            string[] values = new string[reader.FieldCount];
                            for (int i = 0; i < values.Length; i++)
                                values[i] = Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
                            writer.WriteLine(string.Join(",", values));
                        }
                        result.Add(new KeyValuePair<string, string>(reader.Name, writer.ToString()));
                    }
                } while (reader.NextResult());
            }
            return result;
        }
    }
}

namespace QualaTra.Intraday.QuoteStructs
{
    public class QuoteStructIntraday
    {
        public DateTime[] date = new DateTime[0];
    }

    public class TickData
    {
        public DateTime Date;
    }
}

namespace QualaTra.Intraday.Storage
{
    using QualaTra.Intraday.QuoteStructs;

    public static class IntradayDatabaseStorage
    {
        public static readonly Dictionary<string, List<DateTime>> Quotes = new Dictionary<string, List<DateTime>>(StringComparer.InvariantCultureIgnoreCase);

        public class IntradayReadSettings
        {
            public IntradayReadSettings(int period, bool a, bool b)
            {
            }
        }

        public static QuoteStructIntraday ReadIntradayData(string symbol, int period, DateTime start, DateTime end, IntradayReadSettings settings)
        {
            QuoteStructIntraday quotes = new QuoteStructIntraday();
            List<DateTime> list;
            if (Quotes.TryGetValue(symbol, out list))
                quotes.date = list.ToArray();
            return quotes;
        }
    }

    public class TickDataList
    {
        public List<TickData> List = new List<TickData>();
    }

    public static class TickDatabaseStorage
    {
        public static TickDataList ReadTickData(string symbol, DateTime start, DateTime end, bool a, bool b, int c, int d)
        {
            return new TickDataList();
        }
    }
}

namespace QualaTra.Language
{
    /// <summary>The host's translated texts.</summary>
    public static class Ids
    {
        public const string Apply = "Apply";
        public const string CheckingInternetConnectivity = "Checking the internet connection...";
        public const string Date = "Date";
        public const string DownloadQuotes = "Download quotes";
        public const string Downloading = "Downloading";
        public const string DownloadingNext = "Downloading next";
        public const string ExcelConverterTitle = "Excel";
        public const string Retry = "Retry";
        public const string Symbol = "Symbol";
    }
}

namespace QualaTra.ValmeDex
{
    /// <summary>Stand-in for the host's translation table: hands back its key as text.</summary>
    public static class Language
    {
        public static string Tag(int id)
        {
            return id.ToString();
        }

        public static string T(string text)
        {
            return text;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// A list of rows for a single symbol. The row order is the order in which rows were read from
    /// the data file, and every method here keeps that order.
    /// </summary>
    public class MetaStockTable : List<MetaStockRow>
    {
        public string Symbol;

        public MetaStockTable()
        {
        }

        /// <summary>
        /// Filters the Metastock Table between its begin and end date and returns only the 
        /// rows between these dates.
        /// </summary>
        /// <param name="Start">Starting date to begin found rows.</param>
        /// <param name="End">Ending date acting as end of data returned.</param>
        /// <returns>A MetaStockTable of the rows found between the given start and end dates.</returns>
        public MetaStockTable FilterPeriod(DateTime Start, DateTime End)
        {
            // Both bounds are inclusive. If Start is later than End, or the table is empty, the
            // result is an empty table rather than null. Symbol is not copied to the new table.
            MetaStockTable newTable = new MetaStockTable();
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Day >= Start && this[i].Day <= End)
                {
                    newTable.Add(this[i]);
                }
            }
            return newTable;
        }

        /// <returns>Gets the collection of dates that is contained in the Metastock Table.</returns>
        public List<DateTime> GetDates()
        {
            List<DateTime> dates = new List<DateTime>();
            foreach (MetaStockRow row in this)
            {
                dates.Add(row.Day);
            }
            return dates;
        }
        /// <summary>
        /// Gets a double array of the High value of the Metastock Table.
        /// </summary>
        public double[] GetHighArray()
        {
            double[] arr = new double[Count];
            for (int x = 0; x < arr.Length; x++)
            {
                arr[x] = this[x].High;
            }
            return arr;
        }
        /// <summary>
        /// Gets a double array of the Low value in the Metastock Table.
        /// </summary>
        public double[] GetLowArray()
        {
            double[] arr = new double[Count];
            for (int x = 0; x < arr.Length; x++)
            {
                arr[x] = this[x].Low;
            }

            return arr;
        }
        /// <returns>Gets the Volumes in the MetastockTable as a double array.</returns>
        public double[] GetVolumeArray()
        {
            double[] arr = new double[Count];
            for (int x = 0; x < arr.Length; x++)
            {
                arr[x] = this[x].Volume;
            }

            return arr;
        }
        /// <returns>Gets the Open values in the Metastock Table as a double array.</returns>
        public double[] GetOpenArray()
        {
            double[] arr = new double[Count];
            for (int x = 0; x < arr.Length; x++)
            {
                arr[x] = this[x].Open;
            }

            return arr;
        }
        /// <returns>Gets the Close value in the Metastock Table as a double array.</returns>
        public double[] GetCloseArray()
        {
            double[] arr = new double[Count];
            for (int x = 0; x < arr.Length; x++)
            {
                arr[x] = this[x].Close;
            }
            return arr;
        }

        /// <summary>
        /// Gets a double array object containing the Open and Close columns interspersed in the Metastock Table.
        /// </summary>
        /// <returns>An double array object containing the Open and Close columns interspersed in Metastock Table.</returns>
        public double[] GetOpenCloseArray()
        {
            // The array has two slots per row. For example, rows (O1,C1),(O2,C2) give
            // [O1,C1,O2,C2].
            double[] arr = new double[Count * 2];
            for (int i = 0; i < Count; i++)
            {
                arr[i * 2] = this[i].Open;
                arr[i * 2 + 1] = this[i].Close;
            }
            return arr;
        }
    }


    /// <summary>
    /// Catalog of data files keyed by symbol, with case-insensitive lookup. Intraday files are also
    /// keyed by their period, so one symbol can have several bar sizes.
    /// </summary>
    public class MetaStockStorage
    {
        public Dictionary<string, CatalogEntry> Eod = new Dictionary<string, CatalogEntry>(StringComparer.InvariantCultureIgnoreCase);
        public Dictionary<string, Dictionary<int, CatalogEntry>> Intraday = new Dictionary<string, Dictionary<int, CatalogEntry>>(StringComparer.InvariantCultureIgnoreCase);

        public MetaStockStorage()
        {
        }

        /// <summary>
        /// Add a new CatalogEntry to either the EOD or Intraday Dictionary. This method will only add
        /// the given entry if the symbol in it does not already exist in the corresponding Dictionary.
        /// </summary>
        /// <param name="entry">The CatalogEntry object containing pertinent data on the Symbol
        /// to be added to the EOD or Intraday Dictionary.</param>
        public void Add(CatalogEntry entry)
        {
            // An entry goes to Intraday when its timeframe is "I" in either case; everything else
            // goes to EOD. The first entry for a symbol, or for a symbol and period, is kept and
            // later duplicates are ignored.
            if (String.Compare(entry.timeframe, "I", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Dictionary<int, CatalogEntry> periods;
                if (!Intraday.TryGetValue(entry.symbol, out periods))
                {
                    periods = new Dictionary<int, CatalogEntry>();
                    Intraday.Add(entry.symbol, periods);
                }
                if (!periods.ContainsKey(entry.period))
                {
                    periods.Add(entry.period, entry);
                }
            }
            else
            {
                if (!Eod.ContainsKey(entry.symbol))
                {
                    Eod.Add(entry.symbol, entry);
                }
            }
        }

        /// <summary>
        /// Gets a count of the number of unique symbols in the Storage instances.
        /// </summary>
        /// <returns>Count of unique symbols in the storage.</returns>
        internal int Count()
        {
            // A symbol found in both EOD and Intraday is counted once.
            Dictionary<string, int> symbols = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            foreach (string symbol in Eod.Keys)
            {
                if (!symbols.ContainsKey(symbol))
                {
                    symbols.Add(symbol, 1);
                }
            }
            foreach (string symbol in Intraday.Keys)
            {
                if (!symbols.ContainsKey(symbol))
                {
                    symbols.Add(symbol, 1);
                }
            }
            return symbols.Count;
        }
    }

    public class MetaStockReader
    {
        /// <summary>
        /// Holds the historical and intraday symbol and path data for the Metastock data file folders
        /// found within the Metastock paths set up by the software. Stores the symbol and file 
        /// data in the Storage variable.
        /// </summary>
        public MetaStockStorage Storage;
        /// <summary>
        /// Stores the MetaStockTable for the given symbol.
        /// </summary>
        public Dictionary<String, MetaStockTable> StockCache = new Dictionary<string, MetaStockTable>();

        public MetaStockReader()
        {
            Storage = new MetaStockStorage();
        }

        /// <summary>
        /// Each catalog is parsed in its own try block, so a failure in one still lets the other
        /// load. Errors are logged, not thrown.
        /// </summary>
        public void AddPath(String path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            try
            {
                AddPathEOD(Storage, path);
            }
            catch (Exception e)
            {
                General.WriteLine(LogType.File, LogLevel.Fatal, e.ToString());
            }
            try
            {
                AddPathIntraday_ASCII(Storage, path);

            }
            catch (Exception e)
            {
                General.WriteLine(LogType.File, LogLevel.Fatal, e.ToString());
            }
        }

        public bool IsDataExists(String symbol, bool isHistorical, int period)
        {
            CatalogEntry catInfo;

            if (isHistorical == true)
            {
                if (Storage.Eod.TryGetValue(symbol, out catInfo))
                {
                    return true;
                }
            }
            else
            {
                Dictionary<int, CatalogEntry> periods;
                if (Storage.Intraday.TryGetValue(symbol, out periods))
                {
                    // The periods are sorted in descending order, so the first match is the
                    // largest stored period that does not exceed the requested one.
                    int[] arr = new int[periods.Count];
                    periods.Keys.CopyTo(arr, 0);
                    Array.Sort(arr);
                    Array.Reverse(arr);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (period >= arr[i])
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public MetaStockTable ReadSymbolEOD(String symbol)
        {
            CatalogEntry catInfo;
            if (Storage.Eod.TryGetValue(symbol, out catInfo))
            {
                return ReadSymbol(catInfo);
            }
            return null;
        }

        /// <summary>
        /// On success, period is set to the period actually used. For example, with stored periods
        /// 1, 5 and 15, a request for 10 reads the 5 file and sets period to 5. The method returns
        /// null when no stored period is small enough or when the read fails.
        /// </summary>
        public MetaStockTable ReadSymbolIntraday(String symbol, ref int period)
        {
            Dictionary<int, CatalogEntry> periods;
            if (Storage.Intraday.TryGetValue(symbol, out periods))
            {
                int[] arr = new int[periods.Count];
                periods.Keys.CopyTo(arr, 0);
                Array.Sort(arr);
                Array.Reverse(arr);
                for (int i = 0; i < arr.Length; i++)
                {
                    if (period >= arr[i])
                    {
                        period = arr[i];
                        return ReadSymbol(periods[arr[i]]);
                    }
                }
            }
            return null;
        }


        private MetaStockTable ReadSymbol(CatalogEntry entry)
        {
            try
            {
                MetaStockTable result = new MetaStockTable();
                result.Symbol = entry.symbol;
                using FileStream file = new FileStream(entry.filename, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(file);
                // The first record of the file is a header. Its second ushort is the record count,
                // and that count includes the header itself.
                br.ReadUInt16();
                UInt16 recordCount = br.ReadUInt16();
                int fieldCount = entry.fields.getOffsetValue();
                // Each record is fieldCount × 4 bytes long. The 4 header bytes already read are
                // subtracted, so fieldCount 5 skips 16 more bytes and the first data record starts
                // aligned.
                if (fieldCount == 5)
                {
                    br.ReadBytes(16);
                }
                else if (fieldCount == 6)
                {
                    br.ReadBytes(20);
                }
                else if (fieldCount == 7)
                {
                    br.ReadBytes(24);
                }
                else if (fieldCount == 8)
                {
                    br.ReadBytes(28);
                }
                // The loop starts at 1 because record 0 is the header.
                for (int rowIndex = 1; rowIndex < recordCount; rowIndex++)
                {
                    float fdate;
                    MetaStockRow row = new MetaStockRow();
                    fdate = ReadSingle(br.ReadBytes(4));

                    // Rows whose date decodes to NaN are not added; the rest of the record is
                    // skipped so the next row starts aligned.
                    if (float.IsNaN(fdate))
                    {
                        br.ReadBytes((fieldCount - 1) * 4);
                        continue;
                    }

                    // Fields are read in file order: date, optional time, optional open, high and
                    // low, then close, volume and optional open interest. Changing this order
                    // misaligns every later value.
                    if (entry.fields.isTimeField())
                    {
                        DateTime date = ToDate(fdate);
                        fdate = ReadSingle(br.ReadBytes(4));
                        TimeSpan time = ToTime(fdate);
                        row.Day = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);

                    }
                    else
                    {
                        row.Day = ToDate(fdate);
                    }
                    if (entry.fields.isOpenPrice())
                    {
                        row.Open = ReadSingle(br.ReadBytes(4));
                    }
                    if (entry.fields.isHighField())
                    {
                        row.High = ReadSingle(br.ReadBytes(4));
                    }
                    if (entry.fields.isLowField())
                    {
                        row.Low = ReadSingle(br.ReadBytes(4));
                    }
                    row.Close = ReadSingle(br.ReadBytes(4));
                    row.Volume = ReadSingle(br.ReadBytes(4));
                    if (entry.fields.isOpenInterest())
                    {
                        row.OpenInterest = ReadSingle(br.ReadBytes(4));
                    }

                    result.Add(row);
                }
                br.Close();
                file.Close();
                return result;
            }
            catch (Exception ex)
            {
                General.WriteLine(LogType.File, LogLevel.Fatal, ex.ToString());
                return null;
            }
        }

        private void AddPathEOD(MetaStockStorage storage, String path)
        {
            // Master holds 53-byte records, and the header takes one record's space: 1 count byte,
            // 3 bytes, then 49 bytes.
            String fnMaster = path + "\\Master";
            if (!File.Exists(fnMaster))
            {
                return;
            }
            using FileStream fsMaster = new FileStream(fnMaster, FileMode.Open, FileAccess.Read);
            BinaryReader brMaster = new BinaryReader(fsMaster);
            int numSecurities;

            // The count is a single byte, so this catalog lists at most 255 securities.
            numSecurities = brMaster.ReadByte();

            brMaster.ReadByte();
            brMaster.ReadByte();
            brMaster.ReadByte();
            brMaster.ReadBytes(49);
            for (int i = 0; i < numSecurities; i++)
            {
                CatalogEntry ce = new CatalogEntry();

                ce.filename = String.Format("{0}\\F{1}.MWD", path, brMaster.ReadByte());
                if (!File.Exists(ce.filename))
                {
                    // The rest of the skipped record is 52 bytes, which keeps the reader aligned
                    // on the next record.
                    brMaster.ReadBytes(52);
                    continue;
                }

                brMaster.ReadInt16();
                brMaster.ReadByte();
                int fieldCount = brMaster.ReadByte();
                brMaster.ReadInt16();
                ce.stockname = ReadString(brMaster.ReadBytes(16)).Trim();
                brMaster.ReadInt16();
                ce.StartDate = ToDate(ReadSingle(brMaster.ReadBytes(4)));
                ce.EndDate = ToDate(ReadSingle(brMaster.ReadBytes(4)));
                ce.timeframe = ReadString(brMaster.ReadBytes(1));
                // All optional fields start enabled and are then removed by type. Intraday with
                // flag 7 has no open interest. EOD never has a time field, and with flag 6 it has
                // no open interest.
                Fields f = new Fields(0);
                f.setOpenPrice(true);
                f.setHighField(true);
                f.setLowField(true);
                f.setTimeField(true);
                f.setOpenInterest(true);
                if (ce.timeframe == "I")
                {
                    if (fieldCount == 7)
                    {
                        f.setOpenInterest(false);
                    }
                }
                else
                {
                    f.setTimeField(false);
                    if (fieldCount == 6)
                    {
                        f.setOpenInterest(false);
                    }
                }
                ce.fields = f;
                ce.period = brMaster.ReadInt16();
                ce.symbol = ReadString(brMaster.ReadBytes(14)).Trim();
                brMaster.ReadByte();
                brMaster.ReadByte();
                brMaster.ReadByte();
                storage.Add(ce);
            }
            brMaster.Close();
            fsMaster.Close();
        }

        private void AddPathIntraday(MetaStockStorage storage, String path)
        {
            String fnMaster = path + "\\MASTER";
            if (!File.Exists(fnMaster))
            {
                return;
            }
            using FileStream fsMaster = new FileStream(fnMaster, FileMode.Open, FileAccess.Read);
            BinaryReader brMaster = new BinaryReader(fsMaster);

            int numSecurities = brMaster.ReadUInt16();

            brMaster.ReadUInt16(); // unknown

            brMaster.ReadBytes(188);

            for (int i = 0; i < numSecurities; i++)
            {
                CatalogEntry ce = new CatalogEntry();

                UInt16 number = BitConverter.ToUInt16(brMaster.ReadBytes(2), 0);
                ce.filename = String.Format("{0}\\F{1}.MWD", path, brMaster.ReadByte());

                if (!File.Exists(ce.filename))
                {
                    brMaster.ReadBytes(189);
                    continue;
                }
                brMaster.ReadBytes(3);
                ce.fields = new Fields(brMaster.ReadByte());

                brMaster.ReadBytes(2);
                brMaster.ReadBytes(2);
                ce.symbol = ReadString(brMaster.ReadBytes(14));
                brMaster.ReadBytes(7);

                ce.stockname = ReadString(brMaster.ReadBytes(16)).Trim();

                brMaster.ReadBytes(12);
                ce.timeframe = ReadString(brMaster.ReadBytes(1));

                brMaster.ReadBytes(3);
                brMaster.ReadSingle();
                brMaster.ReadBytes(4);
                brMaster.ReadSingle();
                brMaster.ReadBytes(116);
                storage.Add(ce);
            }
            brMaster.Close();
            fsMaster.Close();
        }

        private void AddPathIntraday_ASCII(MetaStockStorage storage, String path)
        {
            // secmaster.lst uses 150-byte records. The header is 10 + 2 + 138 bytes, and each
            // record is 67 bytes read before the file check plus 83 after it.
            String fnMaster = path + "\\secmaster.lst";
            if (!File.Exists(fnMaster))
            {
                return;
            }
            using FileStream fsMaster = new FileStream(fnMaster, FileMode.Open, FileAccess.Read);
            BinaryReader brMaster = new BinaryReader(fsMaster);

            brMaster.ReadBytes(10);

            int numSecurities = brMaster.ReadUInt16();
            brMaster.ReadBytes(138);

            for (int i = 0; i < numSecurities; i++)
            {
                CatalogEntry ce = new CatalogEntry();
                brMaster.ReadByte();
                ce.symbol = ReadString(brMaster.ReadBytes(15));
                ce.stockname = ReadString(brMaster.ReadBytes(46)).Trim();
                ce.timeframe = ReadString(brMaster.ReadBytes(1));

                ce.period = brMaster.ReadInt16();
                ce.filename = String.Format("{0}\\F{1}.MWD", path, brMaster.ReadUInt16());

                if (!File.Exists(ce.filename))
                {
                    // Skips the remaining 83 bytes so the next record starts aligned.
                    brMaster.ReadBytes(83);
                    continue;
                }

                brMaster.ReadBytes(3);
                byte flags = brMaster.ReadByte();
                ce.fields = new Fields(flags);
                brMaster.ReadBytes(9);

                brMaster.ReadUInt32();
                brMaster.ReadBytes(20);
                brMaster.ReadUInt32();
                // Dates in this catalog are integers in YYYYMMDD form, not floats.
                ce.StartDate = ToDate(brMaster.ReadUInt32());

                brMaster.ReadUInt32();
                ce.EndDate = ToDate(brMaster.ReadUInt32());
                brMaster.ReadBytes(30);
                storage.Add(ce);
            }
            brMaster.Close();
            fsMaster.Close();
        }


        /// <summary>
        /// Reads ASCII text up to the first zero byte, or the whole array when there is none.
        /// </summary>
        private static String ReadString(byte[] arr)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();

            var length = 0;
            for (length = 0; length < arr.Length; length++)
            {
                if (arr[length] == 0)
                {
                    break;
                }
            }
            return ascii.GetString(arr, 0, length);
        }

        // Converts the given single to a date object.
        private static DateTime ToDate(float fDate)
        {
            // The value is a date in YYYMMDD form with the year counted from 1900. For example,
            // 1230415 gives day 15, month 4 and year 123 + 1900 = 2023.
            int iDate = (int)fDate;
            int iDay = iDate % 100;
            iDate /= 100;
            int iMonth = iDate % 100;
            int iYear = iDate / 100 + 1900;
            if (iDay < 1 || iMonth < 1 || iYear < 1900 || iDay > 31 || iMonth > 12)
            {
                // A day, month or year out of range returns 1 January 1870 instead of throwing.
                return new DateTime(1870, 1, 1);
            }
            return new DateTime(iYear, iMonth, iDay);
        }

        /// <summary>
        /// Converts the given float value, fDate, to a TimeSpan object.
        /// </summary>
        private static TimeSpan ToTime(float fDate)
        {
            // The value is a time in HHMMSS form. For example, 143000 gives 14:30. Seconds are
            // dropped.
            int iDate = (int)fDate;
            int iHour = iDate / 10000;
            int iMinute = (iDate % 10000) / 100;
            return new TimeSpan(iHour, iMinute, 0);
        }

        /// <summary>
        /// Converts the given 4 byte array to a single value.  If the given array is null or not 4
        /// bytes long, single.NaN is returned.  If the 4th byte is 0, 0 is returned; if it is 1 or 2,
        /// single.NaN is returned.  Otherwise the converted value is returned.
        /// </summary>
        /// <param name="arr">Four byte array to convert to single.</param>
        /// <returns>Returns the single value of the given 4 byte array.</returns>
        private static float ReadSingle(byte[] arr)
        {
            if (arr == null || arr.Length != 4)
            {
                return float.NaN;
            }
            // Byte 3 is the exponent. An exponent of 0 means zero, and exponents 1 and 2 are
            // treated as missing values because subtracting 2 from them leaves no valid exponent.
            if (arr[3] == 0)
            {
                return 0;
            }
            if (arr[3] <= 2)
            {
                return float.NaN;
            }

            uint ui = BitConverter.ToUInt32(arr, 0);
            // Subtracts 2 from the exponent byte and moves it to bits 23–30, moves the sign from
            // bit 23 to bit 31, and keeps bits 0–22 as the mantissa. For example, 0x81000000
            // becomes 0x7F000000 >> 1 = 0x3F800000, which is 1.0f.
            ui = (((ui - 0x02000000) & 0xFF000000) >> 1) | ((ui & 0x00800000) << 8) | (ui & 0x007FFFFF);
            byte[] b = BitConverter.GetBytes(ui);
            return BitConverter.ToSingle(b, 0);
        }
        /// <summary>
        /// Converts the given uint value to a DateTime object.
        /// </summary>
        /// <param name="uDate">The integer value representing the new DateTime object.</param>
        /// <returns>A DateTime object representing the given uint.</returns>
        private static DateTime ToDate(uint uDate)
        {
            // There is no range check here, so a malformed value makes the DateTime constructor
            // throw. The exception then propagates to the caller of the catalog read.
            uint uiDate = uDate;
            int iDay = (int)uiDate % 100;
            uiDate /= 100;
            int iMonth = (int)uiDate % 100;
            // The year is read as four digits, with no 1900 offset.
            int iYear = (int)uiDate / 100;
            return new DateTime(iYear, iMonth, iDay);
        }
    }

}

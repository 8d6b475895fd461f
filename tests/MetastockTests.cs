/*
 * Checks two paths into the Metastock support on the shared test host. The first test drives the
 * external-database dialog through answers that Dialogs.When registers before each modal click. It
 * chooses Metastock with intraday on, clears it again, and resets the static
 * ExternalDatabase.Database at the end. The second test builds a price folder in a temporary
 * directory: a master list, a catalog file and three data files written through MasterRecord,
 * WriteData and Mbf. It then runs a METASTOCK download step over that folder and reads the parsed
 * rows back from ParserClass.Imported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QualaTra;
using QualaTra.DataManipulation;
using QualaTra.Structs;
using QualaTra.ValmeDex;
using QualaTra.ValmeDex.Metastock;
using Xunit;

namespace ValmeDex.Tests
{
    /// <summary>
    /// Joins the "Host" collection, whose definition turns off parallel runs, so these tests don't
    /// run alongside others that use the single TestHost.
    /// </summary>
    [Collection("Host")]
    public class MetastockTests
    {
        /// <summary>
        /// The answer is registered before the click because the click shows the dialog modally and
        /// doesn't return until it closes. The timer from Dialogs.When fires inside that modal loop
        /// and runs the answer.
        /// </summary>
        private static void OpenDialog(Action<ExternalDatabaseForm> answer)
        {
            Dialogs.When(f => f is ExternalDatabaseForm, f => answer((ExternalDatabaseForm)f));
            TestHost.Tools(Tr._(0x6c687aff)).PerformClick();
        }

        [Fact]
        public void ExternalDatabaseDialogKeepsTheChosenProvider()
        {
            TestHost.Start();
            // The counter is static and earlier tests may have raised it, so the check compares
            // against its value now: one more after OK, not a fixed count.
            int initializations = TickerDataBuilder.ExternalDatabaseInitializations;
            bool settingsShown = false, tickedAgain = false;
            try
            {
                OpenDialog(form =>
                {
                    Dialogs.Find<CheckBox>(form, "radMetastock").Checked = true;
                    // Read after radMetastock is ticked, so a passing assertion means the settings
                    // button is visible once Metastock is chosen.
                    settingsShown = Dialogs.Find<Button>(form, "btnMetastockSettings").Visible;
                    // Registered before the settings button is clicked, for the same modal reason
                    // as in OpenDialog; it ticks intraday and confirms.
                    Dialogs.When(f => f is ExternalDatabaseSettingsForm, settings =>
                    {
                        Dialogs.Find<CheckBox>(settings, "checkIntraday").Checked = true;
                        Dialogs.Find<Button>(settings, "btnOk").PerformClick();
                    });
                    Dialogs.Find<Button>(form, "btnMetastockSettings").PerformClick();
                    Dialogs.Find<Button>(form, "btnOk").PerformClick();
                });

                Assert.True(settingsShown);
                Assert.Equal("Metastock", ExternalDatabase.Database.Database.GetName());
                Assert.True(ExternalDatabase.Database.Settings.EnableIntraday);
                Assert.Equal(initializations + 1, TickerDataBuilder.ExternalDatabaseInitializations);
                // With a database chosen, DeserializeManager gives back a MyExternalDatabase;
                // after the database is cleared, the same call gives string.Empty.
                Assert.Same(typeof(MyExternalDatabase), TickerManagement.DeserializeManager(Tr._(0x6c686aaf), Tr._(0x6c683d95), true, true).GetType());

                OpenDialog(form =>
                {
                    // The second opening shows whether the first choice survived; unticking it and
                    // pressing OK then clears the database.
                    tickedAgain = Dialogs.Find<CheckBox>(form, "radMetastock").Checked;
                    Dialogs.Find<CheckBox>(form, "radMetastock").Checked = false;
                    Dialogs.Find<Button>(form, "btnOk").PerformClick();
                });

                Assert.True(tickedAgain);
                Assert.Null(ExternalDatabase.Database);
                Assert.Equal(string.Empty, TickerManagement.DeserializeManager(Tr._(0x6c686aaf), Tr._(0x6c683d95), true, true));
            }
            finally
            {
                // ExternalDatabase.Database is static, so it is reset even when an assertion
                // fails; otherwise later tests in the collection would start with Metastock
                // chosen.
                ExternalDatabase.Database = null;
            }
        }

        /// <summary>A number as the price-database files hold it (4-byte MBF single).</summary>
        private static byte[] Mbf(float value)
        {
            uint ieee = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            // The IEEE exponent byte moves to the top byte with 2 added, the sign goes to bit 23,
            // and the 23 mantissa bits stay. For 1.0f, 0x3F800000 has exponent 127, which gives
            // 129 = 0x81 and the result 0x81000000. For NaN, exponent 255 becomes 257, and its
            // ninth bit is shifted out of the 32 bits.
            return BitConverter.GetBytes((((ieee >> 23) & 0xFF) + 2) << 24 | (ieee >> 31) << 23 | (ieee & 0x7FFFFF));
        }

        private static void WriteData(string file, int fields, params float[][] rows)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                // The header is the size of one row, fields × 4 bytes. It is zero except for bytes
                // 2–3, which hold the record count with the header included: three rows give 4.
                byte[] header = new byte[fields * 4];
                BitConverter.GetBytes((ushort)(rows.Length + 1)).CopyTo(header, 2);
                writer.Write(header);
                // Rows follow the header with no separator, each value as four Mbf bytes, so every
                // row needs exactly `fields` values for the records to line up.
                foreach (float[] row in rows)
                    foreach (float value in row)
                        writer.Write(Mbf(value));
            }
        }

        /// <summary>
        /// Builds a 53-byte master entry: file number at 0, field count at 4, time frame at 33, and
        /// the symbol at both 7 and 36. The test pairs file number n with the data file Fn.MWD it
        /// writes.
        /// </summary>
        private static byte[] MasterRecord(byte fileNumber, byte fields, char timeframe, string symbol)
        {
            byte[] record = new byte[53];
            record[0] = fileNumber;
            record[4] = fields;
            // Symbols here are seven characters. A symbol longer than 17 would run past the 53
            // bytes at offset 36 and make CopyTo throw.
            System.Text.Encoding.ASCII.GetBytes(symbol).CopyTo(record, 7);
            record[33] = (byte)timeframe;
            System.Text.Encoding.ASCII.GetBytes(symbol).CopyTo(record, 36);
            return record;
        }

        [Fact]
        public void MetastockStepGivesOneContentPerSymbol()
        {
            TestHost.Start();
            // A fresh folder per run keeps Master, catalog and data files from earlier runs out of
            // the download.
            string folder = Path.Combine(Path.GetTempPath(), "ms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Each symbol ends with the folder's last four hex characters, so this run's rows can
            // be picked out of ParserClass.Imported even if it holds content from other downloads.
            string daily = "MSD" + folder.Substring(folder.Length - 4), intraday = "MSI" + folder.Substring(folder.Length - 4);
            using (BinaryWriter master = new BinaryWriter(File.Create(Path.Combine(folder, "Master"))))
            {
                byte[] header = new byte[53];
                // Set to 2, matching the two entries written after it.
                header[0] = 2;
                master.Write(header);
                // Entry 1 is daily with 7 fields and entry 2 is intraday with 8, matching the row
                // widths of F1.MWD and F2.MWD below.
                master.Write(MasterRecord(1, 7, 'D', daily));
                master.Write(MasterRecord(2, 8, 'I', intraday));
            }
            // daily: date, open, high, low, close, volume, open interest; a row with a missing date
            // is left out
            WriteData(Path.Combine(folder, "F1.MWD"), 7, new float[] { 1240102, 10, 12, 9.5f, 11.25f, 1000, 0 }, new float[] { float.NaN, 1, 1, 1, 1, 1, 0 }, new float[] { 1240103, 11, 13, 10, 12.5f, 2000, 0 });
            // intraday: date, time, open, high, low, close, volume, open interest
            WriteData(Path.Combine(folder, "F2.MWD"), 8, new float[] { 1240102, 93000, 20, 21, 19, 20.5f, 300, 0 });
            // the intraday catalog: one entry, time frame 'I', period 1, file number 3, all fields
            string listed = "MSL" + folder.Substring(folder.Length - 4);
            // Offsets 212, 213 and 215 carry the time frame, period and file number named above.
            // File number 3 is what pairs this entry with F3.MWD.
            byte[] secmaster = new byte[300];
            secmaster[10] = 1;
            System.Text.Encoding.ASCII.GetBytes(listed).CopyTo(secmaster, 151);
            secmaster[212] = (byte)'I';
            secmaster[213] = 1;
            secmaster[215] = 3;
            secmaster[220] = 248;
            // The catalog dates are eight-digit numbers. In the data files, 1240102 stands for the
            // same day and comes out as 01/02/2024 in the assertion below.
            BitConverter.GetBytes(20240102u).CopyTo(secmaster, 258);
            BitConverter.GetBytes(20240102u).CopyTo(secmaster, 266);
            File.WriteAllBytes(Path.Combine(folder, "secmaster.lst"), secmaster);
            // Both rows share the date and differ in time: 100000 and 101500 come out as 10:00:00
            // and 10:15:00.
            WriteData(Path.Combine(folder, "F3.MWD"), 8, new float[] { 1240102, 100000, 30, 31, 29, 30.5f, 400, 0 }, new float[] { 1240102, 101500, 31, 32, 30, 31.5f, 500, 0 });

            DownloadItem item = new DownloadItem();
            item.Category = "MetastockTests";
            item.Name = daily;
            // The step's URL is the folder itself; with ContentType.METASTOCK the download reads
            // the files written there.
            UrlStep step = new UrlStep(folder);
            step.ContentType = ContentType.METASTOCK;
            step.Settings = new AsciiSettings();
            item.UrlSteps.Add(step);
            // Saved first because DownloadDataDirectly is given only the category and name.
            PlugIn.DownloadItemList.SaveItem(item);
            bool done = false;

            // The callback sets done when the download ends; the test then waits on it while
            // window messages run.
            PlugIn.DownloadDataDirectly(item.Category, item.Name, null, true, s => done = true, null, null);

            Assert.True(TestHost.WaitFor(() => done));
            List<ImportedContent> contents = new List<ImportedContent>();
            List<string> lines = new List<string>();
            // The shared list is walked under its lock. A content is counted once however many of
            // its rows match.
            lock (ParserClass.Imported)
                foreach (ImportedContent content in ParserClass.Imported)
                    foreach (string[] row in content.Rows)
                        if (row[0] == daily || row[0] == intraday || row[0] == listed)
                        {
                            lines.Add(string.Join(",", row));
                            if (!contents.Contains(content))
                                contents.Add(content);
                        }
            // Three contents, one per symbol, and five rows. The NaN-dated daily row is dropped,
            // leaving two daily rows, one intraday row and two from the catalog's file. The
            // intraday time 93000 comes out as 09:30:00.
            Assert.Equal(3, contents.Count);
            Assert.Equal(new string[] {
                daily + ",01/02/2024 00:00:00,10,12,9.5,11.25,1000,0",
                daily + ",01/03/2024 00:00:00,11,13,10,12.5,2000,0",
                intraday + ",01/02/2024 09:30:00,20,21,19,20.5,300,0",
                listed + ",01/02/2024 10:00:00,30,31,29,30.5,400,0",
                listed + ",01/02/2024 10:15:00,31,32,30,31.5,500,0" }, lines);
        }
    }
}

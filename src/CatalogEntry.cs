/*
 * Public fields describing one file-list entry: its file name, symbol, stock name, timeframe,
 * period, fields and date range.
 */
namespace QualaTra.ValmeDex
{
  using System;
  using System.Windows.Forms;

  using QualaTra.AzSystem;
  using QualaTra.DataManipulation;

  //! Wpis w wykazie plików.
  public class CatalogEntry
  {
    public string filename;
    public string symbol;
    public string stockname;
    public string timeframe;
    public int period;
    public Fields fields;

    public DateTime StartDate;
    public DateTime EndDate;
  }
}

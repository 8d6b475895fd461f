/*
 * Holds a list of MetaStockTable series with helpers that return new collections and leave this
 * one unchanged. FilterPeriod applies each table's own period filter and restores its symbol on
 * the result. IntersectDates keeps only the rows whose day occurs in every table.
 */
using System;
using System.Collections.Generic;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
  #region MetaStockCollection
  public class MetaStockCollection : List<MetaStockTable>
  {
    public MetaStockCollection()
    {
    }
    /// <summary>
    /// We take the same days as between start and end for all instruments
    /// </summary>
    public MetaStockCollection FilterPeriod(DateTime Start, DateTime End)
    {
      MetaStockCollection sortieST = new MetaStockCollection();
      foreach (MetaStockTable st in this)
      {
        MetaStockTable result = st.FilterPeriod(Start, End);
        result.Symbol = st.Symbol;
        sortieST.Add(result);
      }
      return sortieST;
    }
    public MetaStockCollection IntersectDates()
    {
      // Reading this[0] throws on an empty collection. The first table is then intersected with
      // itself, which leaves its dates as they are.
      List<DateTime> all = this[0].GetDates();
      foreach (MetaStockTable st in this)
      {
        all = IntersectLists(all, st.GetDates());
      }

      MetaStockCollection sortieST = new MetaStockCollection();
      foreach (MetaStockTable st in this)
      {
        MetaStockTable sharedTable = new MetaStockTable();
        sharedTable.Symbol = st.Symbol;

        foreach (MetaStockRow sr in st)
        {
          if (all.Contains(sr.Day))
          {
            //So we add it
            sharedTable.Add(sr);
          }
        }
        sortieST.Add(sharedTable);
      }
      return sortieST;
    }
    /// <summary>
    /// Keeps the days of first that also occur in second, in first's order. For example, {1,2,3}
    /// and {2,3,4} give {2,3}. Each lookup scans the list, so the cost grows with the product of
    /// the two lengths.
    /// </summary>
    private static List<DateTime> IntersectLists(List<DateTime> first, List<DateTime> second)
    {
      List<DateTime> result = new List<DateTime>();
      foreach (DateTime day in first)
      {
        if (second.Contains(day))
        {
          result.Add(day);
        }
      }
      return result;
    }
  }
  #endregion MetaStockCollection
}

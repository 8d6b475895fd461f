namespace QualaTra.ValmeDex
{
  using System;
  using System.Collections.Generic;

  #region Public enumeration types

  //! Typ daty początkowej.
  public enum StartDateType
  {
    Custom,                   //!< Wybrana data.
    EndDateMinus,             //!< Dzisiaj minus dni.
    /// <summary>
    /// The date list treats this as starting today.
    /// </summary>
    LastDownloadedDate
  }

  //! Typ daty końcowej.
  public enum EndDateType
  {
    Custom,                  //!< Wybrana data.
    TodayMinus              //!< Dzisiaj minus dni.
  }

  #endregion

  #region Serializable classes

  //! Obiekt zawierający ustawienia do tworzenia profili z datami.
  [Serializable]
  public class CreateDatesSettings
  {
    //! Konstruktor domyślny.
    public CreateDatesSettings()
    {
      // Default range covers the year up to now, one entry per day.
      StartDate = DateTime.Now.AddYears(-1);
      EndDate = DateTime.Now;
      Interval = "CoDzień";
      Format = "CURRENCY";
    }

    //! Interwał.
    public string Interval { get; set; }
    //! Format nazwy docelowego pliku.
    public string Format { get; set; }
    //! Typ daty początkowej.
    public StartDateType StartDateType { get; set; }
    //! Typ daty końcowej.
    public EndDateType EndDateType { get; set; }
    //! Początkowa data.
    public DateTime StartDate { get; set; }
    //! Końcowa data.
    public DateTime EndDate { get; set; }
    //! Offset od dzisiaj do daty początkowej.
    public int StartDateOffset { get; set; }
    //! Offset od dzisiaj do daty końcowej.
    public int EndDateOffset { get; set; }
    //! Czy pomijać weekend.
    public bool SkipWeekend { get; set; }

    //! Obliczyć wszystkie daty do utworzenia.
    internal List<string> CalculateDates()
    {
      List<string> dateByFormat = new List<string>();

      //! Wszystkie przetworzone daty.
      foreach(DateTime dt in CalculateDateList())
        dateByFormat.Add(GetDateByFormat(dt));

      return dateByFormat;
    }

    //! Obliczyć listę dat.
    private List<DateTime> CalculateDateList()
    {
      DateTime lowerDateLimit, upperDateLimit;
      List<DateTime> list = new List<DateTime>();

      // ------------------------
      upperDateLimit = DateTime.Now;

      // pierwsza kontrolka i zestaw dat.
      switch(this.EndDateType)
      {
      case EndDateType.Custom:
        upperDateLimit = this.EndDate;
        break;
      case EndDateType.TodayMinus:
        // Counts back from the current time, e.g. an offset of 3 on the 10th gives the 7th.
        upperDateLimit = DateTime.Now.AddDays(-this.EndDateOffset);
        break;
      }

      // ------------------------
      // druga kontrolka i zestaw dat.
      lowerDateLimit = DateTime.Now;

      switch(this.StartDateType)
      {
      case StartDateType.Custom:
        lowerDateLimit = this.StartDate;
        break;
      case StartDateType.LastDownloadedDate:
        lowerDateLimit = DateTime.Now;
        break;
      case StartDateType.EndDateMinus:
        // Counts back from the end limit chosen above, so the end must be worked out first.
        lowerDateLimit = upperDateLimit.AddDays(-this.StartDateOffset);
        break;
      }

      // The time of day is kept, so an end of now includes today only if the start time of day is
      // not later.
      DateTime iterDate = lowerDateLimit;


      // --------------------

      switch(this.Interval)
      {
      case "CoRok":
        // If the start is after the end, the list stays empty.
        while(iterDate <= upperDateLimit)
        {
          // Weekend dates are dropped but the step stays the same, so a yearly or weekly series
          // landing on Saturday never yields an entry.
          if(!this.SkipWeekend || (iterDate.DayOfWeek != DayOfWeek.Saturday && iterDate.DayOfWeek != DayOfWeek.Sunday))
            list.Add(iterDate);
          iterDate = iterDate.AddYears(1);
        }
        break;

      case "CoMiesiąc":
        int months = 0;
        while(iterDate <= upperDateLimit)
        {
          if(!this.SkipWeekend || (iterDate.DayOfWeek != DayOfWeek.Saturday && iterDate.DayOfWeek != DayOfWeek.Sunday))
            list.Add(iterDate);
          // AddMonths clips to the month's length, so each step counts from the start: 31 January
          // gives 28 or 29 February and then 31 March again.
          iterDate = lowerDateLimit.AddMonths(++months);
        }
        break;

      case "CoTydzień":
        while(iterDate <= upperDateLimit)
        {
          if(!this.SkipWeekend || (iterDate.DayOfWeek != DayOfWeek.Saturday && iterDate.DayOfWeek != DayOfWeek.Sunday))
            list.Add(iterDate);
          iterDate = iterDate.AddDays(7);
        }
        break;

      case "CoDzień":
        while(iterDate <= upperDateLimit)
        {
          if(!this.SkipWeekend || (iterDate.DayOfWeek != DayOfWeek.Saturday && iterDate.DayOfWeek != DayOfWeek.Sunday))
            list.Add(iterDate);
          iterDate = iterDate.AddDays(1);
        }
        break;
      }

      return list;
    }

    //! Uzyskać datę z bieżącej konfiguracji
    internal DateTime CalculateDateFromName(string name)
    {
      // Recomputes the whole list; the first date whose formatted name matches wins when several
      // share a name.
      foreach(DateTime dt in CalculateDateList())
        if(GetDateByFormat(dt) == name)
          return dt;

      // 1 January 1900 marks a name that matches no date in the current range.
      return new DateTime(1900, 1, 1);
    }

    //! Uzyskać format daty na podstawie bieżącego formatu.
    private string GetDateByFormat(DateTime date)
    {
      // Order matters: YYYY before YY and MM before M, DD before D, or a four-digit year would be
      // cut into two two-digit halves. Any M or D letters left in the pattern, such as in
      // CURRENCY, are also replaced, e.g. 5 March gives CURRENCY as CUR3ENCY? only where M or D
      // appears.
      return this.Format.Replace("YYYY", date.Year.ToString())
          .Replace("YY", date.Year.ToString().Substring(2, 2))
          .Replace("MM", (date.Month.ToString().Length == 1) ? "0" + date.Month.ToString() : date.Month.ToString())
          .Replace("M", date.Month.ToString())
          .Replace("DD", (date.Day.ToString().Length == 1) ? "0" + date.Day.ToString() : date.Day.ToString())
          .Replace("D", date.Day.ToString());
    }
  }

  #endregion
}

/*
 * Checks date-list generation and RFC 822 parsing. CreateDatesSettings turns a range and a format
 * into date names and back, and Rfc822DateTime.FromString converts zone-stamped text to universal
 * time.
 */
using System;
using QualaTra.ValmeDex;
using Xunit;

namespace ValmeDex.Tests
{
    public class DatesTests
    {
        [Fact]
        public void DailyListSkipsWeekendsAndFormatsNames()
        {
            CreateDatesSettings settings = new CreateDatesSettings();
            settings.StartDate = new DateTime(2024, 1, 5);
            settings.EndDate = new DateTime(2024, 1, 9);
            settings.Format = "YYYYMMDD";
            settings.SkipWeekend = true;

            // 5 January 2024 is a Friday, so with SkipWeekend the 6th and 7th drop out, leaving 5,
            // 8 and 9.
            Assert.Equal(new[] { "20240105", "20240108", "20240109" }, settings.CalculateDates());
            Assert.Equal(new DateTime(2024, 1, 8), settings.CalculateDateFromName("20240108"));
        }

        [Fact]
        public void StartCountedBackFromTheEndDate()
        {
            CreateDatesSettings settings = new CreateDatesSettings();
            settings.EndDate = new DateTime(2024, 3, 10);
            settings.StartDateType = StartDateType.EndDateMinus;
            // The start is the end date minus two days, which is 8 March. SkipWeekend is not set,
            // so 9 and 10 March are kept even though they fall on a weekend.
            settings.StartDateOffset = 2;
            settings.Format = "DD";

            Assert.Equal(new[] { "08", "09", "10" }, settings.CalculateDates());
        }

        [Fact]
        public void Rfc822DatesAreReadAsUniversalTime()
        {
            // GMT needs no shift, so the time is unchanged.
            Assert.Equal(new DateTime(2024, 1, 2, 15, 4, 5), Rfc822DateTime.FromString("Tue, 02 Jan 2024 15:04:05 GMT"));
            // A zone name the framework does not read: its offset from the table, seconds kept.
            Assert.Equal(new DateTime(2024, 7, 2, 19, 4, 5), Rfc822DateTime.FromString("Tue, 02 Jul 2024 15:04:05 EDT"));
        }
    }
}

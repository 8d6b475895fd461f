/*
 * Turns a date string that ends in a zone mark into a DateTime. FromString first gives the whole
 * string to Convert.ToDateTime and returns that value, shifted to UTC for two marks. When that
 * parse throws, it parses the text before the last space and moves the value by a numeric offset
 * or by a fixed hour count picked from the zone letters. Errors from the second parse or from
 * reading offset digits reach the caller.
 */
using System;

namespace QualaTra.ValmeDex
{
    public class Rfc822DateTime
    {
        /// <summary>
        /// FromString is static and reads no fields, so no instance is needed to call it.
        /// </summary>
        public Rfc822DateTime() { }

        /// <summary>
        /// A null date throws from LastIndexOf before the try is entered, so the error reaches the
        /// caller rather than the fallback.
        /// </summary>
        public static DateTime FromString(string date)
        {
            // Position of the last space; the text after it is taken as the zone mark, so a date
            // with no space gives -1 and the whole string becomes the mark.
            int lastSpace = date.LastIndexOf(' ');
            DateTime result;

            try
            {
                // Convert.ToDateTime parses with the current culture; when it throws, for example
                // a FormatException on a mark it cannot read, the empty catch below swallows the
                // error and control moves to the fallback parse.
                result = Convert.ToDateTime(date);
                // Only the exact suffixes "GMT" and "CDT" after the last space get converted here;
                // any other text the parser accepts is returned as parsed, in local time.
                if (date.Substring(lastSpace + 1) == "GMT")
                {
                    // ToUniversalTime treats any value not already marked UTC as machine-local
                    // time, so the shift uses the machine's own offset rather than the mark's.
                    result = result.ToUniversalTime();
                }
                else if (date.Substring(lastSpace + 1) == "CDT")
                {
                    result = result.ToUniversalTime();
                }

                return (result);
            }
            catch(Exception)
            {
                
            }

            // Parses only the part before the last space, so the zone mark is dropped and read
            // below.
            result = Convert.ToDateTime(date.Substring(0, lastSpace));

            // Numeric offsets read as sign, two hour digits, two minute digits right after the
            // space; e.g. "+0130" subtracts 1 h then 30 min.
            if (date[lastSpace + 1] == '+')
            {
                // Characters two to five after the space must be digits; a shorter or non-numeric
                // offset makes Substring or Convert.ToInt32 throw to the caller.
                int hours = Convert.ToInt32(date.Substring(lastSpace + 2, 2));
                // A plus offset means the clock runs ahead of UTC, so both the hours and the
                // minutes are taken away.
                result = result.AddHours(-hours);
                int minutes = Convert.ToInt32(date.Substring(lastSpace + 4, 2));
                result = result.AddMinutes(-minutes);
            }
            else if (date[lastSpace + 1] == '-')
            {
                int hours = Convert.ToInt32(date.Substring(lastSpace + 2, 2));
                // A minus offset is added back: "-0500" adds 5 hours and 0 minutes, so 10:00
                // becomes 15:00.
                result = result.AddHours(hours);
                int minutes = Convert.ToInt32(date.Substring(lastSpace + 4, 2));
                result = result.AddMinutes(minutes);
            }
            else if (date.Substring(lastSpace + 1) == "GMT")
            {
                // Branches are tested in order and only the first equal mark applies; GMT keeps
                // the parsed clock value unchanged.
                result = result.AddHours(0);
            }
            else if (date.Substring(lastSpace + 1) == "BST")
            {
                result = result.AddHours(-1);
            }
            else if (date.Substring(lastSpace + 1) == "MSD")
            {
                result = result.AddHours(-4);
            }
            else if (date.Substring(lastSpace + 1) == "MSK")
            {
                result = result.AddHours(-3);
            }
            else if (date.Substring(lastSpace + 1) == "EST")
            {
                // Each letter mark maps to a whole-hour shift with no minutes; for example 10:00
                // EST becomes 15:00.
                result = result.AddHours(5);
            }
            else if (date.Substring(lastSpace + 1) == "EDT")
            {
                result = result.AddHours(4);
            }
            else if (date.Substring(lastSpace + 1) == "CST")
            {
                result = result.AddHours(6);
            }
            else if (date.Substring(lastSpace + 1) == "CDT")
            {
                result = result.AddHours(5);
            }
            else if (date.Substring(lastSpace + 1) == "MST")
            {
                result = result.AddHours(7);
            }
            else if (date.Substring(lastSpace + 1) == "MDT")
            {
                result = result.AddHours(6);
            }
            else if (date.Substring(lastSpace + 1) == "PST")
            {
                result = result.AddHours(8);
            }
            else if (date.Substring(lastSpace + 1) == "PDT")
            {
                result = result.AddHours(7);
            }
            else if (date.Substring(lastSpace + 1) == "GMT")
            {
                result = result.AddHours(-1);
            }
            else if (date.Substring(lastSpace + 1) == "BST")
            {
                result = result.AddHours(-2);
            }
            else if (date.Substring(lastSpace + 1) == "MSD")
            {
                result = result.AddHours(-3);
            }
            else if (date.Substring(lastSpace + 1) == "MSK")
            {
                result = result.AddHours(-4);
            }
            else if (date.Substring(lastSpace + 1) == "EST")
            {
                result = result.AddHours(-5);
            }
            else if (date.Substring(lastSpace + 1) == "EDT")
            {
                result = result.AddHours(-6);
            }
            else if (date.Substring(lastSpace + 1) == "CST")
            {
                result = result.AddHours(-7);
            }
            else if (date.Substring(lastSpace + 1) == "CDT")
            {
                result = result.AddHours(-8);
            }
            else if (date.Substring(lastSpace + 1) == "MST")
            {
                result = result.AddHours(-9);
            }
            else if (date.Substring(lastSpace + 1) == "MDT")
            {
                result = result.AddHours(-10);
            }
            else if (date.Substring(lastSpace + 1) == "PST")
            {
                result = result.AddHours(-11);
            }
            else if (date.Substring(lastSpace + 1) == "PDT")
            {
                result = result.AddHours(-12);
            }
            else if (date.Substring(lastSpace + 1) == "EDT")
            {
                result = result.AddHours(5);
            }
            else if (date.Substring(lastSpace + 1) == "EST")
            {
                result = result.AddHours(4);
            }
            else if (date.Substring(lastSpace + 1) == "CDT")
            {
                result = result.AddHours(6);
            }
            else if (date.Substring(lastSpace + 1) == "CST")
            {
                result = result.AddHours(5);
            }
            else if (date.Substring(lastSpace + 1) == "MDT")
            {
                result = result.AddHours(7);
            }
            else if (date.Substring(lastSpace + 1) == "MST")
            {
                result = result.AddHours(6);
            }
            else if (date.Substring(lastSpace + 1) == "PDT")
            {
                result = result.AddHours(8);
            }
            else if (date.Substring(lastSpace + 1) == "PST")
            {
                result = result.AddHours(7);
            }

            // A mark that matches no branch returns the value from the pre-space parse with no
            // shift.
            return (result);
        }
    }
}

using System;

namespace QualaTra.ValmeDex
{
    public class Rfc822DateTime
    {
        public Rfc822DateTime() { }

        public static DateTime FromString(string date)
        {
            // Position of the last space; the text after it is taken as the zone mark, so a date
            // with no space gives -1 and the whole string becomes the mark.
            int sub = date.LastIndexOf(' ');
            DateTime earliest;

            try
            {
                // First tries the framework parser on the whole string; any parse failure falls
                // through to the manual zone handling below.
                earliest = Convert.ToDateTime(date);
                // Only the exact suffixes "GMT" and "CDT" after the last space get converted here;
                // any other text the parser accepts is returned as parsed, in local time.
                if (date.Substring(sub + 1) == "GMT")
                {
                    earliest = earliest.ToUniversalTime();
                }
                else if (date.Substring(sub + 1) == "CDT")
                {
                    earliest = earliest.ToUniversalTime();
                }

                // Returning here skips the offset table, so a string the parser accepts never
                // reaches it.
                return (earliest);
            }
            catch(Exception)
            {
                
            }

            // Parses only the part before the last space, so the zone mark is dropped and read
            // below.
            earliest = Convert.ToDateTime(date.Substring(0, sub));

            // Numeric offsets read as sign, two hour digits, two minute digits right after the
            // space; e.g. "+0130" subtracts 1 h then 30 min.
            if (date[sub + 1] == '+')
            {
                int hours = Convert.ToInt32(date.Substring(sub + 2, 2));
                earliest = earliest.AddHours(-hours);
                int minutes = Convert.ToInt32(date.Substring(sub + 4, 2));
                earliest = earliest.AddMinutes(-minutes);
            }
            else if (date[sub + 1] == '-')
            {
                int hours = Convert.ToInt32(date.Substring(sub + 2, 2));
                earliest = earliest.AddHours(hours);
                int minutes = Convert.ToInt32(date.Substring(sub + 4, 2));
                earliest = earliest.AddMinutes(minutes);
            }
            else if (date.Substring(sub + 1) == "GMT")
            {
                earliest = earliest.AddHours(0);
            }
            else if (date.Substring(sub + 1) == "BST")
            {
                earliest = earliest.AddHours(-1);
            }
            else if (date.Substring(sub + 1) == "MSD")
            {
                earliest = earliest.AddHours(-4);
            }
            else if (date.Substring(sub + 1) == "MSK")
            {
                earliest = earliest.AddHours(-3);
            }
            else if (date.Substring(sub + 1) == "EST")
            {
                earliest = earliest.AddHours(5);
            }
            else if (date.Substring(sub + 1) == "EDT")
            {
                earliest = earliest.AddHours(4);
            }
            else if (date.Substring(sub + 1) == "CST")
            {
                earliest = earliest.AddHours(6);
            }
            else if (date.Substring(sub + 1) == "CDT")
            {
                earliest = earliest.AddHours(5);
            }
            else if (date.Substring(sub + 1) == "MST")
            {
                earliest = earliest.AddHours(7);
            }
            else if (date.Substring(sub + 1) == "MDT")
            {
                earliest = earliest.AddHours(6);
            }
            else if (date.Substring(sub + 1) == "PST")
            {
                earliest = earliest.AddHours(8);
            }
            else if (date.Substring(sub + 1) == "PDT")
            {
                earliest = earliest.AddHours(7);
            }
            else if (date.Substring(sub + 1) == "GMT")
            {
                earliest = earliest.AddHours(-1);
            }
            else if (date.Substring(sub + 1) == "BST")
            {
                earliest = earliest.AddHours(-2);
            }
            else if (date.Substring(sub + 1) == "MSD")
            {
                earliest = earliest.AddHours(-3);
            }
            else if (date.Substring(sub + 1) == "MSK")
            {
                earliest = earliest.AddHours(-4);
            }
            else if (date.Substring(sub + 1) == "EST")
            {
                earliest = earliest.AddHours(-5);
            }
            else if (date.Substring(sub + 1) == "EDT")
            {
                earliest = earliest.AddHours(-6);
            }
            else if (date.Substring(sub + 1) == "CST")
            {
                earliest = earliest.AddHours(-7);
            }
            else if (date.Substring(sub + 1) == "CDT")
            {
                earliest = earliest.AddHours(-8);
            }
            else if (date.Substring(sub + 1) == "MST")
            {
                earliest = earliest.AddHours(-9);
            }
            else if (date.Substring(sub + 1) == "MDT")
            {
                earliest = earliest.AddHours(-10);
            }
            else if (date.Substring(sub + 1) == "PST")
            {
                earliest = earliest.AddHours(-11);
            }
            else if (date.Substring(sub + 1) == "PDT")
            {
                earliest = earliest.AddHours(-12);
            }
            else if (date.Substring(sub + 1) == "EDT")
            {
                earliest = earliest.AddHours(5);
            }
            else if (date.Substring(sub + 1) == "EST")
            {
                earliest = earliest.AddHours(4);
            }
            else if (date.Substring(sub + 1) == "CDT")
            {
                earliest = earliest.AddHours(6);
            }
            else if (date.Substring(sub + 1) == "CST")
            {
                earliest = earliest.AddHours(5);
            }
            else if (date.Substring(sub + 1) == "MDT")
            {
                earliest = earliest.AddHours(7);
            }
            else if (date.Substring(sub + 1) == "MST")
            {
                earliest = earliest.AddHours(6);
            }
            else if (date.Substring(sub + 1) == "PDT")
            {
                earliest = earliest.AddHours(8);
            }
            else if (date.Substring(sub + 1) == "PST")
            {
                earliest = earliest.AddHours(7);
            }

            // A mark that is neither signed nor listed leaves the parsed time unchanged.
            return (earliest);
        }
    }
}

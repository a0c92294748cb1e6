// Stand-in for the Cliver.DateTimeRoutines library, which no package registry serves.
// Only the members that TELVENOR.Engine.Parser calls are here: it finds a US-style
// month/day/year date inside a longer text.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Cliver
{
    public static class DateTimeRoutines
    {
        public enum DateTimeFormat
        {
            USA_DATE
        }

        public class ParsedDateTime
        {
            public DateTime DateTime { get; private set; }

            internal ParsedDateTime(DateTime dateTime)
            {
                DateTime = dateTime;
            }
        }

        /// <summary>
        /// Takes the first month/day/year date in the text, written with '/', '-' or '.', a
        /// two-digit year read by the current calendar. Returns false when the text holds none.
        /// </summary>
        public static bool TryParseDate(string str, DateTimeFormat default_format, out ParsedDateTime parsed_date_time)
        {
            parsed_date_time = null;
            if (str == null)
                return false;
            foreach (Match m in Regex.Matches(str, @"(?<!\d)(\d{1,2})([/\-.])(\d{1,2})\2(\d{4}|\d{2})(?!\d)"))
            {
                int month = int.Parse(m.Groups[1].Value);
                int day = int.Parse(m.Groups[3].Value);
                int year = int.Parse(m.Groups[4].Value);
                if (m.Groups[4].Value.Length == 2)
                    year = CultureInfo.CurrentCulture.Calendar.ToFourDigitYear(year);
                if (year < 1 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
                    continue;
                parsed_date_time = new ParsedDateTime(new DateTime(year, month, day));
                return true;
            }
            return false;
        }
    }
}

using System;

namespace ELLEDEX.Functions
{
    /// <summary>
    /// Class to provide static methods for dates
    /// </summary>
    public static class Date
    {
        /// <summary>
        /// Check if date is between range dates
        /// </summary>
        public static bool DateIsBetweenRange(DateTime dateToCheck, DateTime startDate, DateTime endDate)
        {
            // Both ends are inclusive, so a date equal to startDate or endDate counts as inside
            // the range.
            return dateToCheck >= startDate && dateToCheck <= endDate;
        }

        /// <summary>
        /// Paste of a string json date to date time
        /// </summary>
        public static DateTime ToDateTime(this string date, string pattern = "dd-MM-yyyy")
        {
            DateTime dateObj = DateTime.Now;
            // A null format provider means the current culture. On a failed parse TryParseExact
            // sets the out value to DateTime.MinValue, replacing the DateTime.Now assigned above.
            DateTime.TryParseExact(date, pattern, null, System.Globalization.DateTimeStyles.None, out dateObj);
            return dateObj;
        }

        /// <summary>
        /// String json date to date time
        /// </summary>
        public static DateTime GetDateTimeFromString(string date, string pattern = "dd-MM-yy")
        {
            DateTime dateObj = DateTime.Now;
            // This uses the same parsing rules as ToDateTime, but the default pattern has a
            // two-digit year.
            DateTime.TryParseExact(date, pattern, null, System.Globalization.DateTimeStyles.None, out dateObj);
            return dateObj;
        }
    }
}

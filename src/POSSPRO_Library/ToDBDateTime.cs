/*
 * Formats DateTime values as text for SQL columns.
 */
using System;

namespace POSSPRO_Library
{
    public static class ToDBDateTime
    {
        public static string FormatTimeAsString(DateTime dateTime, string format)
        {
            // Invariant culture keeps digits and separators the same on every machine; in these
            // formats HH is the 24-hour clock and fff is three digits of milliseconds.
            return dateTime.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss", the database's form, with milliseconds when asked.
        /// </summary>
        public static string FormatDateTimeAsString(DateTime dateTime, bool withMilliseconds)
        {
            return FormatTimeAsString(dateTime, withMilliseconds ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss");
        }
    }
}

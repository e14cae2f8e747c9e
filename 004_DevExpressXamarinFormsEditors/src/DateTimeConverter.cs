/*
 * Helpers for date and time editors: they reduce standard format specifiers to date-only ones and
 * merge an hour and minute into a TimeSpan or DateTime.
 */
using System;
namespace DevExpress.XamarinForms.Editors
{
    public class DateTimeConverter
    {
        /// <summary>
        /// Example: "G" becomes "d" and "r" becomes "ddd, dd MMM yyyy". Custom format strings and
        /// unlisted specifiers are returned unchanged.
        /// </summary>
        public static string ConvertToDateFormat(string originalFormat)
        {
            switch(originalFormat)
            {
                case "O":
                case "o":
                case "s":
                case "u":
                    return "yyyy-MM-dd";
                case "g":
                case "G":
                case "t":
                    return "d";
                case "f":
                case "F":
                case "U":
                case "T":
                    return "D";
                case "r":
                case "R":
                    return "ddd, dd MMM yyyy";
                default:
                    return originalFormat;
            }
            
        }

        public static TimeSpan? TimeSpanFromTime(DateTime? time, TimeSpan referencedTimeSpan)
        {
            // Takes only Hour and Minute from time and keeps the days, seconds and milliseconds of
            // the reference; a null time gives null.
            return time.HasValue ? new TimeSpan(referencedTimeSpan.Days, time.Value.Hour, time.Value.Minute, referencedTimeSpan.Seconds, referencedTimeSpan.Milliseconds) : (TimeSpan?)null;
        }

        public static DateTime? TimeFromTimeSpan(TimeSpan? timeSpan, DateTime referenceDate)
        {
            // Keeps the reference date and its seconds and milliseconds, and drops the span's
            // Days. A negative span has negative Hours, which makes the DateTime constructor
            // throw.
            return timeSpan.HasValue ? new DateTime(referenceDate.Year, referenceDate.Month, referenceDate.Day, timeSpan.Value.Hours, timeSpan.Value.Minutes, referenceDate.Second, referenceDate.Millisecond) : (DateTime?)null;
        }
    }
}

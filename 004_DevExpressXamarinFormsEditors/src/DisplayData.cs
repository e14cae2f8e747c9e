/*
 * Display models for calendar cells and headers. Each carries display text and a disabled flag,
 * and the subclasses add a date, a weekday or nothing. Static factories build the header text for
 * the month, year and decade views.
 */
using System;
using System.Globalization;

namespace DevExpress.XamarinForms.Editors {
    public class CalendarCellData : DisplayData {
        public DateTime Date { get; }
        public bool IsTrailing { get; internal set; }
        public bool IsSelected { get; internal set; }

        public CalendarCellData(DateTime date, string displayText)
            : base(displayText) {
            Date = date;
        }
    }
    public class DayOfWeekCellData : DisplayData {
        public DayOfWeek DayOfWeek { get; }

        /// <summary>
        /// The label is the current culture's shortest weekday name. DayOfWeek runs from 0 (Sunday)
        /// to 6, so Monday reads index 1. Weekday cells are always created disabled.
        /// </summary>
        public DayOfWeekCellData(DayOfWeek dayOfWeek) :
            base(CultureInfo.CurrentCulture.DateTimeFormat.ShortestDayNames[(int)dayOfWeek % 7]) {
            DayOfWeek = dayOfWeek;
            IsDisabled = true;
        }
    }

    public class DisplayData {
        internal static HeaderData CreateMonthViewHeaderData(int year, int month) {
            // Formatted with the current culture, so the month name is localized.
            return new HeaderData(new DateTime(year, month, 1).ToString("MMMM yyyy"));
        }
        internal static HeaderData CreateYearViewHeaderData(int year) {
            return new HeaderData(string.Format("{0}", year));
        }
        internal static HeaderData CreateDecadeViewHeaderData(int decade) {
            // The argument counts tens of years, so 150 gives "1500 - 1509".
            return new HeaderData(string.Format("{0} - {1}", decade * 10, decade * 10 + 9));
        }

        protected DisplayData(string displayText) {
            DisplayText = displayText;
        }

        public bool IsDisabled { get; internal set; }
        public string DisplayText { get; internal set; }
    }

    internal class HeaderData : DisplayData {
        public HeaderData(string header)
            : base(header) {
            IsDisabled = false;
        }
    }
}

// Stand-in for Plugin.Calendars' abstractions, written from the app's callers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Calendars.Abstractions
{
    /// <summary>
    /// What the device registers with DependencyService: its calendars (at least one) and a place to
    /// save an event into one of them.
    /// </summary>
    public interface ICalendarHost
    {
        IList<Calendar> GetCalendars();
        void SaveEvent(Calendar calendar, CalendarEvent calendarEvent);
    }

    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }

    public class Calendar
    {
        public string ExternalID { get; set; }

        public string Name { get; set; }

        /// <summary>The account the calendar belongs to, e.g. an e-mail address.</summary>
        public string AccountName { get; set; }
    }

    public class CalendarEvent
    {
        /// <summary>Set when the event is first saved; an event that has one is updated in place.</summary>
        public string ExternalID { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public IList<CalendarEventReminder> Reminders { get; set; }
    }

    public class CalendarEventReminder
    {
        /// <summary>How long before the event's start the reminder goes off.</summary>
        public TimeSpan TimeBefore { get; set; }
    }
}

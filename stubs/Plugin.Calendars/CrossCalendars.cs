// Stand-in for Plugin.Calendars' CrossCalendars, written from the app's callers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;
using Xamarin.Forms;

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        public static ICalendars Current { get; } = new DeviceCalendars();

        /// <summary>
        /// The device's calendars. With no device registered there is one local calendar, and saved
        /// events are printed.
        /// </summary>
        class DeviceCalendars : ICalendars
        {
            readonly IList<Calendar> local = new List<Calendar> { new Calendar { ExternalID = "1", Name = "Calendario", AccountName = Environment.UserName } };

            public Task<IList<Calendar>> GetCalendarsAsync() =>
                Task.FromResult(DependencyService.Get<ICalendarHost>()?.GetCalendars() ?? local);

            public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
            {
                calendarEvent.ExternalID ??= Guid.NewGuid().ToString("N");
                var host = DependencyService.Get<ICalendarHost>();
                if (host != null)
                    host.SaveEvent(calendar, calendarEvent);
                else
                    Console.WriteLine($"[calendar] {calendar.Name}: {calendarEvent.Name}, {calendarEvent.Location}, {calendarEvent.Start:g} - {calendarEvent.End:t}");
                return Task.CompletedTask;
            }
        }
    }
}

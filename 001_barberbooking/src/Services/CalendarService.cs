/*
 * Adds one booked slot to the device calendar through the Plugin.Calendars cross-platform API.
 * AddEvent copies the slot times at minute precision, builds an event carrying the shop address,
 * the booked services and a single reminder, then picks a target calendar and saves the event
 * there.
 */
using BarberBooking.Domain.Models;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace barberbooking.Services
{
    public static class CalendarService
    {
        public static async Task AddEvent(SlotPrenotazione _slot, Utente utenteBottega)
        {

            // Seconds are set to zero and the Kind is forced to Local, so a start of 10:30:45
            // becomes 10:30:00 local time.
            DateTime dataInizio = new DateTime(_slot.OraInizio.Year, _slot.OraInizio.Month, _slot.OraInizio.Day, _slot.OraInizio.Hour, _slot.OraInizio.Minute, 0, DateTimeKind.Local);
            DateTime dataFine = new DateTime(_slot.OraFine.Year, _slot.OraFine.Month, _slot.OraFine.Day, _slot.OraFine.Hour, _slot.OraFine.Minute, 0, DateTimeKind.Local);

            try {
                var calendar = await CrossCalendars.Current.GetCalendarsAsync();
                var eventCalendar = new CalendarEvent
                {
                    Location = utenteBottega.Indirizzo + " " + utenteBottega.Citta,
                    Name = "Prenotazione " + _slot.ServiziPrenotatiString + " da " + utenteBottega.NomeCompleto,
                    Start = dataInizio,
                    End = dataFine,
                    Reminders = new System.Collections.Generic.List<CalendarEventReminder>() { new CalendarEventReminder() { TimeBefore = TimeSpan.FromMinutes(_slot.MinutiPrimaReminder) } },

                };
                // Prefers the first calendar whose account name contains "@gmail".
                var calendarForEvent = calendar.Where(x => x.AccountName.Contains("@gmail")).FirstOrDefault();
                if (calendarForEvent == null)
                {
                    // Otherwise the event goes to the first calendar in the list the plugin
                    // returned.
                    calendarForEvent = calendar[0];
                }
                await CrossCalendars.Current.AddOrUpdateEventAsync(calendarForEvent, eventCalendar);
            } catch(Exception ex) { }
        }
    }
}

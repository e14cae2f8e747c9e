/*
 * Checks three client-side rules: the booking flow's rejections on a driven phone, the reminder
 * times set in the process-wide NotificationCenter, and the event written through a recording
 * ICalendarHost. The booking test changes the server's Store through SulServer before each step
 * and undoes it afterwards, so each rejection is seen on its own. The notification test clears the
 * shared center itself and counts only requests that name its salon. The calendar test registers
 * its own host as a singleton and reads back what was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BarberBooking.Domain.Models;
using BarberBooking.Server;
using barberbooking.Services;
using Plugin.Calendars.Abstractions;
using Plugin.LocalNotification;
using Xamarin.Forms;
using Xunit;
using static BarberBooking.Tests.JobsClienteTests;

namespace BarberBooking.Tests
{
    // The rules the client's jobs rest on: the booking flow's checks, the reminder times
    // LocalNotificationService works out and the event CalendarService adds.
    [Collection("Telefono")]
    public class RegoleClienteTests
    {
        [Fact]
        public void FlussoDiPrenotazione_RifiutiDelleRegoleDelSaloneEDelServer()
        {
            using (var t = new Telefono())
            {
                SulServer(db =>
                {
                    // Marking the bundle as extra triggers the alone-only check. A limit of 1 lets
                    // one added booking trigger the maximum-reached rejection below.
                    Salone(db).ServiziTempi["Taglio e barba"].IsServizioExtra = true;
                    Salone(db).Settings.MaxPrenotazioniUtente = 1;
                });
                t.Accedi("marco_cliente", "marco123");
                // An extra (or bundle) service goes alone.
                Assert.Contains("Il servizio Taglio e barba non può essere prenotato insieme ad altri servizi!", t.Esegui("tap Taglio e barba", "tap Barba", "tap Prosegui"));
                // Ok closes the alert, and a second tap on Taglio e barba deselects it, leaving
                // only Barba, as the final check confirms.
                t.Esegui("answer Ok", "tap Taglio e barba", "tap Prosegui");
                DateTime giorno = ScegliGiorno(t);
                // Takes the first time slot listed on the screen.
                t.Esegui("tap " + Orari(t.Phone.Screen).First().Orario);

                // What the server answers at the confirmation, each in its own words; the page stays for another try.
                var rifiuti = new (Action<Store> Cambia, Action<Store> Ripristina, string Messaggio)[]
                {
                    (db => Salone(db).UtentiBannati.Add("marco_cliente"), db => Salone(db).UtentiBannati.Clear(), "Sembra che non ti è permesso prenotare presso 'Salone Esempio'!"),
                    (db => Salone(db).RichiesteClienti.Add("marco_cliente"), db => Salone(db).RichiesteClienti.Clear(), "Gentile cliente il salone attiverà il tuo account al più presto"),
                    (db => db.Prenotazioni.Add(Prenotazione(giorno.AddDays(7).AddHours(9), "luigi_barbiere", "Taglio")), db => db.Prenotazioni.Clear(), "Hai raggiunto il massimo numero di prenotazioni effettuabili."),
                };
                // Each change is undone before the next one, so the rejections never stack.
                // Clearing the bookings also leaves the Store empty, which lets the final Single
                // find only the new booking.
                foreach (var rifiuto in rifiuti)
                {
                    SulServer(rifiuto.Cambia);
                    Assert.Contains(rifiuto.Messaggio, t.Esegui("tap Prenota l'appuntamento"));
                    Assert.Contains("[Prenota l'appuntamento]", t.Esegui("answer Ok"));
                    SulServer(rifiuto.Ripristina);
                }
                Assert.Contains("Prenotazione effettuata!", t.Esegui("tap Prenota l'appuntamento"));
                SulServer(db => Assert.Equal("Barba", db.Prenotazioni.Single().ServiziPrenotatiString));
            }
        }

        [Fact]
        public void LocalNotificationService_PromemoriaIlGiornoPrimaEMinutiPrima()
        {
            NotificationCenter.Current.CancelAll();
            // Worked case: today+3 days at 10:15:40 truncates to 10:15:00. For (60, 2) the start
            // is 12:15:40, so the reminders fall at 12:15:00 the day before and at 11:15:00. For
            // (0, 0) they fall the day before at 10:15:00 and at 09:45:00.
            DateTime tra3Giorni = DateTime.Today.AddDays(3).AddHours(10).AddMinutes(15).AddSeconds(40);
            DateTime minuto = tra3Giorni.AddSeconds(-40);
            // No choice means 30 minutes; 60 and 120 have their own words. Seconds are dropped.
            foreach (var (minuti, ora, parole) in new[] { (0, 0, "30 minuti"), (60, 2, "1 ora"), (120, 4, "2 ore") })
            {
                var slot = new SlotPrenotazione { OraInizio = tra3Giorni.AddHours(ora), MinutiPrimaReminder = minuti };
                LocalNotificationService.AddNotifiche(slot, "Salone Regole");
                // Matching on the start time in "g" format picks out only this slot's reminders.
                // Sorting by time puts the day-before reminder first.
                var promemoria = Pendenti().Where(x => x.Description.Contains(tra3Giorni.AddHours(ora).ToString("g"))).OrderBy(x => x.Schedule.NotifyTime).ToList();
                Assert.Equal(new DateTime?[] { minuto.AddHours(ora - 24), minuto.AddHours(ora).AddMinutes(-(minuti == 0 ? 30 : minuti)) }, promemoria.Select(x => x.Schedule.NotifyTime));
                Assert.EndsWith("è domani!", promemoria[0].Description);
                Assert.EndsWith("è tra " + parole + "!", promemoria[1].Description);
                Assert.All(promemoria, x => Assert.Equal("Ricordati la tua prenotazione Salone Regole", x.Title));
                // Cancelling finds them by the same times.
                LocalNotificationService.DeleteNotifiche(slot);
                Assert.Empty(Pendenti());
            }

            // Only the reminders still ahead: in three hours, no day-before one; in ten minutes, none.
            LocalNotificationService.AddNotifiche(new SlotPrenotazione { OraInizio = DateTime.Now.AddHours(3), MinutiPrimaReminder = 60 }, "Salone Regole");
            Assert.Single(Pendenti());
            // Pendenti filters only by salon name, so the remaining reminder must be cleared
            // before the next count.
            NotificationCenter.Current.CancelAll();
            LocalNotificationService.AddNotifiche(new SlotPrenotazione { OraInizio = DateTime.Now.AddMinutes(10), MinutiPrimaReminder = 30 }, "Salone Regole");
            Assert.Empty(Pendenti());

            LocalNotificationService.AddNotificaPrenotazione1Mese("Salone Regole");
            var ciManchi = Assert.Single(NotificationCenter.Current.PendingNotifications);
            Assert.Equal(("Hey, ci manchi...", "Prenota il tuo appuntamento da Salone Regole."), (ciManchi.Title, ciManchi.Description));
            // Now is read again after scheduling, so a one-minute tolerance absorbs the gap.
            Assert.Equal(DateTime.Now.AddDays(31), ciManchi.Schedule.NotifyTime.Value, TimeSpan.FromMinutes(1));
            NotificationCenter.Current.CancelAll();
        }

        [Fact]
        public void CalendarService_EventoNelCalendarioGmailConIlPromemoria()
        {
            // A phone started once puts Forms' services in place; the calendars are this test's own.
            using (new Telefono())
            {
                // Only the second calendar's account is a Gmail address, so it should be chosen
                // over the first.
                var calendari = new Calendari(new Calendar { Name = "Lavoro", AccountName = "marco@azienda.example" }, new Calendar { Name = "Personale", AccountName = "marco.rossi@gmail.com" });
                // CalendarService reaches the host through DependencyService, so registering
                // Calendari replaces the real calendars.
                DependencyService.RegisterSingleton<ICalendarHost>(calendari);
                var bottega = new Utente { NomeCompleto = "Salone Esempio", Indirizzo = "Via Roma 1", Citta = "Milano" };
                var slot = new SlotPrenotazione
                {
                    OraInizio = new DateTime(2030, 5, 7, 9, 30, 45), OraFine = new DateTime(2030, 5, 7, 10, 15, 20), MinutiPrimaReminder = 60,
                    ServiziPrenotati = new List<Servizio> { new Servizio { Nome = "Taglio" }, new Servizio { Nome = "Barba" } }
                };
                CalendarService.AddEvent(slot, bottega).GetAwaiter().GetResult();
                var (calendario, evento) = Assert.Single(calendari.Salvati);
                Assert.Equal("Personale", calendario.Name);
                // The service joins service names with " & " and drops seconds: 9:30:45 becomes
                // 9:30:00 and 10:15:20 becomes 10:15:00.
                Assert.Equal(("Prenotazione Taglio & Barba da Salone Esempio", "Via Roma 1 Milano", new DateTime(2030, 5, 7, 9, 30, 0), new DateTime(2030, 5, 7, 10, 15, 0)),
                    (evento.Name, evento.Location, evento.Start, evento.End));
                Assert.Equal(TimeSpan.FromMinutes(60), Assert.Single(evento.Reminders).TimeBefore);

                // With no Gmail calendar, the first one.
                calendari.Elenco.RemoveAt(1);
                // GetCalendars returns Elenco itself, so the removal above is visible to this
                // second call.
                CalendarService.AddEvent(slot, bottega).GetAwaiter().GetResult();
                Assert.Equal("Lavoro", calendari.Salvati.Last().Calendario.Name);
            }
        }

        /// <summary>
        /// Filtering by the salon name keeps notifications from other sources out of the counts.
        /// </summary>
        static List<NotificationRequest> Pendenti() =>
            NotificationCenter.Current.PendingNotifications.Where(x => x.Description.Contains("Salone Regole")).ToList();

        /// <summary>
        /// A calendar host that writes nowhere. It lists the given calendars and records each saved
        /// event paired with its calendar.
        /// </summary>
        sealed class Calendari : ICalendarHost
        {
            /// <summary>
            /// Handed out as-is by GetCalendars, so a test can change the list after construction.
            /// </summary>
            public readonly List<Calendar> Elenco;
            /// <summary>
            /// Filled in call order, so Last is the most recently saved event.
            /// </summary>
            public readonly List<(Calendar Calendario, CalendarEvent Evento)> Salvati = new List<(Calendar, CalendarEvent)>();

            public Calendari(params Calendar[] calendari) => Elenco = calendari.ToList();

            public IList<Calendar> GetCalendars() => Elenco;

            public void SaveEvent(Calendar calendar, CalendarEvent calendarEvent) => Salvati.Add((calendar, calendarEvent));
        }
    }
}

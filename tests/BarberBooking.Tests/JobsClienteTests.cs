/*
 * Runs the client's jobs end to end: a scripted phone (Telefono) logs in or signs up, sends text
 * commands through Esegui, and the tests search the returned screen text for expected pieces.
 * SulServer stands in for the shop or other clients acting at the same time: it seeds or inspects
 * the server's Store under Store.Lock. Booking flows go through three helpers. GiornoAperto and
 * ScegliGiorno reach the first open day. Orari parses lines shaped like "- [9:00 - 9:30] ·
 * [operator]" into Scelta values. Conferma books one and waits for the bookings tab. The Telefono
 * collection attribute puts these tests in one xUnit collection, so they don't run in parallel
 * with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BarberBooking.Domain.Models;
using BarberBooking.Server;
using Plugin.LocalNotification;
using Xamarin.Forms;
using Xunit;

namespace BarberBooking.Tests
{
    // The client's jobs C1-C18: the seeded client marco_cliente, or a client just signed up,
    // from the start on the phone against the server.
    [Collection("Telefono")]
    public class JobsClienteTests
    {
        /// <summary>
        /// Checks the shop header, map pin and product strip on the Esplora tab, then reads the
        /// strip's ItemsSource straight off the page.
        /// </summary>
        [Fact]
        public void C01_HomeDelSalone()
        {
            using (var t = Marco())
            {
                string s = t.Esegui("tab Esplora");
                Assert.Contains("[pin Salone Esempio (Via Roma 1, Milano)]", s);
                Assert.Contains("[Salone Esempio]", s);
                Assert.Contains("Barberia nel centro di Milano", s);
                // The seeded shop's products appear as three rows, each shown as a bracketed name
                // and price.
                Assert.Contains("collectionProdotti: 3 rows", s);
                Assert.Contains("[Shampoo antiforfora] · [9,50€]", s);
                // Read again, as a layout or a refresh reads it, the strip holds the same products.
                var prodotti = Android.OS.Looper.MainLooper.Send(() => ((CollectionView)typeof(barberbooking.Views.Clienti.ClienteHome)
                    .GetField("collectionProdotti", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(JobsBottegaGiornoTests.Pagina())).ItemsSource);
                // prodotti comes from the private collectionProdotti field of the page that
                // JobsBottegaGiornoTests.Pagina returns, read on the main looper. Counting it
                // twice makes sure that walking the source again gives the same three items, so a
                // source that could only be enumerated once would fail here.
                Assert.Equal(3, prodotti.Cast<object>().Count());
                Assert.Equal(3, prodotti.Cast<object>().Count());
            }
        }

        /// <summary>
        /// Tapping the pin hands the system a geo: URI built from the shop's coordinates and its
        /// address as the query; after », Esegui's text shows the URI it opened.
        /// </summary>
        [Fact]
        public void C02_IlPinApreLaMappa()
        {
            using (var t = Marco())
                Assert.Contains("» open geo:45.4642,9.19?q=Via Roma 1, Milano", t.Esegui("tab Esplora", "tap pin Salone Esempio"));
        }

        [Fact]
        public void C03_TelefonoOWhatsapp()
        {
            using (var t = Marco())
            {
                // The contact icon raises an action sheet, and each answer comes in a later Esegui
                // call.
                Assert.Contains("!! action sheet: Seleziona una modalità di contatto!", t.Esegui("tab Esplora", "tap telefono48.png"));
                Assert.Contains("» open tel:0212345678", t.Esegui("answer Chiama"));
                string s = t.Esegui("tap telefono48.png", "answer Whatsapp");
                // The chat link holds the same digits as the tel: link behind a 39 prefix, plus a
                // prefilled text that carries the client's name with its space encoded as +.
                Assert.Contains("» open https://wa.me/390212345678?text=", s);
                Assert.Contains("Marco+Rossi", s);
            }
        }

        /// <summary>
        /// Opens a product from the home strip, then the full product list through Altro..., and
        /// then a second product's own page.
        /// </summary>
        [Fact]
        public void C04_ProdottiESchedaProdotto()
        {
            using (var t = Marco())
            {
                Assert.Contains("Entry_Name: \"Shampoo antiforfora\"", t.Esegui("tab Esplora", "tap Shampoo antiforfora"));
                // back returns to the home so that Altro... can be tapped; the full list shows
                // three rows, like the strip.
                Assert.Contains("listview_Prodotti: 3 rows", t.Esegui("back", "tap Altro..."));
                string s = t.Esegui("tap Olio da barba");
                Assert.Contains("== ‹ Prodotto ==", s);
                Assert.Contains("Entry_Descrizione: \"Ammorbidisce e profuma la barba\"", s);
            }
        }

        [Fact]
        public void C05_Comunicazioni()
        {
            // Uses a fresh phone and logs in only after seeding, so the notices are already on the
            // server when the home first loads.
            using (var t = new Telefono())
            {
                SulServer(db =>
                {
                    // Store.NuovoId gives each notice its own id, and both notices carry the
                    // seeded shop's username.
                    db.Comunicazioni.Add(new Comunicazione { Id = Store.NuovoId(), UsernameBottega = "salone_esempio", Titolo = "Chiusi a Natale", Corpo = "Il 25 e il 26 il salone resta chiuso." });
                    db.Comunicazioni.Add(new Comunicazione { Id = Store.NuovoId(), UsernameBottega = "salone_esempio", Titolo = "Nuovo orario", Corpo = "Il sabato apriamo alle 8." });
                });
                string s = t.Accedi("marco_cliente", "marco123");
                // One notice is matched by its title and the other by its body, so both fields
                // have to reach the home screen.
                Assert.Contains("[Chiusi a Natale]", s);
                Assert.Contains("[Il sabato apriamo alle 8.]", s);
                // Tapping a notice shows an alert with the title and the body joined by a dash.
                Assert.Contains("!! alert: Nuovo orario — Il sabato apriamo alle 8.", t.Esegui("tap Nuovo orario"));
            }
        }

        /// <summary>
        /// Service details in both layouts the shop can choose: the info icon on a list row, and a
        /// long press on a tile when GraficaSceltaServizi is 1.
        /// </summary>
        [Fact]
        public void C06_DettagliDelServizio()
        {
            using (var t = Marco())
            {
                string s = t.Esegui("tap info32.png#2");
                Assert.Contains("── popup PopupInfoServizio ──", s);
                Assert.Contains("editorDescrizione: \"Rifinitura e modellatura della barba\"", s);
                // After back, no popup text is left on the screen.
                Assert.DoesNotContain("popup", t.Esegui("back"));
            }
            // The block layout: the long press on a tile.
            using (var t = new Telefono())
            {
                // The layout setting changes before login, so the home is built in block form from
                // the start and shows the services as cv_ServiziBlocchi tiles.
                SulServer(db => Salone(db).Settings.GraficaSceltaServizi = 1);
                Assert.Contains("cv_ServiziBlocchi: 4 rows", t.Accedi("marco_cliente", "marco123"));
                string s = t.Esegui("hold servizio3.png");
                Assert.Contains("── popup PopupInfoServizio ──", s);
                Assert.Contains("Taglio e barba", s);
                Assert.Contains("25€", s);
            }
        }

        [Fact]
        public void C07_PrenotaUnAppuntamento()
        {
            using (var t = new Telefono())
            {
                // Marks Shampoo as not bookable in the app before login, so the service list
                // already carries the flag.
                SulServer(db => Salone(db).ServiziTempi["Shampoo"].NonEffettuato = true);
                t.Accedi("marco_cliente", "marco123");
                // Prosegui with no service selected is refused.
                Assert.Contains("Devi scegliere almeno un servizio", t.Esegui("tap Prosegui"));
                // Picking the flagged service together with another one is refused, and the alert
                // names the flagged service.
                Assert.Contains("Il servizio Shampoo non è prenotabile in app!", t.Esegui("answer Ok", "tap Shampoo", "tap Taglio", "tap Prosegui"));
                // Tapping Shampoo a second time takes it off, so only Taglio goes on to the day
                // step, as the Taglio check below shows.
                t.Esegui("answer Ok", "tap Shampoo", "tap Prosegui");

                // One service; the time chosen is taken by someone else before the confirmation.
                DateTime giorno = ScegliGiorno(t);
                // Orari parses the times listed on the current screen; the first one, with its
                // operator, is kept so a clash can be planted on it.
                var scelto = Orari(t.Phone.Screen).First();
                Assert.Contains("Taglio", t.Esegui("tap " + scelto.Orario));
                // The server gets a booking for the same operator and interval after the summary
                // shows, as if another client had booked first. Username maps the operator's
                // listed full name back to a username.
                SulServer(db => db.Prenotazioni.Add(new SlotPrenotazione
                {
                    Id = Store.NuovoId(), Bottega = "salone_esempio", Barbiere = Username(db, scelto.Operatore), ClienteNomeCompleto = "Paolo Neri",
                    OraInizio = scelto.Inizio(giorno), OraFine = scelto.Fine(giorno)
                }));
                // The availability is checked again at confirmation, so the planted booking makes
                // the app refuse.
                Assert.Contains("Qualcuno è stato più veloce di te nella prenotazione.", t.Esegui("tap Prenota l'appuntamento"));
                // Answering the alert returns to the time list, which is parsed again. The taken
                // time must be gone for that operator; the same time may still be listed for a
                // different operator.
                var liberi = Orari(t.Esegui("answer Ok"));
                Assert.DoesNotContain(liberi, x => x.Orario == scelto.Orario && x.Operatore == scelto.Operatore);
                // Books the first time still free and ends on the bookings tab.
                Conferma(t, liberi.First().Orario);

                // Two services.
                t.Esegui("tab Prenota", "tap Barba", "tap Prosegui");
                ScegliGiorno(t);
                // The order of the services on screen isn't fixed, so either order matches; this
                // time the last listed time is used.
                Assert.Matches("Barba - Taglio|Taglio - Barba", t.Esegui("tap " + Orari(t.Phone.Screen).Last().Orario));
                // null because the time was already tapped just above; Conferma only confirms.
                Conferma(t, null);
                string s = t.Phone.Screen;
                Assert.Contains("listView: 2 rows", s);
                Assert.Matches("Servizi:  · (Barba & Taglio|Taglio & Barba)", s);
                // Two server records for the client: the one-service booking and the two-service
                // one, which is stored as a single record.
                SulServer(db => Assert.Equal(2, db.Prenotazioni.Count(x => x.ClienteUsername == "marco_cliente")));

                // At the shop's maximum of bookings the day still shows its free times; the booking is refused.
                SulServer(db => Salone(db).Settings.MaxPrenotazioniUtente = 2);
                // Prosegui works without tapping a service, which shows the selection carried over
                // from the last booking.
                t.Esegui("tab Prenota", "tap Prosegui");
                ScegliGiorno(t);
                t.Esegui("tap " + Orari(t.Phone.Screen).First().Orario);
                Assert.Contains("Hai raggiunto il massimo numero di prenotazioni effettuabili.", t.Esegui("tap Prenota l'appuntamento"));

                // A shop the server no longer has: the Prenota tab shows no services, and the app goes on.
                SulServer(db => db.Cliente("marco_cliente").BottegaAssociata = "salone_chiuso");
                // The first Ok closes the refusal alert left open by the step above before the
                // logout.
                t.Esegui("answer Ok", "tab Profilo", "tap buttonDisconnettiti", "answer Si");
                Assert.DoesNotContain("!! crash", t.Accedi("marco_cliente", "marco123"));
                string senzaSalone = t.Esegui("tab Prenota");
                Assert.Contains("*Prenota*", senzaSalone);
                // With no shop to load, no service row shows.
                Assert.DoesNotContain("[Taglio]", senzaSalone);
            }
        }

        [Fact]
        public void C08_PromemoriaNotificheECalendario()
        {
            using (var t = Marco())
            {
                // Tomorrow is closed, so the day before the booking lies ahead whatever the hour the test runs at.
                SulServer(db => Salone(db).Chiusure.Add(DateTime.Today.AddDays(1)));
                // After login the service list is already on screen, so no tab change is needed
                // before tapping.
                t.Esegui("tap Barba", "tap Prosegui");
                DateTime giorno = ScegliGiorno(t);
                var scelto = Orari(t.Phone.Screen).First();
                // 2ore picks a reminder two hours ahead, and the booking then writes a calendar
                // entry with a 120-minute reminder.
                string s = t.Esegui("tap " + scelto.Orario, "tap 2ore", "tap Prenota l'appuntamento");
                DateTime inizio = scelto.Inizio(giorno);
                // The entry text joins the title, the start as yyyy-MM-dd HH:mm, the end time and
                // the address. For example, a 09:00 start with a 09:30 end reads "...
                // 09:00–09:30".
                Assert.Contains("» calendar Calendar: Prenotazione Barba da Salone Esempio, " + inizio.ToString("yyyy-MM-dd HH:mm") + "–" + scelto.Fine(giorno).ToString("HH:mm")
                    + ", Via Roma 1 Milano, reminder 120 min before", s);
                // Pending local notifications are filtered by the reminder title, which carries
                // the shop's name.
                var promemoria = NotificationCenter.Current.PendingNotifications.Where(x => x.Title == "Ricordati la tua prenotazione Salone Esempio").ToList();
                // Two reminders are expected, each with its own text. For a 09:00 start, one falls
                // at 09:00 the day before and the other at 07:00 the same day.
                Assert.Contains(promemoria, x => x.Schedule.NotifyTime == inizio.AddHours(-24) && x.Description.EndsWith("è domani!"));
                Assert.Contains(promemoria, x => x.Schedule.NotifyTime == inizio.AddMinutes(-120) && x.Description.EndsWith("è tra 2 ore!"));
                // The chosen 120 minutes are also stored on the server's booking.
                SulServer(db => Assert.Equal(120, db.Prenotazioni.Single(x => x.ClienteUsername == "marco_cliente").MinutiPrimaReminder));
            }
        }

        [Fact]
        public void C09_PrenotaAncoraPerLoStessoGiorno()
        {
            using (var t = Marco())
            {
                t.Esegui("tap Taglio", "tap Prosegui");
                DateTime giorno = ScegliGiorno(t);
                t.Esegui("tap " + Orari(t.Phone.Screen).First().Orario, "tap Prenota l'appuntamento");
                // After booking, the app offers another booking for the same day, and choosing it
                // opens a second-booking page.
                Assert.Contains("== ‹ Seconda prenotazione ==", t.Esegui("answer Prenota ancora"));
                string s = t.Esegui("tap Shampoo", "tap Prosegui");
                // No day is tapped here: the page already shows the first booking's day as an
                // Italian weekday, day and month.
                Assert.Contains(giorno.ToString("dddd d MMMM", It), s);
                Conferma(t, Orari(s).Last().Orario);
                // Both stored bookings start on the same chosen day.
                SulServer(db => Assert.Equal(new[] { giorno, giorno }, db.Prenotazioni.Where(x => x.ClienteUsername == "marco_cliente").Select(x => x.OraInizio.Date)));
            }
        }

        [Fact]
        public void C10_LeProssimePrenotazioni()
        {
            using (var t = Marco())
            {
                string s = t.Esegui("tab Prenotazioni");
                Assert.Contains("Nessun appuntamento programmato", s);
                // The button on the empty list switches to the Prenota tab, and WaitFor holds
                // until that tab shows as selected.
                t.Esegui("tap Prenota ora");
                t.Phone.WaitFor("*Prenota*");
                // Tomorrow at 10:00, so the expected row reads 10:00.
                DateTime domani = DateTime.Today.AddDays(1).AddHours(10);
                SulServer(db =>
                {
                    db.Prenotazioni.Add(Prenotazione(domani, "luigi_barbiere", "Taglio"));
                    // A booking that started three hours ago must stay out of the upcoming list,
                    // leaving one row.
                    db.Prenotazioni.Add(Prenotazione(DateTime.Now.AddHours(-3), "mario_barbiere", "Barba"));
                });
                // RICARICA reloads the list, which was first filled before these bookings existed.
                s = t.Esegui("tab Prenotazioni", "tap RICARICA");
                Assert.Contains("listView: 1 row", s);
                // The row shows the shop's username, not its display name, next to the operator's
                // full name and the service.
                Assert.Contains(domani.ToString("dd/MM/yyyy") + " · Orario:  · 10:00 · Salone:  · salone_esempio · Operatore:  · Luigi Verdi · Servizi:  · Taglio", s);
            }
        }

        [Fact]
        public void C11_AnnullaUnaPrenotazione()
        {
            using (var t = new Telefono())
            {
                // The three bookings fall two, three and four days ahead, so each list row can be
                // found by its date alone.
                DateTime singola = DateTime.Today.AddDays(2).AddHours(9), bundle = DateTime.Today.AddDays(3).AddHours(10), periodica = DateTime.Today.AddDays(4).AddHours(15);
                SulServer(db =>
                {
                    db.Prenotazioni.Add(Prenotazione(singola, "mario_barbiere", "Taglio"));
                    // Two slots an hour apart share one BundleID. The list shows them as one row,
                    // so the list has three rows: the single booking, the bundle and the periodic
                    // appointment.
                    foreach (int fase in new[] { 0, 1 })
                    {
                        var slot = Prenotazione(bundle.AddMinutes(60 * fase), "luigi_barbiere", "Colore " + fase);
                        slot.BundleID = "colore";
                        slot.NomeServizioBundle = "Colore";
                        db.Prenotazioni.Add(slot);
                    }
                    // A recurring appointment with FrequenzaDiRipetizione 7: after an occurrence
                    // is cancelled, the list shows the next one seven days later.
                    db.AppuntamentiPeriodici.Add(new AppuntamentoPeriodico
                    {
                        Id = Store.NuovoId(), Attivo = true, UsernameBottega = "salone_esempio", UsernameBarbiere = "mario_barbiere", ClienteUsername = "marco_cliente",
                        DataInizio = periodica, MinutiDurata = 30, FrequenzaDiRipetizione = 7, Servizi = new List<Servizio> { new Servizio { Nome = "Barba", Prezzo = 10 } }
                    });
                });
                t.Accedi("marco_cliente", "marco123");
                Assert.Contains("listView: 3 rows", t.Esegui("tab Prenotazioni"));
                string riga = singola.ToString("dd/MM/yyyy") + " > Annulla l'appuntamento";
                // Answering No leaves all three rows in place.
                Assert.Contains("listView: 3 rows", t.Esegui("tap " + riga, "answer No"));
                Assert.Contains("La prenotazione è stata annullata.", t.Esegui("tap " + riga, "answer Si"));
                Assert.Contains("listView: 2 rows", t.Esegui("answer Ok"));
                // Cancelling the bundle's row removes both of its slots, as the empty Prenotazioni
                // at the end shows.
                Assert.Contains("La prenotazione è stata annullata.", t.Esegui("tap " + bundle.ToString("dd/MM/yyyy") + " > Annulla l'appuntamento", "answer Si"));
                // Cancelling a periodic occurrence adds a notice that the next occurrence will be
                // recreated.
                Assert.Contains("Il prossimo appuntamento sarà ricreato automaticamente dal sistema.", t.Esegui("answer Ok", "tap " + periodica.ToString("dd/MM/yyyy") + " > Annulla l'appuntamento", "answer Si"));
                // Two Oks close the alerts that the periodic cancel leaves open.
                string s = t.Esegui("answer Ok", "answer Ok");
                Assert.Contains("listView: 1 row", s);
                // The one row left is the next occurrence, seven days after the cancelled one.
                Assert.Contains(periodica.AddDays(7).ToString("dd/MM/yyyy"), s);
                SulServer(db =>
                {
                    Assert.Empty(db.Prenotazioni);
                    // The cancelled date is recorded in AppuntamentiSpostati, and the recurring
                    // appointment itself stays on the server.
                    Assert.Equal(new[] { periodica.Date }, db.AppuntamentiPeriodici.Single().AppuntamentiSpostati);
                });
            }
        }

        [Fact]
        public void C12_MessaggiAllOperatore()
        {
            using (var t = new Telefono())
            {
                // A booking that starts in thirty minutes, toward which the messaging buttons are
                // tested.
                SulServer(db => db.Prenotazioni.Add(Prenotazione(DateTime.Now.AddMinutes(30), "mario_barbiere", "Taglio")));
                t.Accedi("marco_cliente", "marco123");
                // The quoted labels are button texts; the stored text differs, for example
                // 'Ritardo 5 min' sends "Ritardo 5 minuti!".
                Assert.Contains("Messaggio inviato con successo!", t.Esegui("tab Prenotazioni", "tap 'Ritardo 5 min'"));
                Assert.Contains("Messaggio inviato con successo!", t.Esegui("answer Ok", "tap 'Sto arrivando'"));
                Assert.Contains("!! prompt: Messaggio!", t.Esegui("answer Ok", "tap Scrivi tu il messaggio"));
                // The text typed into the prompt is sent as it stands.
                Assert.Contains("Messaggio inviato con successo!", t.Esegui("answer Parcheggio pieno, arrivo a piedi"));
                // An empty message is not sent.
                Assert.DoesNotContain("!! alert", t.Esegui("answer Ok", "tap Scrivi tu il messaggio", "answer "));
                // Only three messages reach the server, in the order sent, so the blank answer
                // sent nothing.
                SulServer(db => Assert.Equal(new[] { "Ritardo 5 minuti!", "Sto arrivando!", "Parcheggio pieno, arrivo a piedi" }, db.MexPrenotazioni.Select(x => x.Messaggio)));
            }
        }

        [Fact]
        public void C13_PromemoriaECiManchi()
        {
            DateTime inizio = DateTime.Today.AddDays(3).AddHours(11);
            // Runs twice, with and without the shop setting that removes the "ci manchi"
            // notification, each time on a fresh phone with its own seeding.
            foreach (bool senzaCiManchi in new[] { false, true })
                using (var t = new Telefono())
                {
                    SulServer(db =>
                    {
                        var slot = Prenotazione(inizio, "mario_barbiere", "Taglio");
                        slot.MinutiPrimaReminder = 60;
                        db.Prenotazioni.Add(slot);
                        Salone(db).Settings.RimuovereNotificaCiManchi = senzaCiManchi;
                    });
                    // The reminders are set again once per start of the app.
                    typeof(barberbooking.Views.Clienti.ClientePrenotazioni).GetField("resettateNotifiche", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                    // resettateNotifiche was cleared just before, so opening the bookings tab sets
                    // the reminders again in this run too.
                    t.Accedi("marco_cliente", "marco123");
                    t.Esegui("tab Prenotazioni");
                    var pendenti = NotificationCenter.Current.PendingNotifications;
                    // For an 11:00 start three days out, the day-before reminder falls at 11:00
                    // two days out, and the stored 60 minutes give a 10:00 one.
                    Assert.Contains(pendenti, x => x.Schedule.NotifyTime == inizio.AddHours(-24));
                    Assert.Contains(pendenti, x => x.Schedule.NotifyTime == inizio.AddMinutes(-60) && x.Description.EndsWith("è tra 1 ora!"));
                    var ciManchi = pendenti.Where(x => x.Title == "Hey, ci manchi...").ToList();
                    // With the setting on there must be none of these; otherwise exactly one, due
                    // about 31 days from now, allowing a minute of drift for the time the test
                    // takes.
                    if (senzaCiManchi)
                        Assert.Empty(ciManchi);
                    else
                        Assert.Equal(DateTime.Now.AddDays(31), Assert.Single(ciManchi).Schedule.NotifyTime.Value, TimeSpan.FromMinutes(1));
                }
        }

        [Fact]
        public void C14_CodaPerUnGiornoPieno()
        {
            using (var t = Marco())
            {
                // giorno is the first open day at midnight. Each operator is then booked from
                // 00:00 for 23 hours, so no time is free.
                DateTime giorno = GiornoAperto();
                SulServer(db =>
                {
                    // Barbieri holds usernames, used directly as each slot's Barbiere.
                    foreach (string barbiere in Salone(db).Barbieri)
                        db.Prenotazioni.Add(new SlotPrenotazione { Id = Store.NuovoId(), Bottega = "salone_esempio", Barbiere = barbiere, ClienteNomeCompleto = "Occupato", OraInizio = giorno, OraFine = giorno.AddHours(23) });
                });
                t.Esegui("tap Taglio", "tap Prosegui");
                // ScegliGiorno lands on the same day the bookings filled.
                Assert.Equal(giorno, ScegliGiorno(t));
                string s = t.Phone.Screen;
                Assert.Contains("Nessun orario disponibile", s);
                Assert.Contains("Mario Bianchi non ha più orari liberi", s);
                // The custom band from 10:00 to 10:30 lasts 30 minutes, less than the 40 minutes
                // the selected service needs, so it is refused.
                s = t.Esegui("tap Mettiti in coda", "tap Personalizzata", "time timePicker_Inizio = 10:00", "time timePicker_Fine = 10:30", "tap Avanti");
                Assert.Contains("almeno di 40 minuti (tempo dei servizi selezionati)", s);
                // Pomeriggio is the afternoon band, which the server stores as 13:00 to 17:00 of
                // that day.
                s = t.Esegui("answer Ok", "tap Pomeriggio", "tap Avanti");
                Assert.Contains("Inserito in coda con successo!", s);
                Assert.Contains("== Prenota ==", t.Esegui("answer Ok"));
                SulServer(db =>
                {
                    var coda = Assert.Single(db.Code);
                    // The queue entry is stored with no operator, the 40 service minutes and the
                    // afternoon band, compared as one tuple.
                    Assert.Equal(("marco_cliente", (string)null, 40, giorno.AddHours(13), giorno.AddHours(17)),
                        (coda.UsernameCliente, coda.UsernameBarbiere, coda.MinutiDurata, coda.FasciaOrariaInizio, coda.FasciaOrariaFine));
                });
            }
        }

        [Fact]
        public void C15_ModificaLeMieInfo()
        {
            using (var t = new Telefono())
            {
                // A brand-new account, so the edits start from the sign-up values.
                NuovoCliente(t, "giulia_nuova");
                string s = t.Esegui("tab Profilo", "tap Modifica profilo");
                // The email is shown but disabled, so it can't be changed here.
                Assert.Contains("email_Editor: \"giulia_nuova@esempio.example\" (disabled)", s);
                // Ticking checkboxDataNascita goes with setting the birth date; it is stored as
                // AllowInfoDataNascita true.
                t.Esegui("type nomeCompleto_Editor = Giulia Neri Bassi", "type Entry_Citta = Torino", "check checkboxDataNascita = on", "date Picker_dataNascita = 1995-06-20");
                Assert.Contains("Le info sono state modificate con successo!", t.Esegui("tap Salva"));
                s = t.Esegui("answer Ok");
                Assert.Contains("== Profilo ==", s);
                Assert.Contains("Torino", s);
                SulServer(db =>
                {
                    var utente = db.Utente("giulia_nuova");
                    // Only the date part of DataNascita is compared, so a stored time of day
                    // doesn't matter.
                    Assert.Equal(("Giulia Neri Bassi", "Torino", true, new DateTime(1995, 6, 20)), (utente.NomeCompleto, utente.Citta, utente.AllowInfoDataNascita, utente.DataNascita.Date));
                });
            }
        }

        [Fact]
        public void C16_EliminaIlMioAccount()
        {
            using (var t = new Telefono())
            {
                NuovoCliente(t, "giulia_nuova");
                Assert.Contains("!! prompt: Attenzione!", t.Esegui("tab Profilo", "tap Modifica profilo", "tap Elimina account"));
                // The word typed in lower case is refused; only ELIMINA exactly goes on.
                Assert.Contains("Devi digitare 'ELIMINA' tutto maiuscolo per procedere", t.Esegui("answer elimina"));
                Assert.Contains("Grazie per aver utilizzato CutApp!", t.Esegui("answer Ok", "tap Elimina account", "answer ELIMINA"));
                Assert.Contains("== Login ==", t.Esegui("answer Ok"));
                // The user is gone from the server, and the same credentials then fail at login.
                SulServer(db => Assert.Null(db.Utente("giulia_nuova")));
                Assert.Contains("Nome utente o password errati!", t.Accedi("giulia_nuova", "giulia123"));
            }
        }

        [Fact]
        public void C17_IlMioProfilo()
        {
            using (var t = new Telefono())
            {
                // Two missed appointments are stored newest first. The profile lists them oldest
                // first, and the one at midnight shows no time.
                SulServer(db => db.Cliente("marco_cliente").DateAppuntamentiSaltati = new List<DateTime> { new DateTime(2025, 3, 4, 10, 0, 0), new DateTime(2025, 2, 1) });
                t.Accedi("marco_cliente", "marco123");
                string s = t.Esegui("tab Profilo");
                // \r is removed so the check holds whichever line endings the screen text uses.
                Assert.Contains("PUNTI FEDELTÀ 💥:\n  3", s.Replace("\r", ""));
                Assert.Contains("listAppuntamentiSaltati: 2 rows\n    - 01/02/2025\n    - 04/03/2025 · 10:00", s.Replace("\r", ""));
                Assert.Contains("Ogni 10 punti uno shampoo in omaggio", t.Esegui("tap buttonInfoPolicy"));

                // The picture file goes beside the phone's data directory, under a random name so
                // separate runs don't collide.
                string foto = Path.Combine(t.Phone.DataDirectory, "..", "foto-" + Guid.NewGuid().ToString("N") + ".png");
                // Writes the literal's bytes to that file; the photo command below hands its path
                // to the gallery picker that tapping fotoProfilo opened.
                File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg=="));
                Assert.Contains("!! gallery: Foto profilo", t.Esegui("answer Ok", "tap fotoProfilo"));
                Assert.Contains("Immagine modificata con successo.", t.Esegui("photo " + foto));
                // After the upload, the server user has a profile picture URL.
                SulServer(db => Assert.False(string.IsNullOrEmpty(db.Utente("marco_cliente").FotoProfiloUrl)));

                Assert.Contains("== ‹ Notifiche ==", t.Esegui("answer Ok", "tap buttonNotifiche"));
                Assert.Contains("Sei sicuro di voler disconnetterti?", t.Esegui("back", "tap buttonDisconnettiti"));
                Assert.Contains("== Login ==", t.Esegui("answer Si"));
                // Once logged out, the app's local store returns no user.
                Assert.Null(barberbooking.App.DBService.GetUtente());
            }
        }

        [Fact]
        public void C18_PrenotaDalProfiloDelSalone()
        {
            using (var t = Marco())
            {
                // Tapping the shop's name opens its profile page, with the description and a
                // message button.
                string s = t.Esegui("tab Esplora", "tap nomeNegozio_Label");
                Assert.Contains("Barberia nel centro di Milano", s);
                Assert.Contains("[Invia messaggio]", s);
                // Prenota! on the profile page leads to the service list, where the combined
                // service is chosen.
                t.Esegui("tap Prenota!", "tap Taglio e barba", "tap Prosegui");
                DateTime giorno = ScegliGiorno(t);
                Assert.Contains("Taglio e barba", t.Esegui("tap " + Orari(t.Phone.Screen).First().Orario));
                Conferma(t, null);
                Assert.Contains("Taglio e barba", t.Phone.Screen);
                // Exactly one booking is stored for the client, on the chosen day.
                SulServer(db => Assert.Equal(giorno, db.Prenotazioni.Single(x => x.ClienteUsername == "marco_cliente").OraInizio.Date));
            }
        }

        // ---- helpers ----

        internal static readonly System.Globalization.CultureInfo It = new System.Globalization.CultureInfo("it-IT");

        /// <summary>
        /// Opens a phone and logs in the seeded client; the caller owns the returned phone and
        /// disposes of it.
        /// </summary>
        internal static Telefono Marco()
        {
            var t = new Telefono();
            t.Accedi("marco_cliente", "marco123");
            return t;
        }

        /// <summary>Changes or reads the server's data, as the shop or another client would meanwhile.</summary>
        internal static void SulServer(Action<Store> azione)
        {
            // Holding Store.Lock while azione runs keeps any other code that takes the same lock
            // away from Store.Db until azione is done.
            lock (Store.Lock)
                azione(Store.Db);
        }

        /// <summary>
        /// The seeded shop that every booking in these tests uses.
        /// </summary>
        internal static Bottega Salone(Store db) => db.Bottega("salone_esempio");

        /// <summary>
        /// Single throws unless exactly one user has that full name, so an operator name listed on
        /// screen has to be unique.
        /// </summary>
        static string Username(Store db, string nomeCompleto) => db.Utenti.Single(x => x.NomeCompleto == nomeCompleto).Username;

        /// <summary>
        /// A 30-minute booking for the seeded client at the given start, with one service priced
        /// 18. Callers set extras such as BundleID or MinutiPrimaReminder on the result.
        /// </summary>
        internal static SlotPrenotazione Prenotazione(DateTime inizio, string barbiere, string servizio) => new SlotPrenotazione
        {
            Id = Store.NuovoId(), Bottega = "salone_esempio", Barbiere = barbiere, ClienteUsername = "marco_cliente", ClienteNomeCompleto = "Marco Rossi",
            OraInizio = inizio, OraFine = inizio.AddMinutes(30), ServiziPrenotati = new List<Servizio> { new Servizio { Nome = servizio, Prezzo = 18 } }
        };

        /// <summary>The first day after today the shop is open.</summary>
        internal static DateTime GiornoAperto()
        {
            // Steps forward a day at a time from tomorrow until GetOrari gives a day with at least
            // one non-empty list of hours; a null result, or all lists null or empty, counts as
            // closed. With tomorrow closed, as C08 sets up, it goes on to the next day.
            lock (Store.Lock)
                for (DateTime giorno = DateTime.Today.AddDays(1); ; giorno = giorno.AddDays(1))
                    if (Salone(Store.Db).GetOrari(giorno)?.Values.Any(x => x?.Count > 0) == true)
                        return giorno;
        }

        /// <summary>On the booking calendar, taps the first day after today that it offers (in the next month when needed).</summary>
        internal static DateTime ScegliGiorno(Telefono t)
        {
            // The app's first offered day is worked out from the server data, so the tap below can
            // be checked against it.
            DateTime giorno = GiornoAperto();
            // When that day falls in a later month than today, for example today the 31st and
            // tomorrow the 1st, the button under the month's Italian name is tapped first.
            if (giorno.Month != DateTime.Today.Month)
                t.Esegui("tap " + giorno.ToString("MMMM", It) + " > button");
            // The day number has to show as a bracketed label before it is tapped.
            Assert.Contains("[" + giorno.Day + "]", t.Phone.Screen);
            // Tapping the day opens the time step, whose heading asks for the hour.
            Assert.Contains("A che ora?", t.Esegui("tap " + giorno.Day));
            return giorno;
        }

        /// <summary>
        /// One listed time as the screen shows it: start, end and operator. Orario rebuilds the
        /// exact "start - end" text to tap.
        /// </summary>
        internal class Scelta
        {
            public string Da, A, Operatore;
            public string Orario => Da + " - " + A;
            /// <summary>
            /// Da and A parse as times of day added to the day's midnight, for example "9:30" on
            /// giorno gives 09:30 that day.
            /// </summary>
            public DateTime Inizio(DateTime giorno) => giorno.Add(TimeSpan.Parse(Da));
            public DateTime Fine(DateTime giorno) => giorno.Add(TimeSpan.Parse(A));
        }

        /// <summary>The times the slot step lists, in order.</summary>
        internal static List<Scelta> Orari(string schermo) =>
            Regex.Matches(schermo, @"- \[(\d{1,2}:\d\d) - (\d{1,2}:\d\d)\] · \[([^\]]+)\]").Select(m => new Scelta { Da = m.Groups[1].Value, A = m.Groups[2].Value, Operatore = m.Groups[3].Value }).ToList();

        /// <summary>Taps the time (when given), confirms the booking and goes on to the bookings tab.</summary>
        internal static void Conferma(Telefono t, string orario)
        {
            // A null orario means the time was already tapped and the summary is on screen.
            if (orario != null)
                t.Esegui("tap " + orario);
            Assert.Contains("Prenotazione effettuata!", t.Esegui("tap Prenota l'appuntamento"));
            // Declines the follow-up offer, which C09 accepts, then waits until the bookings tab
            // shows as selected.
            t.Esegui("answer No, grazie!");
            t.Phone.WaitFor("*Prenotazioni*");
        }

        /// <summary>Signs up from the Login page and confirms the phone with the code the server sent by SMS.</summary>
        internal static void NuovoCliente(Telefono t, string username)
        {
            t.Esegui("tap Clicca qui.", "type Entry_Username = " + username, "type Entry_Password = giulia123", "type Entry_ConfirmPassword = giulia123",
                "type Entry_Nome = Giulia Neri", "type Entry_Email = " + username + "@esempio.example", "pick Picker_sesso = Femmina",
                "type Entry_Telefono = 3335555555", "check ChcekBox_termini = on");
            Assert.Contains("== VerificaTelefonoPage ==", t.Esegui("tap Registrati"));
            // Reads the six-digit code from the server's text in t.Server; if no message matches,
            // the code is blank and verification is expected to fail.
            string codice = Regex.Match(t.Server, @"il tuo codice di verifica è (\d{6})").Groups[1].Value;
            // A verified sign-up lands on the tab bar with Prenota selected.
            Assert.Contains("tabs: Esplora | *Prenota* | Prenotazioni | Profilo", t.Esegui("type entryOTP = " + codice, "tap Verifica"));
        }
    }
}

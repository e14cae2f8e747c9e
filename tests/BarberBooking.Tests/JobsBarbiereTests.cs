/*
 * Runs the barber's daily work end to end by scripting a phone: each test opens a Telefono, types
 * text commands through Phone.Run and checks the screen text it gets back. E is the base helper;
 * Accedi, Esci, VaiAlGiorno and Prenota chain its commands into common steps, so each one starts
 * from whatever screen the previous step left. GiornoAperto picks dates the seeded week keeps
 * open, and It formats them as the app displays them. SulServer reads or changes Store.Db directly
 * under Store.Lock, either to set up what another user would have done or to check what the app
 * sent. The "Telefono" collection keeps xUnit from running these tests in parallel with the other
 * classes in that collection.
 */
using System;
using System.Linq;
using Xunit;

namespace BarberBooking.Tests
{
    // The barber's jobs (O1-O13), from the start as mario_barbiere, on the device against the server.
    [Collection("Telefono")]
    public class JobsBarbiereTests
    {
        // The lines one after another, as typed; the screen after the last one.
        internal static string E(Telefono t, params string[] righe)
        {
            // Starts as null, so E with no lines returns null; each Run overwrites it, so only the
            // screen after the last line is kept.
            string schermo = null;
            // Order matters: each command acts on the screen the previous one left, e.g. "tap
            // Accedi" only works after both entries are typed.
            foreach (string riga in righe)
                schermo = t.Phone.Run(riga);
            return schermo;
        }

        // The next day from tomorrow on that the seeded week opens for mario (Tuesday to Saturday).
        internal static DateTime GiornoAperto(int dopo = 1)
        {
            // Starts at today plus dopo days, so with the default of 1 the result is never today.
            DateTime giorno = DateTime.Today.AddDays(dopo);
            // Skips the two closed days. If tomorrow is Sunday, the loop moves to Monday and then
            // to Tuesday, which it returns.
            while (giorno.DayOfWeek == DayOfWeek.Sunday || giorno.DayOfWeek == DayOfWeek.Monday)
                giorno = giorno.AddDays(1);
            return giorno;
        }

        /// <summary>
        /// Italian culture, so "dd dddd" or "dddd d MMMM" gives the Italian day and month names
        /// that the screens are compared against.
        /// </summary>
        internal static readonly System.Globalization.CultureInfo It = new System.Globalization.CultureInfo("it-IT");

        /// <summary>
        /// The yyyy-MM-dd form that the "date" commands take and that pickerDataPeriodico shows on
        /// screen.
        /// </summary>
        internal static string Data(DateTime giorno) => giorno.ToString("yyyy-MM-dd");

        // The server's data, read or set up as another user's doing would leave it.
        internal static void SulServer(Action<BarberBooking.Server.Store> azione)
        {
            // Store.Lock is held for the whole action, so a read or a change happens as one step
            // for any other code that takes the same lock.
            lock (BarberBooking.Server.Store.Lock)
                azione(BarberBooking.Server.Store.Db);
        }

        /// <summary>
        /// Returns the screen after the tap, which callers check for the tabs of the user type that
        /// logged in.
        /// </summary>
        internal static string Accedi(Telefono t, string username, string password) =>
            E(t, "type Entry_Username = " + username, "type Entry_Password = " + password, "tap Accedi");

        /// <summary>
        /// Goes through the Profilo tab and confirms with Si. Both the barber and the client have
        /// that tab, so it works for either user.
        /// </summary>
        internal static string Esci(Telefono t) => E(t, "tab Profilo", "tap buttonDisconnettiti", "answer Si");

        // The barber's Home on that day, through the day label's date picker.
        internal static string VaiAlGiorno(Telefono t, DateTime giorno) => E(t, "tab Home", "tap label_giorno", "date " + Data(giorno));

        // A booking through the barber's "+" on that day: a walk-in by name, or the registered marco_cliente when nome is null.
        internal static string Prenota(Telefono t, DateTime giorno, string servizio, string orario, string nome = null)
        {
            // The "+" books on the day the Home is showing, so that day is set first.
            VaiAlGiorno(t, giorno);
            // The slot is tapped by its label as listed, e.g. "9:00 - 9:30", after picking the
            // service and going on.
            E(t, "tap +", "tap " + servizio, "tap Prosegui", "tap " + orario);
            if (nome == null)
            {
                // The registered client is found by searching "marco". The row is tapped only
                // after "marco_cliente" appears, so the search results are in place first.
                E(t, "tap Prenota un cliente registrato", "type Searchbar = marco");
                t.Phone.WaitFor("marco_cliente");
                E(t, "tap Marco Rossi");
            }
            else
                E(t, "type editor_NomeCompleto = " + nome);
            // Confirms the slot was reserved. The answer to that alert returns the screen of the
            // day, with the new booking.
            Assert.Contains("Lo slot è stato riservato.", E(t, "tap Prenota l'appuntamento"));
            return E(t, "answer Ok");
        }

        /// <summary>
        /// On login the barber sees only Home and Profilo and an empty day. The day then lists its
        /// bookings in start order, moves with the arrows and jumps with the date picker.
        /// </summary>
        [Fact]
        public void O1_PrenotazioniDelGiorno_GiorniAvantiIndietroEDatePicker()
        {
            using (var t = new Telefono())
            {
                string s = Accedi(t, "mario_barbiere", "mario123");
                Assert.Contains("tabs: *Home* | Profilo", s);
                Assert.Contains("listView: (empty)", s);
                // Compares the card value with every text from the shop-side test's helper; none
                // of them may equal it.
                var (carta, testi) = JobsBottegaGiornoTests.TesseraNonSelezionata();
                Assert.All(testi, testo => Assert.NotEqual(carta, testo));
                DateTime giorno = GiornoAperto();
                Prenota(t, giorno, "Barba", "10:00 - 10:15", "Paolo Neri");
                s = Prenota(t, giorno, "Taglio", "9:00 - 9:30", "Anna Bruni");
                // sorted by start time, whatever the order they were booked in
                Assert.Contains("listView: 2 rows", s);
                // Anna was booked second but starts at 9:00, before Paolo at 10:00, so the list
                // comes out sorted by start time.
                Assert.True(s.IndexOf("[Anna Bruni]") < s.IndexOf("[Paolo Neri]"));
                // a day forward shows that day's (none), a day back the two again
                s = E(t, "tap >");
                // The label shows the day as "dd dddd" in Italian; the next day holds no bookings.
                Assert.Contains(giorno.AddDays(1).ToString("dd dddd", It), s);
                Assert.Contains("listView: (empty)", s);
                s = E(t, "tap <");
                Assert.Contains(giorno.ToString("dd dddd", It), s);
                Assert.Contains("listView: 2 rows", s);
                // the date picker on the day's label
                s = VaiAlGiorno(t, giorno.AddDays(7));
                Assert.Contains(giorno.AddDays(7).ToString("dd dddd", It), s);
                Assert.Contains("listView: (empty)", s);
            }
        }

        /// <summary>
        /// Chiama on a registered client opens the dialer with the number from their account. A
        /// walk-in has only a name, so the app shows its generic alert.
        /// </summary>
        [Fact]
        public void O2_ChiamaIlCliente_RegistratoEAlBanco()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                DateTime giorno = GiornoAperto();
                Prenota(t, giorno, "Taglio", "9:00 - 9:30");
                Prenota(t, giorno, "Barba", "10:00 - 10:15", "Paolo Neri");
                Assert.Contains("» open tel:3334444444", E(t, "tap Marco Rossi > Chiama"));
                // a walk-in has no account to take the number from
                Assert.Contains("!! alert: Attenzione! — Qualcosa è andato storto", E(t, "tap Paolo Neri > Chiama"));
            }
        }

        /// <summary>
        /// Servito removes a booking. Without checkout settings it asks only for confirmation; with
        /// them it goes through the service, product and payment pages.
        /// </summary>
        [Fact]
        public void O3_Servito_DirettoEConIlCheckout()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                DateTime giorno = GiornoAperto();
                Prenota(t, giorno, "Taglio", "9:00 - 9:30");
                Prenota(t, giorno, "Barba", "10:00 - 10:15", "Paolo Neri");
                // straight: the shop takes neither prices nor products
                Assert.Contains("Sei sicuro di aver servito questa prenotazione?", E(t, "tap Paolo Neri > Servito"));
                Assert.DoesNotContain("!! alert", E(t, "answer Si"));
                // the row stays until the list reloads: served again, the server has it no more
                Assert.Contains("La prenotazione è stata eliminata o il cliente è già stato servito!", E(t, "tap Paolo Neri > Servito", "answer Si"));
                // Moving a day forward and back reloads the list, and the served row is then gone.
                string s = E(t, "answer Ok", "tap >", "tap <");
                Assert.DoesNotContain("Paolo Neri", s);
                // through the checkout pages, when the shop takes prices and products
                SulServer(db => { db.Bottega("salone_esempio").Settings.ServitoConPrezzi = true; db.Bottega("salone_esempio").Settings.ServitoConProdotti = true; });
                s = E(t, "tap Marco Rossi > Servito", "answer Si");
                // The first checkout page shows the booked Taglio at 18 with the barber as
                // operator.
                Assert.Contains("Taglio · [X] · Con · «Mario Bianchi» {Mario Bianchi} · € · \"18\"", s);
                E(t, "tap Aggiungi servizio", "pick Barba", "type editor_noteTecniche = Sfumatura alta", "tap Avanti");
                t.Phone.WaitFor("Shampoo antiforfora");
                s = E(t, "type Shampoo antiforfora > Quantità = 2", "tap Avanti");
                // The total is € 47. 20 in cash alone is refused as less than that total, while 20
                // in cash plus 27 by card makes exactly 47 and completes.
                Assert.Contains("€ 47", s);
                Assert.Contains("Il totale tra contanti e carta è minore del totale complessivo!", E(t, "type entry_contanti = 20", "tap Completa"));
                s = E(t, "answer Ok", "type entry_carta = 27", "tap Completa");
                // back on the day, with the stock warning; the served booking is gone
                Assert.Contains("── popup PopupWarning ──\n  Shampoo antiforfora sotto soglia!", s);
                s = E(t, "tap Ok");
                Assert.Contains("== Home ==", s);
                Assert.Contains("listView: (empty)", s);
                // One statistics row per service, with its price in order: the booked Taglio at 18
                // and the added Barba at 10.
                SulServer(db => Assert.Equal(new[] { ("Taglio", 18f), ("Barba", 10f) }, db.Statistiche.Where(x => x.Servizio && x.UsernameBarbiere == "mario_barbiere" && x.UsernameCliente == "marco_cliente").Select(x => (x.NomeServizio, x.Prezzo))));
            }
        }

        /// <summary>
        /// Disdici asks first, and No keeps both rows. Si asks for a message, and that message
        /// reaches the client's notifications.
        /// </summary>
        [Fact]
        public void O4_DisdiciConMessaggioAlCliente()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                DateTime giorno = GiornoAperto();
                Prenota(t, giorno, "Taglio", "9:00 - 9:30");
                Prenota(t, giorno, "Barba", "10:00 - 10:15", "Paolo Neri");
                // "No" keeps it
                Assert.Contains("Sei sicuro di voler eliminare questa prenotazione?", E(t, "tap Marco Rossi > Disdici"));
                Assert.Contains("listView: 2 rows", E(t, "answer No"));
                Assert.Contains("Inserisci un messaggio da inviare al cliente", E(t, "tap Marco Rossi > Disdici", "answer Si"));
                string s = E(t, "answer Ti aspetto domani");
                Assert.Contains("listView: 1 row", s);
                Assert.DoesNotContain("Marco Rossi", s);
                // the client is told, with the message
                SulServer(db => Assert.Contains(db.Notifiche, x => x.Username == "marco_cliente" && x.Contenuto.Contains("annullata. Ti aspetto domani")));
            }
        }

        /// <summary>
        /// Sposta can force a new time, keeping the length (9:00–9:30 becomes 11:00–11:30). It can
        /// also pick from free slots, or move a recurring booking to another date.
        /// </summary>
        [Fact]
        public void O5_SpostaForzatoEDagliOrariLiberi()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                DateTime giorno = GiornoAperto();
                Prenota(t, giorno, "Taglio", "9:00 - 9:30", "Anna Bruni");
                Prenota(t, giorno, "Barba", "10:00 - 10:15", "Paolo Neri");
                // forced: only the barber himself as operator
                string s = E(t, "tap Anna Bruni > Sposta", "answer Si");
                Assert.Contains("pickerOperatore: «mario_barbiere» {mario_barbiere}", s);
                s = E(t, "time pickerOrario = 11:00", "tap Forza lo spostamento");
                Assert.Contains("Prenotazione modificata con successo!", s);
                s = E(t, "answer Ok");
                // After the forced move Anna starts at 11:00, after Paolo at 10:00, so she now
                // lists second.
                Assert.True(s.IndexOf("[Paolo Neri]") < s.IndexOf("[Anna Bruni]"));
                Assert.Contains("11:00 · 11:30", s);
                // through the free slots (ClientePrenota2)
                s = E(t, "tap Paolo Neri > Sposta", "answer Si", "tap Visualizza gli orari disponibili");
                Assert.Contains("Scegli il nuovo orario della prenotazione", s);
                Assert.Contains("Vuoi spostare la prenotazione a " + giorno.ToString("dd/MM/yyyy") + " alle 12:00?", E(t, "tap 12:00 - 12:15#1"));
                Assert.Contains("Prenotazione modificata con successo!", E(t, "answer Si"));
                s = E(t, "answer Ok");
                Assert.Contains("[Paolo Neri] · Servizi: Barba · Descrizione:  · 12:00 · 12:15", s);
                // periodic: the occurrence of this day moves to the next day
                SulServer(db => db.AppuntamentiPeriodici.Add(new BarberBooking.Domain.Models.AppuntamentoPeriodico
                {
                    Id = BarberBooking.Server.Store.NuovoId(), Attivo = true, UsernameBottega = "salone_esempio", UsernameBarbiere = "mario_barbiere",
                    ClienteNomeCompleto = "Gino Periodico", DataInizio = giorno.AddHours(15), MinutiDurata = 30, FrequenzaDiRipetizione = 7,
                    Servizi = { new BarberBooking.Domain.Models.Servizio { Nome = "Taglio", Prezzo = 18 } }
                }));
                // The arrows reload the day so the recurring booking shows. Its move offers a date
                // picker instead of the free slots.
                s = E(t, "tap >", "tap <", "tap Gino Periodico > Sposta", "answer Si");
                Assert.Contains("pickerDataPeriodico: " + Data(giorno), s);
                Assert.DoesNotContain("Visualizza gli orari disponibili", s);
                Assert.Contains("Prenotazione modificata con successo!", E(t, "date pickerDataPeriodico = " + Data(giorno.AddDays(1)), "tap Sposta"));
                // Moved to the next day at the same 15:00–15:30, so it leaves this day and shows
                // on the next.
                s = E(t, "answer Ok");
                Assert.DoesNotContain("Gino Periodico", s);
                Assert.Contains("[Gino Periodico] · Servizi: Taglio · Descrizione:  · 15:00 · 15:30", E(t, "tap >"));
            }
        }

        /// <summary>
        /// The booking's client profile shows email and loyalty points. A message the client writes
        /// about the booking appears as a badge on the barber's row and opens in their
        /// notifications.
        /// </summary>
        [Fact]
        public void O6_ProfiloDelClienteEMessaggiDellaPrenotazione()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                Prenota(t, GiornoAperto(), "Taglio", "9:00 - 9:30");
                string s = E(t, "tap Marco Rossi > Marco Rossi");
                Assert.Contains("marco@esempio.example", s);
                Assert.Contains("PUNTI FEDELTÀ", s);
                // the booking moved to now, so that the client may write to the barber about it
                E(t, "back", "tap Marco Rossi > Sposta", "answer Si", "date pickerData = " + Data(DateTime.Today), "time pickerOrario = " + DateTime.Now.ToString("HH:mm"), "tap Forza lo spostamento", "answer Ok");
                Esci(t);
                Accedi(t, "marco_cliente", "marco123");
                E(t, "tab Prenotazioni", "tap Scrivi tu il messaggio", "answer Arrivo tra 5 minuti", "answer Ok");
                Esci(t);
                s = Accedi(t, "mario_barbiere", "mario123");
                // The row now shows book.png with a count of 1, for the one message.
                Assert.Contains("[Marco Rossi] · Servizi: Taglio · Descrizione:  · [book.png] · [1]", s);
                s = E(t, "tap Marco Rossi > book.png");
                Assert.Contains("== ‹ Notifiche cliente ==", s);
                Assert.Contains("Arrivo tra 5 minuti", s);
            }
        }

        /// <summary>
        /// With a single shop the "+" skips choosing one. Bookings for a registered client and for
        /// a walk-in both show with their times.
        /// </summary>
        [Fact]
        public void O7_PrenotazioneConIlPiu_ClienteRegistratoEAlBanco()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                DateTime giorno = GiornoAperto();
                VaiAlGiorno(t, giorno);
                // one shop: straight to its services
                string s = E(t, "tap +");
                Assert.Contains("mario_barbiere", s);
                Assert.Contains("[Taglio e barba]", s);
                s = E(t, "tap Taglio", "tap Prosegui");
                // Prosegui opens on the day chosen on the Home, shown as "dddd d MMMM" in Italian.
                Assert.Contains(giorno.ToString("dddd d MMMM", It), s);
                E(t, "back", "back");
                Prenota(t, giorno, "Taglio", "9:00 - 9:30");
                s = Prenota(t, giorno, "Barba", "10:00 - 10:15", "Paolo Neri");
                Assert.Contains("[Marco Rossi] · Servizi: Taglio · Descrizione:  · 09:00 · 09:30", s);
                Assert.Contains("[Paolo Neri] · Servizi: Barba · Descrizione:  · 10:00 · 10:15", s);
            }
        }

        /// <summary>
        /// When both barbers are booked all day, the client can only join the queue. The barber
        /// then sees a badge on that day alone, leading to the queue and a call to the client.
        /// </summary>
        [Fact]
        public void O8_CodaDAttesaEChiamataDelCliente()
        {
            using (var t = new Telefono())
            {
                // a full day, and marco_cliente waiting in its queue (CodaPage)
                DateTime giorno = GiornoAperto();
                SulServer(db =>
                {
                    // Each barber gets one booking from midnight to 23:00, which leaves no free
                    // slot that day.
                    foreach (string barbiere in new[] { "mario_barbiere", "luigi_barbiere" })
                        db.Prenotazioni.Add(new BarberBooking.Domain.Models.SlotPrenotazione { Id = BarberBooking.Server.Store.NuovoId(), Bottega = "salone_esempio", Barbiere = barbiere, ClienteNomeCompleto = "Occupato", OraInizio = giorno, OraFine = giorno.AddHours(23) });
                });
                Accedi(t, "marco_cliente", "marco123");
                E(t, "tap Taglio", "tap Prosegui");
                // The calendar opens on the current month, so a date in the next month needs its
                // month's button first.
                if (giorno.Month != DateTime.Today.Month)
                    E(t, "tap " + giorno.ToString("MMMM", It) + " > button");
                E(t, "tap " + giorno.Day, "tap Mettiti in coda", "tap Pomeriggio", "tap Avanti");
                Assert.Contains("Inserito in coda con successo!", t.Phone.Screen);
                E(t, "answer Ok");
                Esci(t);
                // the badge on that day only
                Accedi(t, "mario_barbiere", "mario123");
                string s = VaiAlGiorno(t, giorno);
                // The queue icon with a count of 1 appears on this day; the next day has none.
                Assert.Contains("[operatori100.png]\n  [1]", s);
                Assert.DoesNotContain("operatori100.png", E(t, "tap >"));
                s = E(t, "tap <", "tap operatori100.png");
                Assert.Contains("== ‹ Code ==", s);
                Assert.Contains("Marco Rossi", s);
                // Pomeriggio puts the client in the queue from 13:00 to 17:00.
                Assert.Contains("In coda da: 13:00 a: 17:00", s);
                Assert.Contains("» open tel:3334444444", E(t, "tap Marco Rossi > Chiama"));
            }
        }

        /// <summary>
        /// Async because the two sign-ups call RestService directly and are awaited before the app
        /// is driven. The shop sends each barber a proposal; one accepts and joins, the other
        /// refuses and stays without a shop.
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task O9_ProposteDiLavoroAccettataERifiutata()
        {
            using (var t = new Telefono())
            {
                // two barbers who work for no shop, signed up through the server's sign-up endpoints the app has
                foreach (string nuovo in new[] { "anna_barbiera", "piero_barbiere" })
                {
                    var utente = new BarberBooking.Domain.Models.Utente { Username = nuovo, PasswordHash = "nuovo123", TipoUtente = BarberBooking.Domain.Models.TipoUtente.Barbiere, NomeCompleto = nuovo == "anna_barbiera" ? "Anna Neri" : "Piero Gialli", EMail = nuovo + "@esempio.example", Prefisso = "39", Telefono = "3335555555", CodiceProprietario = "jalnera" };
                    // Both calls must succeed; the accounts then log in with the same text given
                    // as PasswordHash.
                    Assert.True((await barberbooking.App.RestService.SigninUtente(utente)).IsSuccessStatusCode);
                    Assert.True((await barberbooking.App.RestService.SigninBarbiere(nuovo)).IsSuccessStatusCode);
                }
                // the shop proposes itself to both
                Accedi(t, "salone_esempio", "salone123");
                E(t, "tab Ricerca", "tap Operatori", "type Searchbar = neri");
                t.Phone.WaitFor("anna_barbiera");
                Assert.Contains("Richiesta inviata con successo", E(t, "tap Anna Neri", "tap Invia richiesta assunzione"));
                E(t, "answer Ok", "back", "type Searchbar = gialli");
                t.Phone.WaitFor("piero_barbiere");
                Assert.Contains("Richiesta inviata con successo", E(t, "tap Piero Gialli", "tap Invia richiesta assunzione"));
                E(t, "answer Ok", "back");
                Esci(t);
                // one accepts
                Accedi(t, "anna_barbiera", "nuovo123");
                string s = E(t, "tab Profilo");
                Assert.Contains("Proposte dalle botteghe", s);
                Assert.Contains("Hai accettato la richiesta", E(t, "tap Accetta"));
                s = E(t, "answer Ok");
                Assert.DoesNotContain("Proposte dalle botteghe", s);
                Assert.Contains("[salone_esempio]", s);
                // Already on Profilo, so the logout button is tapped without switching tab.
                E(t, "tap buttonDisconnettiti", "answer Si");
                // the other refuses
                Accedi(t, "piero_barbiere", "nuovo123");
                E(t, "tab Profilo");
                Assert.Contains("Hai rifiutato la richiesta", E(t, "tap Rifiuta"));
                s = E(t, "answer Ok");
                Assert.DoesNotContain("Proposte dalle botteghe", s);
                Assert.DoesNotContain("salone_esempio", s);
            }
        }

        /// <summary>
        /// A shop the barber works for opens with Licenziati in its toolbar, its description and
        /// address. Invia messaggio only answers that messaging is in development.
        /// </summary>
        [Fact]
        public void O10_ProfiloDellaBottega()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                string s = E(t, "tab Profilo");
                Assert.Contains("Botteghe", s);
                s = E(t, "tap salone_esempio");
                Assert.Contains("toolbar: [Licenziati]", s);
                Assert.Contains("Barberia nel centro di Milano", s);
                Assert.Contains("Via Roma 1", s);
                Assert.Contains("La messaggistica istantanea è in sviluppo", E(t, "tap Invia messaggio"));
            }
        }

        /// <summary>
        /// A booking is made first, so quitting has something to cancel. Each No keeps the job, the
        /// second Si warns of cancellation, and afterwards the shop, the booking and the "+" are
        /// all gone.
        /// </summary>
        [Fact]
        public void O11_Licenziati()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                Prenota(t, GiornoAperto(), "Taglio", "9:00 - 9:30");
                E(t, "tab Profilo", "tap salone_esempio");
                // "No" keeps the job
                Assert.Contains("Sei sicuro di voler licenziarti?", E(t, "tap Licenziati"));
                Assert.Contains("toolbar: [Licenziati]", E(t, "answer No"));
                Assert.Contains("Quest'operazione causa la CANCELLAZIONE di prenotazioni.", E(t, "tap Licenziati", "answer Si"));
                Assert.Contains("Ti sei licenziato", E(t, "tap Ok"));
                string s = E(t, "answer Ok");
                Assert.DoesNotContain("toolbar: [Licenziati]", s);
                s = E(t, "back");
                Assert.DoesNotContain("[salone_esempio]", s);
                // the future booking went with the job, its client told; "+" has no shop to book in
                s = VaiAlGiorno(t, GiornoAperto());
                Assert.Contains("listView: (empty)", s);
                Assert.Contains("listView: (empty)", E(t, "tap +"));
                // The cancelled booking's client is told the operator no longer works in the shop.
                SulServer(db => Assert.Contains(db.Notifiche, x => x.Username == "marco_cliente" && x.Contenuto.Contains("l'operatore non lavora più nel salone")));
            }
        }

        /// <summary>
        /// The email cannot be edited. A 5-digit phone number is refused, a 10-digit one is
        /// accepted, and the new full name reaches the server.
        /// </summary>
        [Fact]
        public void O12_ModificaLeMieInfo()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                string s = E(t, "tab Profilo", "tap Modifica profilo");
                Assert.Contains("email_Editor: \"mario@esempio.example\" (disabled)", s);
                // a number of 5 digits is refused
                Assert.Contains("Il numero di telefono deve essere valido!", E(t, "type telefono_Editor = 33399", "tap Salva"));
                E(t, "answer Ok", "type telefono_Editor = 3339998888", "type nomeCompleto_Editor = Mario Bianchi Jr");
                Assert.Contains("Le info sono state modificate con successo!", E(t, "tap Salva"));
                s = E(t, "answer Ok", "back");
                Assert.Contains("3339998888", s);
                SulServer(db => Assert.Equal("Mario Bianchi Jr", db.Utente("mario_barbiere").NomeCompleto));
            }
        }

        /// <summary>
        /// The grid lists slots in time order even though Barba was booked first. A slot opens its
        /// booking, "Riserva slot" starts a booking on that day, and an empty day says there are no
        /// slots.
        /// </summary>
        [Fact]
        public void O13_IlGiornoAGrigliaDiSlot()
        {
            using (var t = new Telefono())
            {
                Accedi(t, "mario_barbiere", "mario123");
                DateTime giorno = GiornoAperto();
                Prenota(t, giorno, "Barba", "10:00 - 10:15", "Paolo Neri");
                Prenota(t, giorno, "Taglio", "9:00 - 9:30");
                string s = E(t, "tap date_range_black_24dp.png");
                Assert.Contains("== ‹ " + giorno.ToString("dd/MM/yyyy") + " ==", s);
                Assert.True(s.IndexOf("[da 09:00 a 09:30]") < s.IndexOf("[da 10:00 a 10:15]"));
                // a slot opens its booking
                s = E(t, "tap da 09:00 a 09:30");
                Assert.Contains("Cliente: Marco Rossi", s);
                Assert.Contains("Servizi: Taglio", s);
                // "Riserva slot" books on the barber's shop that day
                s = E(t, "back", "tap Riserva slot", "tap Taglio", "tap Prosegui");
                Assert.Contains(giorno.ToString("dddd d MMMM", It), s);
                // a day with no bookings
                s = E(t, "back", "back", "back", "tap >", "tap date_range_black_24dp.png");
                Assert.Contains("Non ci sono slot", s);
            }
        }
    }
}

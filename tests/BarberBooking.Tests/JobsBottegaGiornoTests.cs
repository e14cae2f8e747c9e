/*
 * Drives the shop side of the app end to end. Each test seeds the server store directly, logs in
 * as the seeded shop on a simulated phone, runs scripted UI commands, and then asserts both the
 * screen text and what the store holds. Dates are picked relative to today by Aperto and Pieno, so
 * the seeded weekly hours apply on any run date. Giorno and Seleziona bundle the login, date
 * picking and month navigation that most tests repeat. Pagina and TesseraNonSelezionata reach into
 * the live pages by reflection for checks that the screen text cannot show. The xUnit collection
 * attribute keeps these tests from running in parallel with other tests of the same collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using barberbooking.Views.Botteghe;
using barberbooking.Views.Clienti;
using BarberBooking.Domain.Models;
using BarberBooking.Server;
using Xamarin.Forms;
using Xunit;

namespace BarberBooking.Tests
{
    // The shop's day (B1-B25): logged in as the seeded shop, every job from the start of the app.
    [Collection("Telefono")]
    public class JobsBottegaGiornoTests
    {
        /// <summary>
        /// Used both as the login username and as the shop key of every seeded record (bookings,
        /// queues, promotions, closures, requests), so it must match the seeded shop's username.
        /// </summary>
        const string Bottega = "salone_esempio";

        // The seeded shop opens Tuesday to Saturday: the first open day from today, going by passo days (today left out).
        static DateTime Aperto(int passo)
        {
            // Starts one step from today, so today itself is never returned, and a negative passo
            // walks backwards. Example: on a Tuesday, Aperto(-1) gives Monday, skips it and
            // Sunday, and returns Saturday. On a Saturday, Aperto(1) skips Sunday and Monday and
            // returns Tuesday.
            var giorno = DateTime.Today.AddDays(passo);
            // Only Sunday and Monday are skipped; every other weekday is accepted as soon as it is
            // reached.
            while (giorno.DayOfWeek == DayOfWeek.Sunday || giorno.DayOfWeek == DayOfWeek.Monday)
                giorno = giorno.AddDays(passo);
            return giorno;
        }

        // The next day both barbers work 09:00-13:00 and 14:30-19:00 (Tuesday, Wednesday, Friday).
        static DateTime Pieno()
        {
            // Starts tomorrow and moves one day at a time, so the result is at most a week away.
            // On a Friday it returns the following Tuesday; on a Thursday it returns Friday.
            var giorno = DateTime.Today.AddDays(1);
            while (giorno.DayOfWeek != DayOfWeek.Tuesday && giorno.DayOfWeek != DayOfWeek.Wednesday && giorno.DayOfWeek != DayOfWeek.Friday)
                giorno = giorno.AddDays(1);
            return giorno;
        }

        /// <summary>
        /// Gives the year-month-day text that the phone's date commands take. Months and days are
        /// zero padded, so single digits come out as two.
        /// </summary>
        static string Data(DateTime giorno) => giorno.ToString("yyyy-MM-dd");

        // What the server holds, changed as another user of the shop would have changed it.
        static void Server(Action<Store> cambia)
        {
            // Every change the test makes to Store.Db happens while holding Store.Lock, so it
            // cannot interleave with any other code that locks the same object.
            lock (Store.Lock)
                cambia(Store.Db);
        }

        /// <summary>
        /// The value is computed inside the lock and then returned. A lazy query returned from
        /// leggi would run only after the lock is released, which is why the tests call ToList or
        /// ToArray inside the lambda.
        /// </summary>
        static T Server<T>(Func<Store, T> leggi)
        {
            lock (Store.Lock)
                return leggi(Store.Db);
        }

        // A booking as a client makes it (or as the shop's staff, for a walk-in with no username).
        static SlotPrenotazione Prenotazione(DateTime giorno, string ora, int minuti, string barbiere, string cliente, string nome, string servizio = "Taglio", float prezzo = 18)
        {
            // Builds a booking for the seeded shop with exactly one service. A null cliente stands
            // for a walk-in; B02 expects calling such a booking to end in an error alert.
            var slot = new SlotPrenotazione
            {
                Id = Store.NuovoId(), Bottega = Bottega, Barbiere = barbiere, ClienteUsername = cliente, ClienteNomeCompleto = nome,
                OraInizio = giorno.Date + TimeSpan.Parse(ora), DataPrenotazione = DateTime.Now,
                ServiziPrenotati = new List<Servizio> { new Servizio { Nome = servizio, Prezzo = prezzo } }
            };
            // The end is derived from the start: a day at 10:00 with minuti 30 gives OraFine
            // 10:30, which the list row prints as the second time.
            slot.OraFine = slot.OraInizio.AddMinutes(minuti);
            // The slot is stored before the app loads the day. Tests such as B03 and B06 keep the
            // returned object to find the booking's statistics rows or to compare its barber and
            // times after a move.
            Server(db => db.Prenotazioni.Add(slot));
            return slot;
        }

        // Logged in as the shop, its Home on the day given (the date picker of the day's label), in the calendar grid or the list.
        static string Giorno(Telefono t, DateTime giorno, bool griglia = true)
        {
            // Each call logs in afresh as the shop with the seeded password before it picks the
            // day.
            t.Accedi(Bottega, "salone123");
            // Opens the date picker through the day's label and sets it to the requested day.
            t.Esegui("tap label_giorno", "date " + Data(giorno));
            // With griglia set, the calendar icon switches the Home to the per-barber grid, where
            // names and services are upper case. Otherwise the list view shown after picking the
            // date is returned as it is on screen.
            return griglia ? t.Esegui("tap imageCalendario") : t.Phone.Screen;
        }

        // The Calendario tab with the days selected, each in its month.
        static string Seleziona(Telefono t, params DateTime[] giorni)
        {
            // The tab's first screen supplies the month label that the loop parses.
            string schermo = t.Esegui("tab Calendario");
            // Days are visited in date order, so each next day starts from the month already shown
            // and the arrows mostly move forward.
            foreach (var giorno in giorni.OrderBy(x => x))
            {
                // Reads the shown month from the text after "Mese:" (month name and year) and
                // parses it with the it-IT culture. If the label is missing, the empty match fails
                // to parse and FormatException is thrown.
                var mese = DateTime.ParseExact(System.Text.RegularExpressions.Regex.Match(schermo, @"Mese: (\w+ \d{4})").Groups[1].Value, "MMMM yyyy", new System.Globalization.CultureInfo("it-IT"));
                // Taps right once per month until the shown month is the day's month. For example,
                // if March is shown and the target is in May, it taps twice.
                for (; mese < new DateTime(giorno.Year, giorno.Month, 1); mese = mese.AddMonths(1))
                    t.Esegui("tap arrow_right_black_48dp");
                // This backward loop runs only when the day lies before the shown month, so at
                // most one of the two loops taps.
                for (; mese > new DateTime(giorno.Year, giorno.Month, 1); mese = mese.AddMonths(-1))
                    t.Esegui("tap arrow_left_black_48dp");
                // Taps the day number, which toggles the day's selection (B16 uses a second tap to
                // deselect). The screen after the last tap is what callers check, such as the
                // "Giorni selezionati" count.
                schermo = t.Esegui("tap " + giorno.Day);
            }
            return schermo;
        }

        // The page on top of the tab shown.
        internal static Page Pagina() => ((NavigationPage)((TabbedPage)Application.Current.MainPage).CurrentPage).CurrentPage;

        // A tile of the strip of days (the Home's collectionData) for a day not selected: its card's colour and its texts'.
        internal static (Color Carta, Color[] Testi) TesseraNonSelezionata() => Android.OS.Looper.MainLooper.Send(() =>
        {
            // The page on top of the current tab must be the shop's Home, or the field lookup
            // below will not find collectionData.
            var casa = Pagina();
            // collectionData is private, so it is read by reflection. If the page has no such
            // field, GetField returns null and the GetValue call throws.
            var striscia = (CollectionView)casa.GetType().GetField("collectionData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(casa);
            // A fresh tile is built from the item template rather than taken from the realised
            // cells, so the check does not depend on which cells are on screen.
            var tessera = (Grid)striscia.ItemTemplate.CreateContent();
            // Binds the tile to the first day that is not selected. First throws
            // InvalidOperationException if every day in the strip is selected.
            tessera.BindingContext = striscia.ItemsSource.Cast<BottegaHome.DataBottegaHome>().First(x => !x.Selezionata);
            // Relies on the template's layout: the card is the grid's first child, and its content
            // is a StackLayout whose labels are the tile's texts.
            var carta = (Frame)tessera.Children[0];
            // Returns the card colour with each label's text colour, in child order. B01 requires
            // every text colour to differ from the card colour.
            return (carta.BackgroundColor, ((StackLayout)carta.Content).Children.OfType<Label>().Select(x => x.TextColor).ToArray());
        });

        /// <summary>
        /// Checks the day view in both its forms (list and grid), together with day navigation, the
        /// day's promotion and the waiting-queue count.
        /// </summary>
        [Fact]
        public void B01_AgendaDelGiorno_GrigliaListaGiorniPromozioneCoda()
        {
            // Each test owns one Telefono, which is disposed at the end of the using block.
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                // Two bookings for different barbers: one for a registered client and one for a
                // walk-in (null username) with another service and price.
                Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                Prenotazione(giorno, "11:00", 20, "luigi_barbiere", null, "Paolo Neri", "Barba", 10);
                Server(db =>
                {
                    // The promotion covers only this day, so its message must appear there and not
                    // on today's Home, as checked at the end.
                    db.Promozioni.Add(new Promozione { Id = Store.NuovoId(), UsernameBottega = Bottega, Giorni = new HashSet<DateTime> { giorno }, MessaggioPrenotazione = "Shampoo in omaggio" });
                    // One afternoon queue entry for the day, which the day view shows as the "[1]"
                    // count.
                    db.Code.Add(new Coda { Id = Store.NuovoId(), UsernameBottega = Bottega, UsernameCliente = "marco_cliente", ClienteNomeCompleto = "Marco Rossi", MinutiDurata = 30, FasciaOrariaInizio = giorno.AddHours(15), FasciaOrariaFine = giorno.AddHours(18) });
                });

                // Login lands on today, in list view.
                string oggi = t.Accedi(Bottega, "salone123");
                Assert.Contains("[" + Etichetta(DateTime.Today) + "]", oggi);
                Assert.Contains("listView:", oggi);
                var (carta, testi) = TesseraNonSelezionata();
                // Fails on the first label whose text colour equals the card's background.
                Assert.All(testi, testo => Assert.NotEqual(carta, testo));

                // The day's tile in the strip of days.
                string lista = t.Esegui("tap " + giorno.ToString("dd") + " > button");
                Assert.Contains("[" + Etichetta(giorno) + "]", lista);
                Assert.Contains("Promozione giornaliera Shampoo in omaggio", lista);
                // The list row joins client, services, barber, an empty description, start and
                // end. The end 10:30 comes from the 30 minutes given to Prenotazione.
                Assert.Contains("[Marco Rossi] · Servizi: Taglio · Operatore: mario_barbiere · Descrizione:  · 10:00 · 10:30", lista);
                Assert.Contains("[Paolo Neri] · Servizi: Barba · Operatore: luigi_barbiere", lista);
                Assert.Contains("  [1]", lista);

                string griglia = t.Esegui("tap imageCalendario");
                Assert.Contains("Mario Bianchi", griglia);
                Assert.Contains("Luigi Verdi", griglia);
                // Carriage returns are stripped so the grid's name line and service line can be
                // matched with a plain newline.
                Assert.Contains("[MARCO ROSSI]\n  [TAGLIO]", griglia.Replace("\r", ""));
                Assert.DoesNotContain("listView:", griglia);

                // ">" moves one day forward and "<" one day back, and the day's label must follow
                // each move.
                Assert.Contains("[" + Etichetta(giorno.AddDays(1)) + "]", t.Esegui("tap >"));
                string indietro = t.Esegui("tap <");
                Assert.Contains("[" + Etichetta(giorno) + "]", indietro);
                Assert.Contains("[PAOLO NERI]", indietro);
                // The home icon returns to today, where the one-day promotion no longer shows.
                string casa = t.Esegui("tap home_black_24dp.png");
                Assert.Contains("[" + Etichetta(DateTime.Today) + "]", casa);
                Assert.DoesNotContain("Promozione giornaliera", casa);
            }
        }

        /// <summary>
        /// Calling from a booking's popup: a registered client is dialled, and a walk-in with no
        /// user behind it gives an error.
        /// </summary>
        [Fact]
        public void B02_ChiamaIlCliente_RegistratoAlTelefonoSenzaNumeroErrore()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                Prenotazione(giorno, "11:00", 20, "luigi_barbiere", null, "Paolo Neri");
                Giorno(t, giorno);
                // The registered client's phone comes from the seeded user, so Chiama opens a tel:
                // link with that number.
                Assert.Contains("» open tel:3334444444", t.Esegui("tap MARCO ROSSI", "tap Chiama"));
                Assert.Contains("!! alert: Attenzione! — Qualcosa è andato storto", t.Esegui("tap PAOLO NERI", "tap Chiama"));
            }
        }

        /// <summary>
        /// Serving a booking, first straight away with the seeded settings, then through the
        /// services, products and payment checkout after enabling both options.
        /// </summary>
        [Fact]
        public void B03_Servito_DirettoEConCheckoutDiServiziProdottiEPagamento()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                var paolo = Prenotazione(giorno, "11:00", 30, "mario_barbiere", null, "Paolo Neri");
                // The client starts at 8 points, and the checks below expect 12 after this single
                // serving.
                Server(db => db.Cliente("marco_cliente").PuntiFedelta = 8);

                // Straight, as the seeded settings say: the booked services to the booking's barber.
                Giorno(t, giorno);
                // Serving asks for confirmation first. Only after "Si" is the booking gone from
                // the grid.
                Assert.Contains("Sei sicuro di aver servito questa prenotazione?", t.Esegui("tap MARCO ROSSI", "tap Servito"));
                string servito = t.Esegui("answer Si");
                Assert.Contains("Il cliente ha raggiunto: 12 punti.", servito);
                Assert.DoesNotContain("[MARCO ROSSI]", servito);
                Assert.Equal(12, Server(db => db.Cliente("marco_cliente").PuntiFedelta));

                // With prices and products (Impostazioni > Altro): services, products, then the payment.
                t.Esegui("tap Ok", "tab Impostazioni", "tap Altro",
                    "check Aggiungere informazioni sui prodotti acquistati dal cliente dopo aver servito una prenotazione = on",
                    "check Aggiungere informazioni sui prezzi dei servizi dopo aver servito una prenotazione = on",
                    "tap save_black_48dp", "answer Ok", "tab Home");
                // With both options on, serving opens a checkout of services, then products, then
                // payment, each page left with Avanti.
                string servizi = t.Esegui("tap PAOLO NERI", "tap Servito", "answer Si");
                // The services page starts with the booked service, its barber preselected from
                // the booking and its price as booked.
                Assert.Contains("Taglio · [X] · Con · «Mario Bianchi» {Mario Bianchi | Luigi Verdi} · € · \"18\"", servizi);
                // Adds a second service, moves the cut to the other barber, and types a price that
                // is not a number.
                t.Esegui("tap Aggiungi servizio", "pick Shampoo", "pick Taglio > Con = Luigi Verdi", "type Taglio > € = 18,5x");
                // The non-numeric price is refused when pressing Avanti, and the page stays.
                Assert.Contains("I prezzi non sono in formato numerico!", t.Esegui("tap Avanti"));
                // 18,50 uses the decimal comma. The technical notes end up on the cut's statistics
                // row, as checked below.
                string prodotti = t.Esegui("answer Ok", "type Taglio > € = 18,50", "type editor_noteTecniche = sfumatura bassa", "tap Avanti");
                Assert.Contains("Shampoo antiforfora · Quantità · \"0\" · unità € · \"9,5\"", prodotti);
                // Two units at 9,5 each give 19 for the product.
                string prezzi = t.Esegui("type Shampoo antiforfora > Quantità = 2", "tap Avanti");
                // The total due is 18,5 for the cut, plus 5 for the added shampoo service, plus 19
                // for the products: 42,5.
                Assert.Contains("€ 42,5", prezzi);
                // The payment is split into 20 in cash and 22,5 by card, which adds up to the 42,5
                // due.
                string fatto = t.Esegui("type entry_contanti = 20", "type entry_carta = 22,5", "tap Completa");
                // A stock warning for the product sold appears once the checkout is completed.
                Assert.Contains("Shampoo antiforfora sotto soglia!", fatto);
                Assert.DoesNotContain("[PAOLO NERI]", fatto);
                // The statistics rows of this serving are found through the booking's start time,
                // read from the slot object kept from Prenotazione.
                var righe = Server(db => db.Statistiche.Where(x => x.OraInizio == paolo.OraInizio).ToList());
                Assert.Contains(righe, x => x.NomeServizio == "Taglio" && x.UsernameBarbiere == "luigi_barbiere" && x.Prezzo == 18.5f && x.NoteTecniche == "sfumatura bassa");
                // The added shampoo stays with the booking's own barber, at the price of 5 that
                // the services page gave it.
                Assert.Contains(righe, x => x.NomeServizio == "Shampoo" && x.UsernameBarbiere == "mario_barbiere" && x.Prezzo == 5);
                Assert.Contains(righe, x => x.NomeServizio == "Shampoo antiforfora" && x.Quantita == 2 && x.Prezzo == 19);
                // Cash and card may be spread over the rows, so only their sum is checked against
                // 42,5.
                Assert.Equal(42.5f, righe.Sum(x => x.PagatoContanti + x.PagatoCarta));
            }
        }

        /// <summary>
        /// Serving every booking of a past day in one step.
        /// </summary>
        [Fact]
        public void B04_ServiTuttoIlGiorno_GiornoPassato()
        {
            using (var t = new Telefono())
            {
                // Aperto(-1) is the last open day before today, so its bookings are in the past.
                var ieri = Aperto(-1);
                Prenotazione(ieri, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                // Same start time but different barbers, so the two bookings do not clash.
                Prenotazione(ieri, "10:00", 20, "luigi_barbiere", null, "Paolo Neri", "Barba", 10);
                // A past day that still has bookings offers to serve them all at once.
                Assert.Contains("[Clicca qui per servire tutte le prenotazioni effettuate.]", Giorno(t, ieri));
                Assert.Contains("Sei sicuro di voler servire tutte le prenotazioni del giorno?", t.Esegui("tap Clicca qui per servire"));
                string servito = t.Esegui("answer Si");
                Assert.DoesNotContain("MARCO ROSSI", servito);
                // Once nothing is left to serve, the same place offers the weekly statistics
                // instead.
                Assert.Contains("[Clicca qui per guardare le statistiche settimanali.]", servito);
                // One statistics row per served booking. The names are sorted so the order of
                // insertion does not matter.
                Assert.Equal(new[] { "Barba", "Taglio" }, Server(db => db.Statistiche.Select(x => x.NomeServizio).OrderBy(x => x).ToArray()));
            }
        }

        [Fact]
        public void B05_Disdici_ConMessaggioAlCliente()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                Giorno(t, giorno);
                // Answering "No" at the confirmation keeps the booking.
                Assert.Contains("[MARCO ROSSI]", t.Esegui("tap MARCO ROSSI", "tap Disdici", "answer No"));
                // After "Si" a message is asked for, and the typed text becomes the tail of the
                // client's cancellation notice.
                Assert.Contains("Inserisci un messaggio da inviare al cliente", t.Esegui("tap MARCO ROSSI", "tap Disdici", "answer Si"));
                Assert.DoesNotContain("MARCO ROSSI", t.Esegui("answer Il barbiere è malato, ci scusiamo"));
                // The only booking of the test is removed from the store.
                Assert.Empty(Server(db => db.Prenotazioni));
                Assert.Contains(Server(db => db.Notifiche.Where(x => x.Username == "marco_cliente").ToList()),
                    x => x.Contenuto.Contains("è stata annullata. Il barbiere è malato, ci scusiamo"));
            }
        }

        /// <summary>
        /// Moving bookings: a forced move to another barber, time and length; a move through the
        /// day's free times; and a periodic occurrence moved to another day.
        /// </summary>
        [Fact]
        public void B06_Sposta_ForzatoPeriodicoEDagliOrariLiberi()
        {
            using (var t = new Telefono())
            {
                // On a Pieno day both barbers work full hours, so 15:00 and 16:00 are free for the
                // second barber.
                var giorno = Pieno();
                var marco = Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                var paolo = Prenotazione(giorno, "11:00", 30, "mario_barbiere", null, "Paolo Neri");
                // A weekly appointment (frequency 7) starting at 17:00 on the day, which the grid
                // shows as its own occurrence.
                var periodico = new AppuntamentoPeriodico
                {
                    Id = Store.NuovoId(), Attivo = true, UsernameBottega = Bottega, UsernameBarbiere = "luigi_barbiere", ClienteUsername = "marco_cliente",
                    ClienteNomeCompleto = "Anna Blu", DataInizio = giorno.AddHours(17), MinutiDurata = 30, FrequenzaDiRipetizione = 7,
                    Servizi = new List<Servizio> { new Servizio { Nome = "Taglio", Prezzo = 18 } }
                };
                Server(db => db.AppuntamentiPeriodici.Add(periodico));
                Giorno(t, giorno);

                // Forced: another barber, time and length, with a length that is no number first.
                string sposta = t.Esegui("tap MARCO ROSSI", "tap Sposta", "answer Si");
                Assert.Contains("pickerOperatore: «mario_barbiere» {mario_barbiere | luigi_barbiere}", sposta);
                Assert.Contains("entryDurata: \"30\"", sposta);
                // A length that is not a number blocks the forced move.
                Assert.Contains("Indicare una durata in minuti valida!", t.Esegui("pick pickerOperatore = luigi_barbiere", "time pickerOrario = 15:00", "type entryDurata = trenta", "tap Forza lo spostamento"));
                Assert.Contains("Prenotazione modificata con successo!", t.Esegui("type entryDurata = 40", "tap Forza lo spostamento"));
                t.Esegui("answer Ok");
                // The slot object kept from Prenotazione shows the move: second barber, from 15:00
                // to 15:40.
                Assert.Equal(("luigi_barbiere", giorno.AddHours(15), giorno.AddHours(15).AddMinutes(40)), (marco.Barbiere, marco.OraInizio, marco.OraFine));

                // Through the free times of the day (ClientePrenota2).
                string liberi = t.Esegui("tap PAOLO NERI", "tap Sposta", "answer Si", "tap Visualizza gli orari disponibili");
                // The second barber's 15:00 slot is now taken by the forced move, so it is not
                // offered.
                Assert.DoesNotContain("[15:00 - 15:30] · [Luigi Verdi]", liberi);
                // Picking 16:00 asks to confirm the day, in dd/MM/yyyy form, and the time.
                Assert.Contains("Vuoi spostare la prenotazione a " + giorno.ToString("dd/MM/yyyy") + " alle 16:00?", t.Esegui("tap 16:00 - 16:30 > Luigi Verdi"));
                t.Esegui("answer Si", "answer Ok");
                Assert.Equal(("luigi_barbiere", giorno.AddHours(16)), (paolo.Barbiere, paolo.OraInizio));

                // A periodic appointment goes to another day only: its occurrence there becomes a booking.
                string periodica = t.Esegui("tap ANNA BLU", "tap Sposta", "answer Si");
                // For a periodic occurrence the free-times route is not offered, only a move to
                // another day.
                Assert.DoesNotContain("Visualizza gli orari disponibili", periodica);
                Assert.Contains("Sposta in un altro giorno", periodica);
                t.Esegui("date pickerDataPeriodico = " + Data(giorno.AddDays(1)), "tap Sposta#2", "answer Ok");
                // The moved occurrence becomes a plain booking at the same time, 17:00, on the
                // next day.
                Assert.Contains(Server(db => db.Prenotazioni.ToList()), x => x.ClienteNomeCompleto == "Anna Blu" && x.OraInizio == giorno.AddDays(1).AddHours(17));
                // The moved occurrence no longer shows on the day being viewed.
                Assert.DoesNotContain("ANNA BLU", t.Phone.Screen);
            }
        }

        [Fact]
        public void B07_ProfiloDelClienteDallaPrenotazione()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                Giorno(t, giorno);
                // The name button in the popup opens the client's profile, with the seeded email
                // and phone.
                string profilo = t.Esegui("tap MARCO ROSSI", "tap Marco Rossi");
                Assert.Contains("marco@esempio.example", profilo);
                Assert.Contains("[3334444444]", profilo);
                Assert.Contains("PUNTI FEDELTÀ", profilo);
                // Back returns to the day's grid.
                Assert.Contains("[MARCO ROSSI]", t.Esegui("back"));
            }
        }

        [Fact]
        public void B08_MessaggiDelClienteSullaPrenotazione()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                var slot = Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                Server(db =>
                {
                    // Two messages tied to the booking through its Id, sent at 09:40 and 09:55 on
                    // the day.
                    db.MexPrenotazioni.Add(new MexPrenotazione(slot.Id, "Sono in ritardo di 10 minuti") { Data = giorno.AddHours(9).AddMinutes(40) });
                    db.MexPrenotazioni.Add(new MexPrenotazione(slot.Id, "Sto arrivando!") { Data = giorno.AddHours(9).AddMinutes(55) });
                });
                Giorno(t, giorno);
                string popup = t.Esegui("tap MARCO ROSSI");
                // The booking's popup offers the messages icon.
                Assert.Contains("book.png", popup);
                string messaggi = t.Esegui("tap book.png");
                Assert.Contains("Sono in ritardo di 10 minuti", messaggi);
                // Each message line shows day and month, time, and text.
                Assert.Contains(giorno.ToString("dd/MM") + " 09:55 · Sto arrivando!", messaggi);
            }
        }

        /// <summary>
        /// The shop books a chosen time and barber: a walk-in, a registered client found by search,
        /// and a booking that overlaps another and must be forced.
        /// </summary>
        [Fact]
        public void B09_PrenotaAllOraEOperatoreScelti_OccasionaleRegistratoForzato()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                // A walk-in at 10:30 for 30 minutes takes the first barber from 10:30 to 11:00.
                Prenotazione(giorno, "10:30", 30, "mario_barbiere", null, "Paolo Neri");
                Giorno(t, giorno);

                // Walk-in, with no name first.
                t.Esegui("tap 11:00", "tap + Prenotazione#2", "tap Barba", "tap Prosegui");
                // With no name typed and no client selected, the booking is refused.
                Assert.Contains("Inserisci un nome al cliente o selezionane uno", t.Esegui("tap Prenota l'appuntamento"));
                // A typed name is enough to book a walk-in.
                Assert.Contains("Lo slot è stato riservato.", t.Esegui("answer Ok", "type editor_NomeCompleto = Anna Blu", "tap Prenota l'appuntamento"));
                Assert.Contains("[ANNA BLU]", t.Esegui("answer Ok"));

                // A registered client, found in the popup.
                t.Esegui("tap 12:00", "tap + Prenotazione", "tap Taglio", "tap Prosegui", "tap Prenota un cliente registrato", "type Searchbar = marco");
                // Search results arrive after typing, so the test waits for the row before tapping
                // it.
                t.Phone.WaitFor("Marco Rossi · marco_cliente");
                // Choosing the client shows an Annulla button to clear the choice.
                Assert.Contains("[Annulla]", t.Esegui("tap Marco Rossi"));
                Assert.Contains("[MARCO ROSSI]", t.Esegui("tap Prenota l'appuntamento", "answer Ok"));

                // On Mario at 10:00 a 45-minute service runs into Paolo's booking: forced once confirmed.
                t.Esegui("tap 10:00", "tap + Prenotazione", "tap Taglio e barba", "tap Prosegui", "type editor_NomeCompleto = Luca Gialli");
                // Taglio e barba lasts 45 minutes, so a 10:00 start runs to 10:45, past the
                // walk-in's 10:30 start, and the app asks whether to force it.
                Assert.Contains("Vuoi comunque forzare", t.Esegui("tap Prenota l'appuntamento"));
                // Confirming with Ok forces the overlapping booking.
                Assert.Contains("Lo slot è stato riservato.", t.Esegui("tap Ok"));
                t.Esegui("answer Ok");

                var slots = Server(db => db.Prenotazioni.ToList());
                // The walk-in booked from the second button went to luigi_barbiere at 11:00 for
                // Barba's 20 minutes, and it is flagged as created by the shop.
                Assert.Contains(slots, x => x.ClienteNomeCompleto == "Anna Blu" && x.Barbiere == "luigi_barbiere" && x.OraInizio == giorno.AddHours(11) && x.OraFine == giorno.AddHours(11).AddMinutes(20) && x.PrenotazioneCreataDalSalone);
                Assert.Contains(slots, x => x.ClienteUsername == "marco_cliente" && x.Barbiere == "mario_barbiere" && x.OraInizio == giorno.AddHours(12));
                Assert.Contains(slots, x => x.ClienteNomeCompleto == "Luca Gialli" && x.OraFine == giorno.AddHours(10).AddMinutes(45));
                // Only the registered client has an account to notify, and that client receives
                // the new-appointment notice.
                Assert.Contains(Server(db => db.Notifiche.ToList()), x => x.Username == "marco_cliente" && x.Contenuto.Contains("ha fissato per te un appuntamento"));
            }
        }

        [Fact]
        public void B10_PrenotaConPiu_DagliOrariLiberi()
        {
            using (var t = new Telefono())
            {
                // The next Monday, a weekly closing day, so it has no slots.
                var chiuso = DateTime.Today.AddDays(1);
                while (chiuso.DayOfWeek != DayOfWeek.Monday)
                    chiuso = chiuso.AddDays(1);
                Giorno(t, chiuso, false);
                // Adding a booking on that day is refused, with the date in dd/MM/yyyy form.
                Assert.Contains("Nel giorno '" + chiuso.ToString("dd/MM/yyyy") + "' non hai creato alcuno slot!", t.Esegui("tap +"));

                var giorno = Pieno();
                t.Esegui("answer Ok", "tap label_giorno", "date " + Data(giorno));
                // Prosegui with no service chosen is refused.
                Assert.Contains("Devi scegliere almeno un servizio", t.Esegui("tap +", "tap Prosegui"));
                // Each service's icon, name and price lie over its row's selection frame, where they are seen.
                var posti = Android.OS.Looper.MainLooper.Send(() => ((Grid)typeof(ClientePrenota).GetField("grid_Servizi", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Pagina()))
                    .Children.OfType<Grid>().SelectMany(riga => riga.Children.OfType<Frame>().Where(x => x.BindingContext is string).Select(x => riga.Children.IndexOf(x))).ToList());
                // Index 0 in each of the four rows means the frame is the first child of its row
                // grid, so the siblings added after it are drawn above it.
                Assert.Equal(new[] { 0, 0, 0, 0 }, posti);
                string orari = t.Esegui("answer Ok", "tap Barba", "tap Prosegui");
                // Barba lasts 20 minutes, so the free slot at 9:30 ends at 9:50. In this list the
                // hours have no leading zero.
                Assert.Contains("[9:30 - 9:50] · [Luigi Verdi]", orari);
                t.Esegui("tap 9:30 - 9:50 > Luigi Verdi", "type editor_NomeCompleto = Anna Blu");
                Assert.Contains("Lo slot è stato riservato.", t.Esegui("tap Prenota l'appuntamento"));
                // In the day list the same booking's times are zero padded: 09:30 and 09:50.
                Assert.Contains("[Anna Blu] · Servizi: Barba · Operatore: luigi_barbiere · Descrizione:  · 09:30 · 09:50", t.Esegui("answer Ok"));
            }
        }

        /// <summary>
        /// The day's waiting queue: the empty message, the count, the order of entries, and calling
        /// a queued client.
        /// </summary>
        [Fact]
        public void B11_CodaDiAttesa_ElencoEChiamata()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                Server(db =>
                {
                    // Two entries for the same client: an afternoon one added first and a morning
                    // one added second.
                    db.Code.Add(new Coda { Id = Store.NuovoId(), UsernameBottega = Bottega, UsernameCliente = "marco_cliente", ClienteNomeCompleto = "Marco Rossi", MinutiDurata = 30, FasciaOrariaInizio = giorno.AddHours(15), FasciaOrariaFine = giorno.AddHours(19) });
                    db.Code.Add(new Coda { Id = Store.NuovoId(), UsernameBottega = Bottega, UsernameCliente = "marco_cliente", ClienteNomeCompleto = "Marco Rossi (mattina)", MinutiDurata = 20, FasciaOrariaInizio = giorno.AddHours(9), FasciaOrariaFine = giorno.AddHours(13) });
                });
                t.Accedi(Bottega, "salone123");
                // Today has no queue, so the queue button only reports that it is empty.
                Assert.Contains("Nessun cliente in coda", t.Esegui("tap operatori100.png"));
                string coda = t.Esegui("answer Ok", "tap label_giorno", "date " + Data(giorno));
                // On the chosen day the queue count is 2.
                Assert.Contains("  [2]", coda);
                string elenco = t.Esegui("tap operatori100.png");
                // The morning entry must come before the afternoon one even though it was added
                // later. LastIndexOf finds the afternoon row, and the screen text is the failure
                // message.
                Assert.True(elenco.IndexOf("Marco Rossi (mattina)") < elenco.LastIndexOf("Marco Rossi ·"), elenco);
                // Each queue row has its own Chiama button, which dials the client's seeded
                // number.
                Assert.Contains("» open tel:3334444444", t.Esegui("tap Marco Rossi (mattina) > Chiama"));
            }
        }

        [Fact]
        public void B12_RicercaPrenotazioniPerNome()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                // The second booking is on a later open day, so the search covers days other than
                // the one shown.
                Prenotazione(Aperto(8), "11:00", 20, "luigi_barbiere", null, "Paolo Neri", "Barba", 10);
                t.Accedi(Bottega, "salone123");
                // The search icon asks for the text in a prompt. The lower-case "paolo" must find
                // the capitalised name.
                string trovate = t.Esegui("tap search_black_24dp.png", "answer paolo");
                Assert.Contains("[Paolo Neri] · " + Aperto(8).ToString("dd/MM") + " · Servizi: Barba · Operatore: luigi_barbiere", trovate);
                Assert.DoesNotContain("Marco Rossi", trovate);
                // A text with no match gives a message that names the search text.
                Assert.Contains("Nessuna prenotazione trovata con il criterio di ricerca Zorro", t.Esegui("back", "tap search_black_24dp.png", "answer Zorro"));
            }
        }

        [Fact]
        public void B13_StatisticheSettimanali_SettimaneEOperatore()
        {
            using (var t = new Telefono())
            {
                // Monday of the current week: (DayOfWeek + 6) % 7 is the number of days since
                // Monday. For example, Sunday (0) gives 6 and Wednesday (3) gives 2.
                var lunedi = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
                Server(db =>
                {
                    // Both rows fall on the previous week's Wednesday (this Monday minus 5), at 25
                    // and 10, for a total of 35.
                    db.Statistiche.Add(new Statistica { Id = Store.NuovoId(), UsernameBottega = Bottega, UsernameBarbiere = "mario_barbiere", Servizio = true, NomeServizio = "Taglio e barba", Prezzo = 25, Quantita = 1, OraInizio = lunedi.AddDays(-5).AddHours(10) });
                    db.Statistiche.Add(new Statistica { Id = Store.NuovoId(), UsernameBottega = Bottega, UsernameBarbiere = "luigi_barbiere", Servizio = true, NomeServizio = "Barba", Prezzo = 10, Quantita = 1, OraInizio = lunedi.AddDays(-5).AddHours(11) });
                });
                // A past day in list view offers the weekly statistics.
                Assert.Contains("[Clicca qui per guardare le statistiche settimanali.]", Giorno(t, Aperto(-1), false));
                string settimane = t.Esegui("tap Clicca qui per guardare");
                // The chart spans the previous and the current week, Monday to Sunday.
                Assert.Contains(lunedi.AddDays(-7).ToString("dd/MM/yyyy") + "-" + lunedi.AddDays(6).ToString("dd/MM/yyyy"), settimane);
                Assert.Contains("Settimana precedente: lunedì=0, martedì=0, mercoledì=35,", settimane);
                // Filtering on the first barber leaves only that barber's 25 on Wednesday.
                Assert.Contains("Settimana precedente: lunedì=0, martedì=0, mercoledì=25,", t.Esegui("pick pickerOperatore = mario_barbiere"));
                // Back to all barbers, then one week back: the range moves by seven days, and the
                // week holding the rows becomes the selected one.
                string prima = t.Esegui("pick pickerOperatore = Tutti", "tap frecciaSinistra");
                Assert.Contains(lunedi.AddDays(-14).ToString("dd/MM/yyyy") + "-" + lunedi.AddDays(-1).ToString("dd/MM/yyyy"), prima);
                Assert.Contains("Settimana selezionata: lunedì=0, martedì=0, mercoledì=35,", prima);
            }
        }

        [Fact]
        public void B14_AbbonamentoScaduto_IlBannerResta()
        {
            using (var t = new Telefono())
            {
                string home = t.Accedi(Bottega, "salone123");
                // The Home shows a banner saying the subscription has expired.
                Assert.Contains("[L'abbonamento è scaduto giorno: 09/01/2025 Rinnova il servizio cliccando qui!]", home);
                // Tapping the banner opens a web page outside the app.
                Assert.Contains("» open https://www.barbershop.example/prezzi/", t.Esegui("tap L'abbonamento è scaduto"));
                // The banner stays after changing the day and switching tabs.
                Assert.Contains("L'abbonamento è scaduto giorno: 09/01/2025", t.Esegui("tap >", "tab Ricerca", "tab Home"));
            }
        }

        [Fact]
        public void B15_ChiudiGiorni_CancellaPrenotazioniEAvvisa()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                // The next Monday after the day, a weekly closing day, is selected together with
                // an open day.
                var lunedi = giorno.AddDays(1);
                while (lunedi.DayOfWeek != DayOfWeek.Monday)
                    lunedi = lunedi.AddDays(1);
                Prenotazione(giorno, "10:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                t.Accedi(Bottega, "salone123");
                // The two days may lie in different months. Seleziona moves the month for each of
                // them.
                Assert.Contains("Giorni selezionati: 2", Seleziona(t, giorno, lunedi));
                Assert.Contains("Sei sicuro di voler chiudere la bottega nei giorni selezionati?", t.Esegui("tap Chiudi"));
                // The open day has a booking, so a cancellation warning comes first.
                Assert.Contains("CANCELLAZIONE di prenotazioni", t.Esegui("answer Si"));
                Assert.Contains("Inserisci una notifica da inviare ai clienti", t.Esegui("tap Ok"));
                // The typed notice ends the cancellation message sent to the client.
                Assert.Contains("Chiusure settate con successo!", t.Esegui("answer Chiusi per inventario"));
                Assert.Contains("Giorni selezionati: 0", t.Esegui("answer Ok"));
                // Both days are stored as closures, including the Monday.
                Assert.Equal(new[] { giorno, lunedi }, Server(db => db.Bottega(Bottega).Chiusure.OrderBy(x => x).ToArray()));
                Assert.Empty(Server(db => db.Prenotazioni));
                Assert.Contains(Server(db => db.Notifiche.ToList()), x => x.Username == "marco_cliente" && x.Contenuto.EndsWith("è stata annullata. Chiusi per inventario"));
                // The closed day no longer offers slots.
                Assert.Contains("Nel giorno '" + giorno.ToString("dd/MM/yyyy") + "' non hai creato alcuno slot!", t.Esegui("tab Home", "tap label_giorno", "date " + Data(giorno), "tap +"));
            }
        }

        [Fact]
        public void B16_RiapriGiorniChiusi()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                // The day after giorno, which is not among the closures.
                var altro = Aperto(1).AddDays(1);
                // Three closed days: giorno and two later open days.
                Server(db => db.Bottega(Bottega).Chiusure.UnionWith(new[] { giorno, Aperto(8), Aperto(15) }));
                t.Accedi(Bottega, "salone123");
                // A closed day and one that is not: nothing to do on both.
                string misto = Seleziona(t, giorno, altro);
                // With one closed and one open day selected, Riapri is disabled.
                Assert.Contains("[Riapri] (disabled)", misto);
                // Tapping the open day again deselects it, leaving only giorno selected.
                t.Esegui("tap " + altro.Day);
                // Adding Aperto(8) leaves two closed days selected.
                Assert.Contains("Giorni selezionati: 2", Seleziona(t, Aperto(8)));
                Assert.Contains("Apertura effettuata con successo!", t.Esegui("tap Riapri"));
                t.Esegui("answer Ok");
                // Only the closure that was not selected remains.
                Assert.Equal(new[] { Aperto(15) }, Server(db => db.Bottega(Bottega).Chiusure.ToArray()));
            }
        }

        [Fact]
        public void B17_OrariSpecialiPerGiorniScelti()
        {
            using (var t = new Telefono())
            {
                // Pieno and the day seven days later share the weekday, so both start with the
                // full hours.
                var giorno = Pieno();
                t.Accedi(Bottega, "salone123");
                Seleziona(t, giorno, giorno.AddDays(7));
                string orari = t.Esegui("tap Personalizza");
                Assert.Contains("Modifica giorni: " + giorno.ToString("dd/MM/yyyy") + " " + giorno.AddDays(7).ToString("dd/MM/yyyy"), orari);
                // Back without saving leaves the hours as they were.
                t.Esegui("time 09:00 = 11:00");
                // Leaving with an unsaved change asks for confirmation, and "Si" discards the
                // change.
                Assert.Contains("Sei sicuro di voler tornare indietro senza salvare?", t.Esegui("back"));
                t.Esegui("answer Si");
                Seleziona(t, giorno, giorno.AddDays(7));
                // The 11:00 change was not kept.
                Assert.DoesNotContain("11:00", t.Esegui("tap Personalizza"));
                // An afternoon starting at 12:30 falls before the morning's 13:00 end, and the
                // save reports a conflict after its confirmation.
                t.Esegui("time 09:00 = 10:00", "time 14:30 = 12:30", "tap 💾 Salva modifiche");
                Assert.Contains("Gli orari causano conflitti con slot precedenti.", t.Esegui("answer Si"));
                // After the afternoon start is corrected to 15:00, the hours saved for both
                // barbers are 10:00-13:00 and 15:00-19:00, as checked below.
                t.Esegui("answer Ok", "time 12:30 = 15:00", "tap 🗑️#4", "tap 📄", "answer Si", "tap 💾 Salva modifiche");
                Assert.Contains("La modifica è stata effettuata!", t.Esegui("answer Si"));
                // No bookings were on these days, so the change removed none.
                Assert.Contains("non hanno in alcun modo eliminato prenotazioni", t.Esegui("answer Ok"));
                Assert.Contains("Giorni selezionati: 0", t.Esegui("answer Ok"));
                // The special days are sorted by date, so index 1 is the later one.
                var atipici = Server(db => db.Bottega(Bottega).GiorniAtipici.OrderBy(x => x.Giorno).ToList());
                Assert.Equal(new[] { giorno, giorno.AddDays(7) }, atipici.Select(x => x.Giorno.Date).ToArray());
                foreach (var barbiere in new[] { "mario_barbiere", "luigi_barbiere" })
                    Assert.Equal(new[] { "10:00-13:00", "15:00-19:00" }, atipici[1].Orari[barbiere].Select(x => x.From.ToString("HH:mm") + "-" + x.To.ToString("HH:mm")).ToArray());
                string liberi = t.Esegui("tab Home", "tap label_giorno", "date " + Data(giorno), "tap +", "tap Shampoo", "tap Prosegui");
                // The first free slot on the day is now a 10-minute Shampoo at 10:00. "[9:" would
                // match any slot in the 9 o'clock hour, and none may remain.
                Assert.Contains("[10:00 - 10:10] · [Mario Bianchi]", liberi);
                Assert.DoesNotContain("[9:", liberi);
            }
        }

        [Fact]
        public void B18_ReimpostaGiorniSpeciali()
        {
            using (var t = new Telefono())
            {
                var giorno = Aperto(1);
                var lunedi = giorno.AddDays(1);
                while (lunedi.DayOfWeek != DayOfWeek.Monday)
                    lunedi = lunedi.AddDays(1);
                // An afternoon from 15:00 to 18:00 for the first barber, shared by both special
                // days.
                var pomeriggio = new Dictionary<string, List<DateFromTo>> { { "mario_barbiere", new List<DateFromTo> { new DateFromTo { From = new DateTime(2020, 7, 16, 15, 0, 0), To = new DateTime(2020, 7, 16, 18, 0, 0) } } } };
                Server(db => db.Bottega(Bottega).GiorniAtipici.AddRange(new[] { new AtypicalDay { Giorno = giorno, Orari = pomeriggio }, new AtypicalDay { Giorno = lunedi, Orari = pomeriggio } }));
                // The booking on the special Monday is the one that resetting must cancel.
                Prenotazione(lunedi, "15:00", 30, "mario_barbiere", "marco_cliente", "Marco Rossi");
                t.Accedi(Bottega, "salone123");
                // Selecting special days offers Reimposta.
                Assert.Contains("[Reimposta]", Seleziona(t, giorno, lunedi));
                Assert.Contains("Sei sicuro di voler risettare questi giorni", t.Esegui("tap Reimposta"));
                // Monday goes back to the weekly rest: its bookings go, with a notice.
                Assert.Contains("CANCELLAZIONE di prenotazioni", t.Esegui("answer Si"));
                Assert.Contains("Inserisci una notifica da inviare ai clienti", t.Esegui("tap Ok"));
                Assert.Contains("Giorni settati con successo!", t.Esegui("answer Il lunedì siamo chiusi"));
                t.Esegui("answer Ok");
                // Both special days are removed from the shop.
                Assert.Empty(Server(db => db.Bottega(Bottega).GiorniAtipici));
                Assert.Empty(Server(db => db.Prenotazioni));
                Assert.Contains(Server(db => db.Notifiche.ToList()), x => x.Username == "marco_cliente" && x.Contenuto.EndsWith("Il lunedì siamo chiusi"));
            }
        }

        [Fact]
        public void B19_RegistraUnCliente()
        {
            using (var t = new Telefono())
            {
                t.Accedi(Bottega, "salone123");
                // The email has no @, the phone is valid, and the picker sets the sex.
                t.Esegui("tab Ricerca", "tap Registra un cliente", "type Entry_Nome = Giulia Neri", "type Entry_Email = giulia.example", "type Entry_Telefono = 3339998877", "pick Picker_sesso = Femmina");
                // The email is checked first and refused.
                Assert.Contains("Inserisci un indirizzo mail valido!", t.Esegui("tap Registra cliente"));
                // A nine-digit phone is refused.
                Assert.Contains("Il numero di telefono deve essere valido!", t.Esegui("answer Ok", "type Entry_Email = giulia@esempio.example", "type Entry_Telefono = 333999887", "tap Registra cliente"));
                // The birth date is set only after its checkbox is ticked.
                t.Esegui("answer Ok", "type Entry_Telefono = 3339998877", "check checkboxDataNascita = on", "date Picker_dataNascita = 1995-05-20");
                Assert.Contains("Cliente inserito con successo!", t.Esegui("tap Registra cliente"));
                t.Esegui("answer Ok", "type Searchbar = giulia");
                // Search results arrive after typing, so the test waits for the new client.
                Assert.Contains("Giulia Neri · 3339998877", t.Phone.WaitFor("Giulia Neri"));
                var giulia = Server(db => db.Utenti.Single(x => x.NomeCompleto == "Giulia Neri"));
                // Only the Date part of the birth date is compared.
                Assert.Equal((TipoUtente.Cliente, Sesso.Femmina, new DateTime(1995, 5, 20)), (giulia.TipoUtente, giulia.Sesso, giulia.DataNascita.Date));
                // A client registered by the shop is associated with that shop.
                Assert.Equal(Bottega, Server(db => db.Cliente(giulia.Username).BottegaAssociata));
                // The server-side text must record an e-mail to the new client's address.
                Assert.Contains("[E-MAIL] a giulia@esempio.example", t.Server);
            }
        }

        [Fact]
        public void B20_ClientiInAttesa_AccettaERifiuta()
        {
            using (var t = new Telefono())
            {
                Server(db =>
                {
                    // Two new clients, each with a pending request to join the shop.
                    foreach (var (username, nome, telefono) in new[] { ("anna_cliente", "Anna Blu", "3335550001"), ("luca_cliente", "Luca Gialli", "3335550002") })
                    {
                        db.Utenti.Add(new Utente { Username = username, NomeCompleto = nome, Telefono = telefono, Prefisso = "39", TipoUtente = TipoUtente.Cliente, EMail = username + "@esempio.example", NotificationTokensWithTime = new Dictionary<string, DateTime>() });
                        db.Clienti.Add(new Cliente { Username = username, BottegaAssociata = Bottega });
                        db.Bottega(Bottega).RichiesteClienti.Add(username);
                    }
                });
                t.Accedi(Bottega, "salone123");
                // The Ricerca tab shows the pending count as a button.
                string attesa = t.Esegui("tab Ricerca", "tap 2 clienti in attesa");
                Assert.Contains("Anna Blu · 3335550001 · anna_cliente", t.Phone.WaitFor("Luca Gialli"));
                // Accepted or refused, each row leaves the list.
                Assert.DoesNotContain("Anna Blu", t.Esegui("tap Anna Blu > Accetta"));
                Assert.DoesNotContain("Luca Gialli", t.Esegui("tap Luca Gialli > Rifiuta"));
                Assert.Empty(Server(db => db.Bottega(Bottega).RichiesteClienti));
                Assert.Equal(Bottega, Server(db => db.Cliente("anna_cliente").BottegaAssociata));
                // The ?. operator lets the check pass even if the refused client's record is gone,
                // since null differs from the shop name.
                Assert.NotEqual(Bottega, Server(db => db.Cliente("luca_cliente")?.BottegaAssociata));
            }
        }

        [Fact]
        public void B21_TuttiIClientiConUltimaVisita()
        {
            using (var t = new Telefono())
            {
                // A missed appointment 20 days ago makes the list show a count of 1.
                Server(db => db.Cliente("marco_cliente").DateAppuntamentiSaltati.Add(DateTime.Today.AddDays(-20)));
                t.Accedi(Bottega, "salone123");
                t.Esegui("tab Ricerca", "tap Avanzata");
                string clienti = t.Phone.WaitFor("Marco Rossi");
                Assert.Contains("Marco Rossi · marco_cliente · Ultima prenotazione: 15/01/2025 · Appuntamenti saltati: 1", clienti);
                // Tapping the row opens the client's profile, with the email.
                Assert.Contains("marco@esempio.example", t.Esegui("tap Marco Rossi"));
            }
        }

        [Fact]
        public void B22_RichiestaDiAssunzioneInviataEAnnullata()
        {
            using (var t = new Telefono())
            {
                // Luigi works for no shop.
                Server(db =>
                {
                    // Removing the link on both sides leaves the second barber with no shop, so a
                    // hire request can be offered.
                    db.Bottega(Bottega).Barbieri.Remove("luigi_barbiere");
                    db.Barbiere("luigi_barbiere").Botteghe.Clear();
                });
                t.Accedi(Bottega, "salone123");
                t.Esegui("tab Ricerca", "tap Operatori");
                t.Phone.WaitFor("Luigi Verdi · luigi_barbiere");
                Assert.Contains("[Invia richiesta assunzione]", t.Esegui("tap Luigi Verdi"));
                // Sending the request turns the button into a cancel button, and the request is
                // recorded on the shop.
                Assert.Contains("Richiesta inviata con successo", t.Esegui("tap Invia richiesta assunzione"));
                Assert.Contains("[Cancella richiesta assunzione]", t.Esegui("answer Ok"));
                Assert.Contains("luigi_barbiere", Server(db => db.Bottega(Bottega).RichiesteBarbieri.ToArray()));
                Assert.Contains("La richiesta è stata annullata!", t.Esegui("tap Cancella richiesta assunzione"));
                Assert.Contains("[Invia richiesta assunzione]", t.Esegui("answer Ok"));
                // Cancelling empties the shop's hire requests.
                Assert.Empty(Server(db => db.Bottega(Bottega).RichiesteBarbieri));
            }
        }

        [Fact]
        public void B23_LicenziaUnOperatore()
        {
            using (var t = new Telefono())
            {
                t.Accedi(Bottega, "salone123");
                t.Esegui("tab Ricerca", "tap Operatori");
                t.Phone.WaitFor("Luigi Verdi · luigi_barbiere");
                Assert.Contains("[Licenzia]", t.Esegui("tap Luigi Verdi"));
                Assert.Contains("Sei sicuro di volerlo licenziare?", t.Esegui("tap Licenzia"));
                // "Si" at the first confirmation, then Annulla at the next step, keeps the barber
                // employed.
                Assert.Contains("[Licenzia]", t.Esegui("answer Si", "tap Annulla"));
                // Firing warns that the barber's bookings will be cancelled.
                Assert.Contains("CANCELLAZIONE di prenotazioni", t.Esegui("tap Licenzia", "answer Si"));
                Assert.Contains("L'operatore è stato licenziato", t.Esegui("tap Ok"));
                // Once fired, the barber can be asked to join again.
                Assert.Contains("[Invia richiesta assunzione]", t.Esegui("answer Ok"));
                // The link is cleared on both sides, leaving the first barber as the only one.
                Assert.Equal(new[] { "mario_barbiere" }, Server(db => db.Bottega(Bottega).Barbieri.ToArray()));
                Assert.Empty(Server(db => db.Barbiere("luigi_barbiere").Botteghe));
            }
        }

        [Fact]
        public void B24_ModificaInfoDellaBottega()
        {
            using (var t = new Telefono())
            {
                t.Accedi(Bottega, "salone123");
                t.Esegui("tab Profilo", "tap Modifica profilo", "type telefono_Editor = 02123");
                // A five-digit phone is refused.
                Assert.Contains("Il numero di telefono deve essere valido!", t.Esegui("tap Salva"));
                t.Esegui("answer Ok", "type telefono_Editor = 0298765432", "type nomeNegozio_Editor = Salone Esempio Due", "type descrizione_Editor = Tagli e barbe dal 1990",
                    "type indirizzo_Editor = Via Verdi 2", "type citta_Editor = Monza");
                Assert.Contains("Le info sono state modificate con successo!", t.Esegui("tap Salva"));
                t.Esegui("answer Ok");
                var utente = Server(db => db.Utente(Bottega));
                // Name, phone, address and city are stored on the user, and the description on the
                // shop record.
                Assert.Equal(("Salone Esempio Due", "0298765432", "Via Verdi 2", "Monza"), (utente.NomeCompleto, utente.Telefono, utente.Indirizzo, utente.Citta));
                Assert.Equal("Tagli e barbe dal 1990", Server(db => db.Bottega(Bottega).Descrizione));
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task B25_ImmaginiPersonalizzateDallaGalleria()
        {
            using (var t = new Telefono())
            {
                // The files are written to the phone's data directory, for the gallery commands to
                // pick.
                string immagine = System.IO.Path.Combine(t.Phone.DataDirectory, "sfondo.png");
                string testo = System.IO.Path.Combine(t.Phone.DataDirectory, "nota.txt");
                System.IO.File.WriteAllBytes(immagine, Png());
                // A text file, which the upload must reject.
                System.IO.File.WriteAllText(testo, "non è un'immagine");
                t.Accedi(Bottega, "salone123");
                t.Esegui("tab Profilo", "tap Modifica profilo");
                // Tapping the login image opens the gallery.
                Assert.Contains("!! gallery: Immagine personalizzata", t.Esegui("tap iLogin"));
                // The text file is refused because of its format.
                Assert.Contains("non è in un formato gestito dall'applicazione!", t.Esegui("photo " + testo));
                // After the alert the PNG is picked and uploaded.
                Assert.Contains("L'immagine è stata carica", t.Esegui("answer Ok", "tap iLogin", "photo " + immagine));
                t.Esegui("answer Ok");

                // The login page reads it from the storage the app is pointed at.
                using (var http = new System.Net.Http.HttpClient())
                {
                    // Fetches the image from the storage URL the app is configured with, under a
                    // name ending in the integer value of the Login kind.
                    byte[] letta = await http.GetByteArrayAsync(barberbooking.Models.Constant.containerPersonalizzateUrl + "jalnera-" + (int)BarberBooking.Domain.JSONModel.FotoPersonalizzataModel.Tipo.Login);
                    // 0xFF 0xD8 opens a JPEG stream, so the stored image is a JPEG even though a
                    // PNG was picked.
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, letta.Take(2).ToArray());
                }
            }
        }

        // A 2x2 PNG, as a phone's gallery holds.
        static byte[] Png() => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==");

        // The day's label as the Home writes it: "Dicembre, 15 martedì".
        static string Etichetta(DateTime giorno)
        {
            // The it-IT culture gives lower-case month and weekday names, and dd keeps a leading
            // zero.
            string testo = giorno.ToString("MMMM, dd dddd", new System.Globalization.CultureInfo("it-IT"));
            // Only the first character is raised to upper case, so the weekday stays lower case.
            return char.ToUpper(testo[0]) + testo.Substring(1);
        }
    }
}

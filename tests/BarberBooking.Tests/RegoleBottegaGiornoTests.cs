/*
 * Checks the rules behind the shop's day pages by reading the Xamarin.Forms views of a simulated
 * phone. It looks at the Home calendar grid, the checkout pages and the special-hours overlap
 * check. Bookings and settings are written straight into the server's Store under Store.Lock
 * before the shop logs in. View state is read inside Main, which hands the work to the main
 * looper, and private members are reached through reflection. Dates come from Prossimo, so each
 * test lands on a chosen future weekday whatever day it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using barberbooking.DomainStandard.JSONModel;
using barberbooking.Views.Botteghe;
using barberbooking.Views.Botteghe.Checkout;
using BarberBooking.Domain.Models;
using BarberBooking.Server;
using Xamarin.Forms;
using Xunit;

namespace BarberBooking.Tests
{
    // The rules the shop's day rests on: the Home's calendar grid, the checkout pages' checks, the special hours' overlap check.
    [Collection("Telefono")]
    public class RegoleBottegaGiornoTests
    {
        /// <summary>
        /// The single shop account that every test here logs into and that Prenotazione books
        /// against.
        /// </summary>
        const string Bottega = "salone_esempio";

        /// <summary>
        /// Passes the function to MainLooper.Send and returns its value, so every read of pages,
        /// grids and children goes through this path.
        /// </summary>
        static T Main<T>(Func<T> funzione) => Android.OS.Looper.MainLooper.Send(funzione);

        /// <summary>
        /// Starts from tomorrow, so the result is never today. If today is Saturday,
        /// Prossimo(Saturday) is seven days away. The result is a midnight date because
        /// DateTime.Today is one.
        /// </summary>
        static DateTime Prossimo(DayOfWeek giorno)
        {
            var data = DateTime.Today.AddDays(1);
            while (data.DayOfWeek != giorno)
                data = data.AddDays(1);
            return data;
        }

        /// <summary>
        /// Writes one booking straight into the server store under Store.Lock. It ends at the start
        /// plus the given minutes and holds a single Taglio at 18.
        /// </summary>
        static void Prenotazione(DateTime inizio, int minuti, string barbiere, string nome)
        {
            lock (Store.Lock)
                Store.Db.Prenotazioni.Add(new SlotPrenotazione
                {
                    Id = Store.NuovoId(), Bottega = Bottega, Barbiere = barbiere, ClienteNomeCompleto = nome, OraInizio = inizio, OraFine = inizio.AddMinutes(minuti),
                    ServiziPrenotati = new List<Servizio> { new Servizio { Nome = "Taglio", Prezzo = 18 } }
                });
        }

        /// <summary>
        /// Finds the tab by its title. First throws if no tab matches, and the casts throw if the
        /// main page is not a TabbedPage of NavigationPages.
        /// </summary>
        static NavigationPage Tab(string titolo) => Main(() => (NavigationPage)((TabbedPage)Application.Current.MainPage).Children.First(x => x.Title == titolo));

        /// <summary>
        /// Reads BottegaHome's private gridCalendario field by reflection from the Home tab's root
        /// page. If the field is renamed, GetField returns null and the call throws.
        /// </summary>
        static Grid Griglia() => Main(() => (Grid)typeof(BottegaHome).GetField("gridCalendario", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tab("Home").RootPage));

        // The grid's rows, its time labels, and for each booking drawn its column, first row and rows taken.
        static (int Righe, string[] Ore, Dictionary<string, (int Colonna, int Riga, int Righe)> Prenotazioni) Disegno(Telefono t, DateTime giorno)
        {
            // Picks the day through the date dialog first, so the grid read next is that day's
            // drawing.
            t.Esegui("tap label_giorno", "date " + giorno.ToString("yyyy-MM-dd"));
            var griglia = Griglia();
            // Time labels are the Labels in column 0 ordered by row. Bookings are Frames holding a
            // Grid, keyed by the second Label of its first StackLayout. ToDictionary throws if two
            // drawn bookings share a name.
            return Main(() => (griglia.RowDefinitions.Count,
                griglia.Children.OfType<Label>().Where(x => Grid.GetColumn(x) == 0).OrderBy(Grid.GetRow).Select(x => x.Text).ToArray(),
                griglia.Children.OfType<Frame>().Where(x => x.Content is Grid).ToDictionary(
                    x => ((StackLayout)((Grid)x.Content).Children[0]).Children.OfType<Label>().ElementAt(1).Text,
                    x => (Grid.GetColumn(x), Grid.GetRow(x), Grid.GetRowSpan(x)))));
        }

        [Fact]
        public void PrintCalendario_UnaRigaOgni5MinutiDallaPrimaAllUltimaOraEUnaColonnaPerOperatore()
        {
            using (var t = new Telefono())
            {
                var sabato = Prossimo(DayOfWeek.Saturday);
                var giovedi = Prossimo(DayOfWeek.Thursday);
                var mercoledi = Prossimo(DayOfWeek.Wednesday);
                Prenotazione(sabato.AddHours(10).AddMinutes(15), 40, "luigi_barbiere", "Anna Blu");
                Prenotazione(sabato.AddHours(16).AddMinutes(45), 30, "mario_barbiere", "Paolo Neri");
                // A 3-minute booking is shorter than one 5-minute row.
                Prenotazione(sabato.AddHours(9), 3, "mario_barbiere", "Luca Gialli");
                // This booking starts exactly at closing time on Saturday.
                Prenotazione(sabato.AddHours(17), 30, "mario_barbiere", "Dopo Chiusura");
                // The special Wednesday gives hours to mario alone. The From/To values carry a
                // fixed date unrelated to mercoledi, yet the check on that day still expects 12:00
                // to 13:50.
                lock (Store.Lock)
                    Store.Db.Bottega(Bottega).GiorniAtipici.Add(new AtypicalDay
                    {
                        Giorno = mercoledi,
                        Orari = new Dictionary<string, List<DateFromTo>> { { "mario_barbiere", new List<DateFromTo> { new DateFromTo { From = new DateTime(2020, 7, 16, 12, 0, 0), To = new DateTime(2020, 7, 16, 14, 0, 0) } } } }
                    });
                t.Accedi(Bottega, "salone123");
                t.Esegui("tap imageCalendario");

                // Saturday: 08:30 (both) to 17:00 (Mario's afternoon), a label every 10 minutes (the shop's setting).
                var (righe, ore, prenotazioni) = Disegno(t, sabato);
                // Rows run from 08:30 to 17:00, which is 510 minutes. At 5 minutes each that makes
                // 102 rows.
                Assert.Equal(102, righe);
                Assert.Equal("08:30", ore.First());
                Assert.Equal("16:50", ore.Last());
                // Labels fall every 10 minutes: 510 / 10 = 51. The last is 08:30 + 500 minutes =
                // 16:50.
                Assert.Equal(51, ore.Length);
                // Mario's column is 2, Luigi's 4 (the odd ones are the dividers).
                Assert.Equal((4, 21, 8), prenotazioni["ANNA BLU"]);
                // 16:45 is 495 minutes in, so row 99. Its 30 minutes span 6 rows.
                Assert.Equal((2, 99, 6), prenotazioni["PAOLO NERI"]);
                // 09:00 is 30 minutes in, so row 6. The 3-minute booking still takes a whole row.
                Assert.Equal((2, 6, 1), prenotazioni["LUCA GIALLI"]);
                // The 17:00 booking starts at closing and is not drawn at all.
                Assert.False(prenotazioni.ContainsKey("DOPO CHIUSURA"));

                // A free column is offered on a tapped row only where neither that row nor the next is taken.
                t.Esegui("tap 10:10");
                // Assert.Single with an expected value checks that column 2 occurs exactly once
                // among the "+ Prenotazione" frames.
                Assert.Single(Main(() => Griglia().Children.OfType<Frame>().Where(x => (x.Content as Label)?.Text == "+ Prenotazione").Select(Grid.GetColumn).ToList()), 2);

                // Thursday: Luigi works the afternoon only, Mario from 09:00 to 19:00.
                Assert.Equal(120, Disegno(t, giovedi).Righe);
                // A special day replaces the week: Mario alone, 12:00 to 14:00.
                var atipico = Disegno(t, mercoledi);
                // 12:00 to 14:00 is 120 minutes, which makes 24 rows, with labels from 12:00 to
                // 13:50.
                Assert.Equal((24, "12:00", "13:50"), (atipico.Righe, atipico.Ore.First(), atipico.Ore.Last()));
                // Monday the shop is closed: no rows, no bookings.
                var lunedi = Disegno(t, Prossimo(DayOfWeek.Monday));
                Assert.Equal((0, 0), (lunedi.Righe, lunedi.Prenotazioni.Count));
            }
        }

        [Fact]
        public void PrintCalendario_ServiTuttoSoloNeiGiorniPassatiConPrenotazioniStatisticheSenzaNienteNeiChiusi()
        {
            using (var t = new Telefono())
            {
                // Steps back to the most recent past day that is neither Sunday nor Monday.
                var ieri = DateTime.Today.AddDays(-1);
                while (ieri.DayOfWeek == DayOfWeek.Sunday || ieri.DayOfWeek == DayOfWeek.Monday)
                    ieri = ieri.AddDays(-1);
                Prenotazione(ieri.AddHours(10), 30, "mario_barbiere", "Marco Rossi");
                Prenotazione(Prossimo(DayOfWeek.Tuesday).AddHours(10), 30, "mario_barbiere", "Marco Rossi");
                t.Accedi(Bottega, "salone123");
                const string serviTutto = "Clicca qui per servire tutte le prenotazioni effettuate.", statistiche = "Clicca qui per guardare le statistiche settimanali.";

                string passatoConPrenotazioni = t.Esegui("tap label_giorno", "date " + ieri.ToString("yyyy-MM-dd"));
                Assert.Contains(serviTutto, passatoConPrenotazioni);
                Assert.DoesNotContain(statistiche, passatoConPrenotazioni);
                // The same weekday a week earlier is open too but has no bookings.
                string passatoSenza = t.Esegui("tap label_giorno", "date " + ieri.AddDays(-7).ToString("yyyy-MM-dd"));
                Assert.Contains(statistiche, passatoSenza);
                Assert.DoesNotContain(serviTutto, passatoSenza);
                // A closed day has no hours: neither, whatever the day shown before it offered.
                var chiuso = ieri;
                while (chiuso.DayOfWeek != DayOfWeek.Monday)
                    chiuso = chiuso.AddDays(-1);
                // ieri is shown first, so the page had just offered "serve all". The closed day
                // must clear that offer.
                string passatoChiuso = t.Esegui("tap label_giorno", "date " + ieri.ToString("yyyy-MM-dd"), "tap label_giorno", "date " + chiuso.ToString("yyyy-MM-dd"));
                Assert.DoesNotContain(serviTutto, passatoChiuso);
                Assert.DoesNotContain(statistiche, passatoChiuso);
                string futuro = t.Esegui("tap label_giorno", "date " + Prossimo(DayOfWeek.Tuesday).ToString("yyyy-MM-dd"));
                Assert.DoesNotContain(serviTutto, futuro);
                Assert.DoesNotContain(statistiche, futuro);

                // With the statistics turned off, a past day with no bookings offers nothing.
                lock (Store.Lock)
                    Store.Db.Bottega(Bottega).StatisticheAttive = false;
                // (the Calendario tab reloads the shop)
                t.Esegui("tab Calendario", "tab Home");
                // Two weeks back is an open weekday with no bookings, which would otherwise offer
                // the statistics.
                Assert.DoesNotContain(statistiche, t.Esegui("tap label_giorno", "date " + ieri.AddDays(-14).ToString("yyyy-MM-dd")));
            }
        }

        [Fact]
        public void Checkout_PrezziNumericiQuantitaInteriNonNegativeEPagamentoNonSottoIlTotale()
        {
            using (var t = new Telefono())
            {
                var giorno = Prossimo(DayOfWeek.Tuesday);
                Prenotazione(giorno.AddHours(10), 30, "luigi_barbiere", "Paolo Neri");
                t.Accedi(Bottega, "salone123");
                SlotPrenotazione slot;
                List<Utente> operatori;
                Dictionary<string, ServizioTempi> servizi;
                lock (Store.Lock)
                {
                    slot = Store.Db.Prenotazioni.Single();
                    // A second service gives the checkout two rows, Taglio at 18 and Barba at 10.
                    slot.ServiziPrenotati.Add(new Servizio { Nome = "Barba", Prezzo = 10 });
                    operatori = new[] { "mario_barbiere", "luigi_barbiere" }.Select(Store.Db.Utente).ToList();
                    servizi = Store.Db.Bottega(Bottega).ServiziTempi;
                }
                // The request model is filled in by the pages and read back by the asserts below.
                var richiesta = new CheckoutPrenotazioneModel { Id = slot.Id, UsernameBottega = Bottega, DataPeriodico = giorno, CifrePagamenti = new CifrePagamento() };
                var home = Tab("Home");
                Main(() => home.PushAsync(new CheckoutServiziPage(richiesta, slot, operatori, servizi)));

                // Services: each price must read as a number ("€" is dropped); rows can be removed and added.
                string righe = t.Esegui("show");
                // Each row defaults its operator to the booking's barber, Luigi, with the other
                // operators offered as choices.
                Assert.Contains("Barba · [X] · Con · «Luigi Verdi» {Mario Bianchi | Luigi Verdi} · € · \"10\"", righe);
                Assert.Contains("I prezzi non sono in formato numerico!", t.Esegui("type Barba > € = dieci", "tap Avanti"));
                // "€ 9,50" is accepted with the euro sign dropped and the Italian decimal comma.
                // Taglio is removed and Shampoo added.
                t.Esegui("answer Ok", "type Barba > € = € 9,50", "tap Taglio > X", "tap Aggiungi servizio", "pick Shampoo");
                string pagamento = t.Esegui("tap Avanti");
                // Prices are formatted in it-IT to match the page. The added Shampoo row takes a
                // price of 5 and Luigi as its operator.
                Assert.Equal(new[] { "Barba 9,5 luigi_barbiere", "Shampoo 5 luigi_barbiere" }, richiesta.Servizi.Select(x => x.Servizio.Nome + " " + x.Servizio.Prezzo.ToString(new System.Globalization.CultureInfo("it-IT")) + " " + x.Operatore).ToArray());
                Assert.Empty(richiesta.Prodotti);

                // Payment: cash starts at the total; together with the card it may not be less than the total.
                Assert.Contains("€ 14,5", pagamento);
                Assert.Contains("entry_contanti: \"14,5\"", pagamento);
                // 10 + 4 = 14 falls short of 14,5, so it is refused.
                Assert.Contains("Il totale tra contanti e carta è minore del totale complessivo!", t.Esegui("type entry_contanti = 10", "type entry_carta = 4", "tap Completa"));
                Assert.Contains("I prezzi non sono in formato numerico!", t.Esegui("answer Ok", "type entry_carta = quattro", "tap Completa"));
                // 10 + 4,5 = 14,5 matches the total and completes.
                t.Esegui("answer Ok", "type entry_carta = 4,5", "tap Completa");
                lock (Store.Lock)
                {
                    // The sums assume the statistics were empty before this checkout.
                    Assert.Equal(14.5f, Store.Db.Statistiche.Sum(x => x.Prezzo));
                    Assert.Equal((10f, 4.5f), (Store.Db.Statistiche.Sum(x => x.PagatoContanti), Store.Db.Statistiche.Sum(x => x.PagatoCarta)));
                }

                // Products: whole quantities of zero or more; a price counts only for a product sold.
                var prodotti = new CheckoutPrenotazioneModel
                {
                    Id = slot.Id, UsernameBottega = Bottega, CifrePagamenti = new CifrePagamento(),
                    Servizi = new List<ServizioOperatore> { new ServizioOperatore { Operatore = "mario_barbiere", Servizio = new Servizio { Nome = "Taglio", Prezzo = 18 } } }
                };
                Main(() => home.PushAsync(new CheckoutProdottiPage(prodotti)));
                // A negative number, a fraction and a word are each refused as quantities.
                foreach (string quantita in new[] { "-1", "1,5", "due" })
                {
                    Assert.Contains("La quantità deve essere un valore intero non negativo!", t.Esegui("type Cera per capelli > Quantità = " + quantita, "tap Avanti"));
                    t.Esegui("answer Ok");
                }
                // The price is the row's second field.
                t.Esegui("type Cera per capelli > Quantità = 1", "type Cera per capelli > unità €#2 = x");
                Assert.Contains("I prezzi non sono in formato numerico!", t.Esegui("tap Avanti"));
                // With quantity 0 the bad price on Cera no longer blocks the page. Only Olio is
                // sold, 2 at 14 each.
                string totale = t.Esegui("answer Ok", "type Cera per capelli > Quantità = 0", "type Olio da barba > Quantità = 2", "type Olio da barba > unità €#2 = 14", "tap Avanti");
                Assert.Equal(new[] { "Olio da barba 2 14" }, prodotti.Prodotti.Select(x => x.Prodotto.Nome + " " + x.Quantita + " " + x.Prodotto.Prezzo).ToArray());
                // The total is 18 for Taglio plus 2 × 14 for Olio, which is 46.
                Assert.Contains("€ 46", totale);
            }
        }

        [Fact]
        public void ModificaOrario_OgniOperatoreInOrdineSenzaSovrapposizioniEInizioPrimaDellaFine()
        {
            using (var t = new Telefono())
            {
                t.Accedi(Bottega, "salone123");
                var giorno = Prossimo(DayOfWeek.Tuesday);
                // Parses "user HH:mm HH:mm" strings, grouping them by user and keeping their
                // order. It builds the page for one day and invokes its private
                // CheckAccavallamentoSlotsBarbieri.
                bool Valido(params string[] orari) => Main(() =>
                {
                    var slots = orari.Select(x => x.Split(' ')).GroupBy(x => x[0]).ToDictionary(g => g.Key, g => g.Select(x => new DateFromTo { From = Ora(x[1]), To = Ora(x[2]) }).ToList());
                    var pagina = new BottegaModifyOrario(new List<DateTime> { giorno }, slots);
                    return (bool)typeof(BottegaModifyOrario).GetMethod("CheckAccavallamentoSlotsBarbieri", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pagina, null);
                });

                Assert.True(Valido("mario_barbiere 09:00 13:00", "mario_barbiere 14:30 19:00"));
                // A slot ending exactly when the next begins is not an overlap.
                Assert.True(Valido("mario_barbiere 09:00 13:00", "mario_barbiere 13:00 19:00"));
                // Overlaps between different operators are allowed.
                Assert.True(Valido("mario_barbiere 09:00 13:00", "luigi_barbiere 12:00 14:00"));
                Assert.True(Valido());
                // The slot starting at 12:30 overlaps the one ending at 13:00.
                Assert.False(Valido("mario_barbiere 09:00 13:00", "mario_barbiere 12:30 19:00"));
                // The slots do not overlap, but they are refused because they are out of order.
                Assert.False(Valido("mario_barbiere 14:30 19:00", "mario_barbiere 09:00 13:00"));
                // A slot whose start equals its end is refused.
                Assert.False(Valido("luigi_barbiere 09:00 09:00"));
                Assert.False(Valido("luigi_barbiere 13:00 09:00"));
            }
        }

        /// <summary>
        /// Puts the parsed time of day on a fixed date, so "09:00" becomes 9 hours into that day.
        /// </summary>
        static DateTime Ora(string ora) => new DateTime(2020, 7, 16) + TimeSpan.Parse(ora);
    }
}

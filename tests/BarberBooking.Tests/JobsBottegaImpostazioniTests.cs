/*
 * Tests the shop's settings pages end to end. Each test logs in as salone_esempio through Apri,
 * works one tile of the Impostazioni tab with text commands, and checks both the screen and the
 * server's Store, read under Store.Lock through Db or explicit lock blocks. Helpers write
 * bookings, served work, notifications and photos straight into the Store or the temp folder
 * before the phone looks. The date helpers pick future days that the seeded week opens, so the
 * bookings land on open days. The helpers are internal and can be called from other test classes
 * in the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BarberBooking.Domain.Models;
using BarberBooking.Server;
using Xunit;

namespace BarberBooking.Tests
{
    // The shop's settings jobs (B26-B49): salone_esempio from the start, through the Impostazioni tab,
    // on the device against the server.
    [Collection("Telefono")]
    public class JobsBottegaImpostazioniTests
    {
        // Logged in as the shop, the Impostazioni tab, one of its tiles.
        internal static string Apri(Telefono t, string riquadro)
        {
            // Returns the screen right after the tile opens, so callers can check its first state.
            t.Accedi("salone_esempio", "salone123");
            return t.Esegui("tab Impostazioni", "tap " + riquadro);
        }

        // What the server holds, read under its lock.
        internal static T Db<T>(Func<Store, T> leggi)
        {
            // The lambda runs inside the lock, so it must materialise its result with ToList or
            // ToArray. A lazy query returned from here would be enumerated only after the lock is
            // released.
            lock (Store.Lock)
                return leggi(Store.Db);
        }

        /// <summary>
        /// Takes no lock of its own; every use is inside Db or a lock block.
        /// </summary>
        internal static Bottega Salone => Store.Db.Bottega("salone_esempio");

        // The first day from tomorrow on with that weekday.
        internal static DateTime Prossimo(DayOfWeek giorno)
        {
            // Starts from tomorrow, so asking for today's weekday gives the same weekday one week
            // later; on a Saturday, Prossimo(Saturday) is seven days ahead.
            DateTime d = DateTime.Today.AddDays(1);
            while (d.DayOfWeek != giorno)
                d = d.AddDays(1);
            return d;
        }

        // From tomorrow on, the first of two days in a row the seeded week opens (Tuesday to Saturday).
        internal static DateTime DueGiorniAperti()
        {
            DateTime d = DateTime.Today.AddDays(1);
            // Stops on Tuesday to Friday, using DayOfWeek's order from Sunday as 0 to Saturday as
            // 6, so d and d+1 both fall between Tuesday and Saturday. On a Friday, Saturday,
            // Sunday and Monday are skipped and the next Tuesday is returned.
            while (d.DayOfWeek < DayOfWeek.Tuesday || d.DayOfWeek > DayOfWeek.Friday)
                d = d.AddDays(1);
            return d;
        }

        /// <summary>
        /// The year-month-day form that the "date" command takes.
        /// </summary>
        internal static string Data(DateTime d) => d.ToString("yyyy-MM-dd");

        // A 30-minute Taglio of marco_cliente already on the server.
        internal static SlotPrenotazione Prenotazione(DateTime inizio, string barbiere)
        {
            // Adds the booking straight into the Store, bypassing the app. B33 and B46 later read
            // the server's changes straight from the returned object.
            var slot = new SlotPrenotazione
            {
                Id = Store.NuovoId(), Bottega = "salone_esempio", Barbiere = barbiere, OraInizio = inizio, OraFine = inizio.AddMinutes(30),
                ClienteUsername = "marco_cliente", ClienteNomeCompleto = "Marco Rossi", DataPrenotazione = DateTime.Today,
                ServiziPrenotati = new List<Servizio> { new Servizio { Nome = "Taglio", Prezzo = 18 } }
            };
            lock (Store.Lock)
                Store.Db.Prenotazioni.Add(slot);
            return slot;
        }

        // Work already served for marco_cliente (what the checkout records).
        internal static void Servito(DateTime giorno, string barbiere, string servizio, float prezzo)
        {
            // A served Taglio-style record at 10:00 of the given day, with quantity 1; Servizio
            // true marks it as a service, not a product sale.
            lock (Store.Lock)
                Store.Db.Statistiche.Add(new Statistica
                {
                    Id = Store.NuovoId(), UsernameBottega = "salone_esempio", UsernameCliente = "marco_cliente", OraInizio = giorno.AddHours(10),
                    Servizio = true, UsernameBarbiere = barbiere, NomeServizio = servizio, Prezzo = prezzo, Quantita = 1
                });
        }

        /// <summary>
        /// Returns only the texts of the user's notifications, copied to a list inside the lock.
        /// </summary>
        internal static IEnumerable<string> Notifiche(string username) =>
            Db(db => db.Notifiche.Where(x => x.Username == username).Select(x => x.Contenuto).ToList());

        // A 1x1 PNG for the gallery.
        internal static string Foto()
        {
            // A new unique name for each call, so uploads from one test never reuse a file.
            string foto = Path.Combine(Path.GetTempPath(), "foto-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            return foto;
        }

        /// <summary>
        /// Formats one barber's slots for an English weekday key, for example "09:00-12:00
        /// 14:30-19:00".
        /// </summary>
        static string Orari(Bottega b, string giorno, string barbiere) =>
            string.Join(" ", b.SettimanaTipica[giorno].Orari[barbiere].Select(x => x.From.ToString("HH:mm") + "-" + x.To.ToString("HH:mm")));

        [Fact]
        public void B26_SettimanaTipica_OrariDiPiuGiorni()
        {
            using (var t = new Telefono())
            {
                // Modifica stays disabled until at least one day is selected.
                string s = Apri(t, "Orari");
                Assert.Contains("Martedì · APERTO", s);
                Assert.Contains("[Modifica] (disabled)", s);
                // Selecting two days edits both at once; the editor lists them by their English
                // names.
                s = t.Esegui("tap Martedì", "tap Mercoledì", "tap Modifica");
                Assert.Contains("Giorni settimanali:  Tuesday Wednesday", s);
                // Mario: lunch from 12:00, and an evening slot that first overlaps the afternoon
                t.Esegui("time 13:00 = 12:00", "tap ➕ Aggiungi orario", "time 20:00 = 18:00", "tap 💾 Salva modifiche");
                Assert.Contains("Gli orari causano conflitti con slot precedenti.", t.Esegui("answer Si"));
                // Moving that start to 19:30 removes the overlap and gives the 19:30-21:00 slot
                // checked below.
                s = t.Esegui("answer Ok", "time 18:00 = 19:30", "tap 💾 Salva modifiche", "answer Si");
                Assert.Contains("La modifica è stata effettuata!", s);
                Assert.Contains("non hanno in alcun modo eliminato prenotazioni", t.Esegui("answer Ok"));
                // Two more Ok answers return to the weekly list, one row per weekday.
                Assert.Contains("listview_Preferiti: 7 rows", t.Esegui("answer Ok"));
                lock (Store.Lock)
                    foreach (string giorno in new[] { "Tuesday", "Wednesday" })
                    {
                        // Both selected days hold the same edited hours for Mario, while Luigi's
                        // are untouched.
                        Assert.Equal("09:00-12:00 14:30-19:00 19:30-21:00", Orari(Salone, giorno, "mario_barbiere"));
                        Assert.Equal("09:00-13:00 14:30-19:00", Orari(Salone, giorno, "luigi_barbiere"));
                    }
                s = t.Esegui("tap Mercoledì", "tap Modifica");
                // Reopening Wednesday shows the saved evening slot.
                Assert.Contains("19:30", s);
            }
        }

        [Fact]
        public void B27_ChiusuraNeiGiorniDellaSettimana_PrenotazioniCancellateEClientiAvvisati()
        {
            using (var t = new Telefono())
            {
                DateTime sabato = Prossimo(DayOfWeek.Saturday);
                // A Saturday booking that closing the day must cancel.
                Prenotazione(sabato.AddHours(10), "mario_barbiere");
                Apri(t, "Orari");
                string s = t.Esegui("tap Sabato", "tap Modifica", "tap 🔒");
                Assert.Contains("Sei sicuro di voler chiudere nei giorni della settimana selezionati?", s);
                // Since a booking falls on the day, the page warns that bookings will be cancelled
                // before it goes on.
                Assert.Contains("CANCELLAZIONE di prenotazioni", t.Esegui("answer Si"));
                // Annulla on the warning leaves the week as it is
                t.Esegui("tap Annulla");
                // Annulla on the warning leaves Saturday open on the server.
                Assert.True(Db(db => Salone.SettimanaTipica["Saturday"].Aperto));
                t.Esegui("tap 🔒", "answer Si", "tap Ok");
                // After Ok the page asks for a message to the clients, and that text ends up in
                // each cancellation notice.
                Assert.Contains("La modifica è stata effettuata!", t.Esegui("answer Chiusi il sabato da gennaio"));
                Assert.Contains("Sabato · CHIUSO", t.Esegui("answer Ok"));
                Assert.False(Db(db => Salone.SettimanaTipica["Saturday"].Aperto));
                Assert.Equal(0, Db(db => db.Prenotazioni.Count));
                // Marco's notification joins the cancellation text with the message typed above.
                Assert.Contains(Notifiche("marco_cliente"), x => x.Contains("è stata annullata. Chiusi il sabato da gennaio"));
            }
        }

        [Fact]
        public void B28_OrdineDeiServizi_TrascinatoESalvato()
        {
            using (var t = new Telefono())
            {
                Assert.Contains("listview_Prodotti: 4 rows", Apri(t, "Servizi"));
                // "drag X = 1" moves a row to the first place, and "drag X = Y" drops it at Y's
                // place.
                string s = t.Esegui("drag Shampoo = 1", "drag Barba = Taglio e barba");
                // The screen order is checked by the position of each label in the rendered text.
                Assert.True(s.IndexOf("[Shampoo]") < s.IndexOf("[Taglio]") && s.IndexOf("[Taglio e barba]") < s.IndexOf("[Barba]"));
                Assert.Contains("Ordine inviato con successo!", t.Esegui("tap save_black_48dp"));
                // The saved order is the key order of ServiziTempi.
                Assert.Equal(new[] { "Shampoo", "Taglio", "Taglio e barba", "Barba" }, Db(db => Salone.ServiziTempi.Keys.ToArray()));
            }
        }

        [Fact]
        public void B29_ServizioAggiuntoConTempiIconaFotoEOrariExtra_PoiBundleConFasi()
        {
            using (var t = new Telefono())
            {
                Apri(t, "Servizi");
                // An empty name is refused before anything is sent.
                Assert.Contains("Non è possibile lasciare vuoto il campo NOME", t.Esegui("tap Aggiungi Servizio", "tap Salva"));
                // Turning off Attivo#1 drops the first operator, so only luigi_barbiere has a
                // time. Three taps on the second + bring his time to the 45 minutes checked below.
                // The icon servizio7.png sets ImageNumber 7, and the photo is uploaded separately
                // as ImageURL.
                t.Esegui("answer Ok", "type Entry_Name = Colore", "type Entry_Prezzo = 30", "type Entry_PrezzoString = da 30€",
                    "check Attivo#1 = off", "tap +#2", "tap +#2", "tap +#2", "tap Image", "tap servizio7.png", "tap fotoServizio", "photo " + Foto());
                // extra hours: edited in place, saved with the service
                string s = t.Esegui("check Checkbox_Extra = on", "tap Orari Extra", "tap ➕ Aggiungi orario", "time 08:00 = 19:00", "time 09:00 = 21:00");
                Assert.Contains("Orari servizio extra", s);
                // Back returns to the service form, and Salva stores the extra hours with the
                // rest.
                Assert.Contains("Prodotto aggiunto con successo.", t.Esegui("back", "tap Salva"));
                Assert.Contains("[Colore] · [30€]", t.Esegui("answer Ok"));
                lock (Store.Lock)
                {
                    var colore = Salone.ServiziTempi["Colore"];
                    Assert.Equal(30f, colore.Prezzo);
                    Assert.Equal("da 30€", colore.PrezzoString);
                    Assert.Equal(new Dictionary<string, int> { { "luigi_barbiere", 45 } }, colore.BarbieriTempoMinuti);
                    Assert.Equal(7, colore.ImageNumber);
                    Assert.Contains("/immagini/", colore.ImageURL);
                    Assert.True(colore.IsServizioExtra);
                    Assert.Equal("19:00-21:00", string.Join(" ", colore.OrariExtra.Select(x => x.From.ToString("HH:mm") + "-" + x.To.ToString("HH:mm"))));
                }
                // an existing one becomes a bundle: Taglio, a 12-minute wait (rounded to 15), Barba
                t.Esegui("tap Taglio e barba", "check Checkbox_Bundle = on", "type Entry_MinutiStacco = 10",
                    "tap ➕ Aggiungi fase", "answer Taglio", "tap ➕ Aggiungi fase", "answer Aggiungi attesa", "answer 12", "tap ➕ Aggiungi fase", "answer Barba",
                    "pick picker_AlgoritmoBundle = Stesso operatore");
                Assert.Contains("Prodotto editato con successo.", t.Esegui("tap Salva"));
                t.Esegui("answer Ok");
                lock (Store.Lock)
                {
                    var bundle = Salone.ServiziTempi["Taglio e barba"];
                    Assert.True(bundle.IsBundle);
                    // Wait phases are kept among the names as "%%Attesa%%" followed by the
                    // minutes.
                    Assert.Equal(new[] { "Taglio", "%%Attesa%%15", "Barba" }, bundle.NomeServiziBundle);
                    Assert.Equal(10, bundle.MaxMinutiStacco);
                    Assert.Equal(AlgoritmoBundle.StessoOperatore, bundle.AlgoritmoBundle);
                }
            }
        }

        [Fact]
        public void B30_ServizioEliminato()
        {
            using (var t = new Telefono())
            {
                Apri(t, "Servizi");
                Assert.Contains("Sei sicuro di voler eliminare questo servizio?", t.Esegui("tap Shampoo", "tap delete_forever_black_48dp"));
                // Answering No keeps Shampoo in the list.
                Assert.Contains("Shampoo", t.Esegui("answer No", "show"));
                // The delete icon only asks again, and Si confirms.
                Assert.Contains("Prodotto eliminato con successo.", t.Esegui("tap delete_forever_black_48dp", "answer Si"));
                string s = t.Esegui("answer Ok");
                Assert.Contains("listview_Prodotti: 3 rows", s);
                Assert.DoesNotContain("Shampoo", s);
                // Deleting removes the service's key from ServiziTempi on the server.
                Assert.False(Db(db => Salone.ServiziTempi.ContainsKey("Shampoo")));
            }
        }

        [Fact]
        public void B31_RicevuteDeiPagamenti()
        {
            using (var t = new Telefono())
            {
                string s = Apri(t, "Ricevute");
                // The two receipts come from the seeded payments.
                Assert.Contains("listview_Pagamenti: 2 rows", s);
                Assert.Contains("Data Pagamento: 10/01/2023 · Abbonamento annuale · Da: 10/01/2023 a: 09/01/2024 · 240€", s);
                Assert.Contains("Data Pagamento: 12/01/2024 · Abbonamento annuale · Da: 10/01/2024 a: 09/01/2025 · 240€", s);
            }
        }

        [Fact]
        public void B32_OrdineDegliOperatori()
        {
            using (var t = new Telefono())
            {
                Apri(t, "Ferie");
                // Moving Luigi to the first place and saving reorders the shop's operators.
                Assert.Contains("Ordine inviato con successo!", t.Esegui("drag luigi_barbiere = 1", "tap SaveItem"));
                Assert.Equal(new[] { "luigi_barbiere", "mario_barbiere" }, Db(db => Salone.Barbieri.ToArray()));
                string s = t.Esegui("answer Ok", "back", "tap Ferie");
                // Reopening the tile shows the saved order.
                Assert.True(s.IndexOf("luigi_barbiere") < s.IndexOf("mario_barbiere"));
            }
        }

        [Fact]
        public void B33_FerieDiUnOperatore_PrenotazioniSpostateOCancellate()
        {
            using (var t = new Telefono())
            {
                DateTime d = DueGiorniAperti();
                // One booking on each of two consecutive open days, both with Mario.
                var primo = Prenotazione(d.AddHours(10), "mario_barbiere");
                var secondo = Prenotazione(d.AddDays(1).AddHours(11), "mario_barbiere");
                Apri(t, "Ferie");
                // An end date earlier than the start date is refused.
                t.Esegui("tap mario_barbiere > Gestisci", "date datePicker_Inizio = " + Data(d.AddDays(1)), "date datePicker_Fine = " + Data(d));
                Assert.Contains("La data di fine delle ferie deve essere uguale o successiva alla data iniziale!", t.Esegui("tap Aggiungi"));
                // three days, then the third taken off again
                string s = t.Esegui("answer Ok", "date datePicker_Inizio = " + Data(d), "date datePicker_Fine = " + Data(d.AddDays(2)), "tap Aggiungi");
                Assert.Contains("listView: 3 rows", s);
                // The row is tapped by its dd/MM/yyyy label, and saving asks what to do with the
                // affected bookings.
                s = t.Esegui("tap " + d.AddDays(2).ToString("dd/MM/yyyy") + " > Elimina", "tap SaveItem");
                Assert.Contains("Vuoi spostare le prenotazioni a un altro operatore?", s);
                // Answering Si and choosing Luigi moves both of Mario's bookings to him.
                t.Esegui("answer Si", "answer luigi_barbiere");
                Assert.Contains("Ferie eliminate con successo!", t.Esegui("answer Ok"));
                t.Esegui("answer Ok");
                lock (Store.Lock)
                {
                    // Only d and d+1 remain as Mario's days off.
                    Assert.Equal(new[] { d, d.AddDays(1) }, Salone.Ferie["mario_barbiere"].OrderBy(x => x));
                    Assert.Equal("luigi_barbiere", primo.Barbiere);
                    Assert.Equal("luigi_barbiere", secondo.Barbiere);
                }
                // Luigi off the second day: its booking cancelled, the client told
                t.Esegui("tap luigi_barbiere > Gestisci", "date datePicker_Inizio = " + Data(d.AddDays(1)), "date datePicker_Fine = " + Data(d.AddDays(1)), "tap Aggiungi", "tap SaveItem", "answer No", "tap Ok");
                Assert.Contains("Ferie aggiunte con successo!", t.Esegui("answer Ferie improvvise, ci scusiamo"));
                t.Esegui("answer Ok");
                // Only primo, still with Luigi on day d, is left.
                Assert.Equal(new[] { primo.Id }, Db(db => db.Prenotazioni.Select(x => x.Id).ToArray()));
                Assert.Contains(Notifiche("marco_cliente"), x => x.Contains("è stata annullata. Ferie improvvise, ci scusiamo"));
            }
        }

        [Fact]
        public void B34_AppuntamentoPeriodico_CreatoPerNomeEPerClienteRegistrato_PoiModificato()
        {
            using (var t = new Telefono())
            {
                DateTime d = DueGiorniAperti();
                Assert.Contains("listView: (empty)", Apri(t, "Periodiche"));
                // A client name is needed before saving.
                Assert.Contains("Non è possibile lasciare vuoto il campo NOME del cliente.", t.Esegui("tap Aggiungi", "tap SaveItem"));
                // Taglio is tapped twice, so it is selected and then cleared, leaving only Barba
                // in the saved services. The time 10:00 goes together with the start date.
                t.Esegui("answer Ok", "type Entry_Name = Giovanni Neri", "type Entry_Durata = 30", "pick Picker_Barbiere = mario_barbiere",
                    "pick Picker_Frequenza = 7", "date DatePicker_DataInizio = " + Data(d), "time 10:00", "tap Taglio", "tap Barba", "tap Taglio",
                    "type Entry_Descrizione = Sempre puntuale");
                Assert.Contains("Appuntamento aggiunto con successo.", t.Esegui("tap SaveItem"));
                // The second appointment picks a registered client through the search instead of
                // typing a name.
                t.Esegui("answer Ok", "tap Aggiungi", "tap Inserisci un cliente registrato", "type Searchbar = marco");
                t.Phone.WaitFor("marco_cliente");
                t.Esegui("tap Marco Rossi", "type Entry_Durata = 45", "pick Picker_Barbiere = luigi_barbiere", "pick Picker_Frequenza = 14",
                    "date DatePicker_DataInizio = " + Data(d.AddDays(1)), "time 15:00", "tap Taglio e barba", "tap SaveItem");
                string s = t.Esegui("answer Ok");
                // The rows show client, operator, services, length, frequency and active state.
                Assert.Contains("Cliente: Giovanni Neri · Operatore: mario_barbiere · Servizi: Barba · Durata: 30 min · Ogni 7 giorni · Attivo", s);
                Assert.Contains("Cliente: Marco Rossi · Operatore: luigi_barbiere · Servizi: Taglio e barba · Durata: 45 min · Ogni 14 giorni · Attivo", s);
                // edited: not active, every 21 days, Shampoo too
                s = t.Esegui("tap Giovanni Neri > Modifica");
                // The editor reloads the description and the start time that were saved.
                Assert.Contains("Entry_Descrizione: \"Sempre puntuale\"", s);
                Assert.Contains("TimePicker_DataInizio: 10:00", s);
                // Turning off Attivo and adding Shampoo gives "Barba & Shampoo" every 21 days.
                t.Esegui("check checkBoxAttivo = off", "tap Shampoo", "pick Picker_Frequenza = 21");
                Assert.Contains("Appuntamento modificato con successo.", t.Esegui("tap SaveItem"));
                // An inactive row ends with the Modifica button instead of "Attivo".
                Assert.Contains("Cliente: Giovanni Neri · Operatore: mario_barbiere · Servizi: Barba & Shampoo · Durata: 30 min · Ogni 21 giorni · [Modifica]", t.Esegui("answer Ok"));
                lock (Store.Lock)
                {
                    var giovanni = Store.Db.AppuntamentiPeriodici.Single(x => x.ClienteNomeCompleto == "Giovanni Neri");
                    // The start combines the picked date with the 10:00 time.
                    Assert.Equal(d.AddHours(10), giovanni.DataInizio);
                    Assert.False(giovanni.Attivo);
                    // A client entered by name only has no username.
                    Assert.Null(giovanni.ClienteUsername);
                    var marco = Store.Db.AppuntamentiPeriodici.Single(x => x.ClienteUsername == "marco_cliente");
                    Assert.Equal(d.AddDays(1).AddHours(15), marco.DataInizio);
                }
            }
        }

        [Fact]
        public void B35_AppuntamentoPeriodicoEliminato_DallaListaEDallaModifica()
        {
            using (var t = new Telefono())
            {
                // Two appointments are written straight into the Store, so the list starts with
                // two rows.
                lock (Store.Lock)
                    foreach (string nome in new[] { "Anna Bruni", "Paolo Verdi" })
                        Store.Db.AppuntamentiPeriodici.Add(new AppuntamentoPeriodico
                        {
                            Id = Store.NuovoId(), Attivo = true, UsernameBottega = "salone_esempio", UsernameBarbiere = "mario_barbiere", ClienteNomeCompleto = nome,
                            DataInizio = DueGiorniAperti().AddHours(9), MinutiDurata = 30, FrequenzaDiRipetizione = 7, Servizi = new List<Servizio>(), AppuntamentiSpostati = new List<DateTime>()
                        });
                Assert.Contains("listView: 2 rows", Apri(t, "Periodiche"));
                Assert.Contains("Sei sicuro di voler cancellare questa prenotazione periodica?", t.Esegui("tap Anna Bruni > Elimina"));
                // Annulla keeps both rows.
                Assert.Contains("listView: 2 rows", t.Esegui("answer Annulla"));
                Assert.Contains("Prenotazione eliminata con succeso!", t.Esegui("tap Anna Bruni > Elimina", "answer Ok"));
                Assert.Contains("listView: 1 row", t.Esegui("answer Ok"));
                // Deleting from the edit page uses the delete icon and Si.
                Assert.Contains("Prenotazione eliminata con succeso!", t.Esegui("tap Paolo Verdi > Modifica", "tap delete_forever_black_48dp", "answer Si"));
                Assert.Contains("listView: (empty)", t.Esegui("answer Ok"));
                Assert.Equal(0, Db(db => db.AppuntamentiPeriodici.Count));
            }
        }

        [Fact]
        public void B36_CentroStatistiche_InterruttoreFatturatoGraficiEClassificaClienti()
        {
            using (var t = new Telefono())
            {
                // Two services two days ago and one twenty days ago; only the first two fall in
                // the last week.
                Servito(DateTime.Today.AddDays(-2), "mario_barbiere", "Taglio", 18);
                Servito(DateTime.Today.AddDays(-2), "luigi_barbiere", "Barba", 10);
                Servito(DateTime.Today.AddDays(-20), "luigi_barbiere", "Taglio", 18);
                string s = Apri(t, "Statistiche");
                Assert.Contains("tabs: *Statistiche* | Statistiche Operatori | Statistiche sui servizi", s);
                Assert.Contains("Switch_Attiva: on", s);
                // The switch is saved as soon as it changes, with no save button.
                t.Esegui("check Switch_Attiva = off");
                Assert.False(Db(db => Salone.StatisticheAttive));
                // the last week only
                s = t.Esegui("date Picker_DataInizio = " + Data(DateTime.Today.AddDays(-7)), "date Picker_DataFine = " + Data(DateTime.Today), "tap Visualizza fatturato");
                Assert.Contains("*Statistiche Operatori*", s);
                // The week's total is 18 + 10 = 28; the 18 from twenty days ago is left out.
                Assert.Contains("Totale: 28€", s);
                Assert.Contains("chart: Servizi effettuati: mario_barbiere=1, luigi_barbiere=1 / Fatturato: mario_barbiere=18, luigi_barbiere=10", s);
                // The services tab breaks down the same week by service.
                s = t.Esegui("tab Statistiche sui servizi");
                Assert.Contains("Barba=10", s);
                Assert.Contains("Taglio=18", s);
                s = t.Esegui("tab Statistiche", "tap Visualizza Clienti");
                // Marco's row shows 28 paid over 2 services, the same week's figures.
                Assert.Contains("Marco Rossi · marco_cliente · Ha pagato: 28€ · 2", s);
                Assert.Contains("[Visualizza storico]", t.Esegui("tap Marco Rossi"));
            }
        }

        [Fact]
        public void B37_PromozioniAggiunteModificateEliminate()
        {
            using (var t = new Telefono())
            {
                // The first day of next month, since the calendar is moved forward one month
                // before days are picked.
                DateTime mese = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
                Apri(t, "Promo");
                t.Esegui("tap Aggiungi", "type Entry_MexPrenotazione = Sconto 20% sul taglio", "type Entry_MexNotifica = Taglio scontato!");
                // A promotion needs at least one day.
                Assert.Contains("Inserisci almeno un giorno per la promozione!", t.Esegui("tap SaveItem"));
                // Days 10, 12 and 14 are tapped, then 14 again to clear it, so two days remain.
                string s = t.Esegui("answer Ok", "tap calendario100", "tap arrow_right_black_48dp", "tap 10", "tap 12", "tap 14", "tap 14");
                Assert.Contains("Giorni selezionati: 2", s);
                Assert.Contains("Promozione aggiunta con successo.", t.Esegui("tap Conferma", "tap SaveItem"));
                t.Esegui("answer Ok", "tap Aggiungi", "type Entry_MexPrenotazione = Barba omaggio", "type Entry_MexNotifica = Barba in omaggio!",
                    "tap calendario100", "tap arrow_right_black_48dp", "tap 20", "tap Conferma", "tap SaveItem", "answer Ok");
                // edited: another message, a third day
                t.Esegui("tap Sconto 20% > Modifica", "type Entry_MexPrenotazione = Sconto 30% sul taglio", "tap calendario100", "tap arrow_right_black_48dp", "tap 11", "tap Conferma");
                Assert.Contains("Promozione modificata con successo.", t.Esegui("tap SaveItem"));
                s = t.Esegui("answer Ok");
                Assert.Contains("Messaggio: Sconto 30% sul taglio · Come notifica: Taglio scontato!", s);
                lock (Store.Lock)
                    Assert.Equal(new[] { mese.AddDays(9), mese.AddDays(10), mese.AddDays(11) },
                        Store.Db.Promozioni.Single(x => x.MessaggioNotifica == "Taglio scontato!").Giorni.Select(x => x.Date).OrderBy(x => x));
                // Deleting from the list asks once and Ok confirms.
                Assert.Contains("Promozione eliminata con succeso!", t.Esegui("tap Barba omaggio > Elimina", "answer Ok"));
                // Deleting from the edit page uses the delete icon and Si.
                Assert.Contains("Promozione eliminata con succeso!", t.Esegui("answer Ok", "tap Sconto 30% > Modifica", "tap delete_forever_black_48dp", "answer Si"));
                Assert.Contains("listView: (empty)", t.Esegui("answer Ok"));
                Assert.Equal(0, Db(db => db.Promozioni.Count));
            }
        }

        [Fact]
        public void B38_NotificaDiUnaPromozioneAiClienti()
        {
            using (var t = new Telefono())
            {
                // A promotion for tomorrow, written straight into the Store.
                var promozione = new Promozione { Id = Store.NuovoId(), UsernameBottega = "salone_esempio", MessaggioPrenotazione = "Sconto 20%", MessaggioNotifica = "Domani taglio scontato!" };
                promozione.Giorni.Add(DateTime.Today.AddDays(1));
                lock (Store.Lock)
                    Store.Db.Promozioni.Add(promozione);
                Apri(t, "Promo");
                Assert.Contains("Sei sicuro di voler inviare una notifica a tutti gli utenti target", t.Esegui("tap Sconto 20% > Notifica"));
                // Annulla on the confirmation sends nothing.
                t.Esegui("answer Annulla");
                Assert.Empty(Notifiche("marco_cliente"));
                Assert.Contains("Notifiche inviate con successo!", t.Esegui("tap Sconto 20% > Notifica", "answer Ok"));
                // The client receives exactly the promotion's notification text.
                Assert.Equal(new[] { "Domani taglio scontato!" }, Notifiche("marco_cliente"));
            }
        }

        [Fact]
        public void B39_Prodotti_AggiuntoConFotoModificatoEliminato()
        {
            using (var t = new Telefono())
            {
                Assert.Contains("listview_Prodotti: 3 rows", Apri(t, "Prodotti"));
                t.Esegui("tap Aggiungi Prodotto", "type Entry_Name = Gel fissante", "type Entry_Prezzo = otto");
                // A word in the price field is refused.
                Assert.Contains("Il campo PREZZO del prodotto deve avere solamente un valore numerico.", t.Esegui("tap Salva"));
                // "8,50" with a decimal comma is accepted and stored as 8.5. Limitato on means the
                // stock counts: 12 pieces, with a threshold of 2.
                t.Esegui("answer Ok", "type Entry_Prezzo = 8,50", "check Switch_Limitato = on", "type Entry_Giacenza = 12", "type Entry_Soglia = 2", "tap fotoProdotto", "photo " + Foto());
                Assert.Contains("Prodotto aggiunto con successo.", t.Esegui("tap Salva"));
                Assert.Contains("[Gel fissante] · [8,50€]", t.Esegui("answer Ok"));
                // stock and photo of a seeded one
                Assert.Contains("Immagine modificata con successo.", t.Esegui("tap Cera per capelli", "type Entry_Giacenza = 7", "tap fotoProdotto", "photo " + Foto()));
                Assert.Contains("Prodotto editato con successo.", t.Esegui("answer Ok", "tap Salva"));
                t.Esegui("answer Ok", "tap Olio da barba", "tap delete_forever_black_48dp", "answer Si");
                // One added and one deleted, so the count is back to three.
                Assert.Contains("listview_Prodotti: 3 rows", t.Esegui("answer Ok"));
                lock (Store.Lock)
                {
                    var gel = Store.Db.Prodotti.Single(x => x.Nome == "Gel fissante");
                    // Limitato on is stored as Illimitato false.
                    Assert.Equal((8.5f, false, 12, 2, "salone_esempio"), (gel.Prezzo, gel.Illimitato, gel.PezziRestanti, gel.Soglia, gel.UsernameBottega));
                    Assert.Contains("/immagini/", gel.ImageURL);
                    var cera = Store.Db.Prodotti.Single(x => x.Nome == "Cera per capelli");
                    Assert.Equal(7, cera.PezziRestanti);
                    Assert.Contains("/immagini/", cera.ImageURL);
                    Assert.DoesNotContain(Store.Db.Prodotti, x => x.Nome == "Olio da barba");
                }
            }
        }

        [Fact]
        public void B40_ImpostazioniDelSalone()
        {
            using (var t = new Telefono())
            {
                Apri(t, "Altro");
                // Two is the count set here for 'Mediamente affollato' in the final check;
                // 'Affollato' is first set to 8, which the save refuses.
                t.Esegui("check Accettare i clienti manualmente = on", "check operatori possono disdire = off", "pick Minuti visualizzati nel calendario = 15",
                    "pick Servizio più gettonato = Barba", "pick Grafica scelta servizio = Blocchi", "type Giorni visibili nel calendario = 30", "type 'Affollato' = 8", "type 'Mediamente affollato' = 5");
                Assert.Contains("Il numero di slot per giorno 'affollato' deve essere", t.Esegui("tap save_black_48dp"));
                // back, then save: the page stays open with what was typed
                Assert.Contains("Il numero di slot per giorno 'affollato' deve essere", t.Esegui("answer Ok", "back", "answer Si"));
                Assert.Contains("«Blocchi»", t.Esegui("answer Ok"));
                // Lowering 'Affollato' to 2 while 'Mediamente affollato' stays at 5 lets the save
                // through.
                Assert.Contains("Impostazioni settate con successo.", t.Esegui("type 'Affollato' = 2", "tap save_black_48dp"));
                Assert.Contains("== Impostazioni ==", t.Esegui("answer Ok"));
                lock (Store.Lock)
                {
                    var settings = Salone.Settings;
                    Assert.True(settings.AccettaClientiManualmente);
                    Assert.False(settings.OperatoriPossonoDisdire);
                    // Blocchi is stored as GraficaSceltaServizi 1.
                    Assert.Equal((15, "Barba", 1, 30, 5, 2), (settings.MinutiVisualizzazioneRigheCalendario, settings.NomeServizioGettonato, settings.GraficaSceltaServizi,
                        settings.GiorniFuturiPrenotabili, settings.NSlotMediamenteAffollato, settings.NSlotAffollato));
                }
                // Reopening the tile shows the saved choices.
                string s = t.Esegui("tap Altro");
                Assert.Contains("«Blocchi»", s);
                Assert.Contains("«15»", s);
            }
        }

        [Fact]
        public void B41_TesseraFedelta()
        {
            using (var t = new Telefono())
            {
                Apri(t, "Tessera");
                t.Esegui("check cb_ConsideraProdotti = on", "type entry_TesseraPuntiPerPrenotazione = 2", "type entry_IstruzioniPerClienti = Ogni 15 punti un taglio gratis.");
                // A threshold that is not a whole number is refused.
                Assert.Contains("Inserire un valore intero per la soglia!", t.Esegui("tap Aggiungi soglia", "answer quindici"));
                // Adding 15 and removing 10 leaves the two thresholds 15 and 20 checked below.
                string s = t.Esegui("answer Ok", "tap Aggiungi soglia", "answer 15", "tap 10 > Rimuovi");
                Assert.Contains("collectionViewSoglie: 2 rows", s);
                Assert.Contains("Impostazioni settate con successo.", t.Esegui("tap SaveItem"));
                t.Esegui("answer Ok");
                lock (Store.Lock)
                {
                    var tessera = Salone.InfoTesseraPunti;
                    // The card stays active, and products now count too.
                    Assert.True(tessera.TesseraPuntiAttiva && tessera.ConsideraProdotti);
                    Assert.Equal(2, tessera.TesseraPuntiPerPrenotazione);
                    Assert.Equal("Ogni 15 punti un taglio gratis.", tessera.IstruzioniPerClienti);
                    Assert.Equal(new[] { 15, 20 }, tessera.SogliePuntiSegnalazione);
                }
            }
        }

        [Fact]
        public void B42_Comunicazioni_InAppNotificaSmsRifiutatoPerCredito_Eliminazione()
        {
            using (var t = new Telefono())
            {
                // with none yet, the editor opens by itself
                Assert.Contains("‹Inserisci un titolo›", Apri(t, "Comunicazioni"));
                Assert.Contains("Scrivi qualcosa nel titolo e nella descrizione!", t.Esegui("tap AGGIUNGI 📨"));
                t.Esegui("answer Ok", "type Inserisci un titolo = Chiusura per ferie", "type Inserisci una descrizione = Chiusi dal 24 al 26 dicembre.");
                // the seeded SMS credit is 0
                Assert.Contains("Credito SMS insufficiente!", t.Esegui("pick picker_SMSBehaviour = Invia a tutti i clienti", "tap AGGIUNGI 📨"));
                // Sending SMS only to verified numbers is refused as well, and no SMS is logged.
                Assert.Contains("Credito SMS insufficiente!", t.Esegui("answer Ok", "pick picker_SMSBehaviour = Invia solo ai numeri verificati", "tap AGGIUNGI 📨"));
                Assert.DoesNotContain("[SMS]", t.Server);
                // Without SMS the message is sent and also reaches clients as an in-app
                // notification.
                Assert.Contains("Comunicazione inviata con successo!", t.Esegui("answer Ok", "pick picker_SMSBehaviour = Non inviare", "tap AGGIUNGI 📨"));
                // The second message has its in-app notification turned off, so clients get
                // nothing for it.
                t.Esegui("answer Ok", "tap Aggiungi Comunicazione", "type Inserisci un titolo = Nuovi orari", "type Inserisci una descrizione = Da gennaio aperti anche il lunedì.",
                    "check Invia notifica in app = off", "tap AGGIUNGI 📨");
                string s = t.Esegui("answer Ok");
                Assert.Contains("listview: 2 rows", s);
                // The notification text is the title, a line break, then the description.
                Assert.Equal(new[] { "Chiusura per ferie" + Environment.NewLine + "Chiusi dal 24 al 26 dicembre." }, Notifiche("marco_cliente"));
                Assert.Contains("Sei sicuro di voler eliminare questa comunicazione?", t.Esegui("tap Chiusura per ferie > ELIMINA"));
                s = t.Esegui("answer Si");
                Assert.Contains("listview: 1 row", s);
                Assert.Contains("Nuovi orari", s);
                // Deleting removes the message from the server too.
                Assert.Equal(new[] { "Nuovi orari" }, Db(db => db.Comunicazioni.Select(x => x.Titolo).ToArray()));
            }
        }

        [Fact]
        public void B43_CreditoSmsERichiestaDiRicarica()
        {
            using (var t = new Telefono())
            {
                string s = Apri(t, "SMS");
                // The seeded credit is shown as 0.
                Assert.Contains("Credito SMS:" + Environment.NewLine + "  0", s);
                // Ricarica opens a chat link with a prefilled request to top up the SMS plan.
                Assert.Contains("» open https://wa.me/390000000000?text=Buonasera%2c+volevo+maggiori+informazioni+su+come+ricaricare+il+mio+piano+SMS+su+Cutapp.", t.Esegui("tap Ricarica"));
            }
        }

        [Fact]
        public void B44_NumeriBloccati_AggiuntiERimossi()
        {
            using (var t = new Telefono())
            {
                Apri(t, "SMS");
                // An empty prefix is refused.
                Assert.Contains("Non lasciare bianco il campo prefisso!", t.Esegui("tap Blocca numeri telefonici", "type entry_Prefisso =", "tap Aggiungi"));
                // A dash in the number is refused, since only digits are allowed.
                Assert.Contains("Inserisci solo numeri nel prefisso e nel numero di telefono!", t.Esegui("answer Ok", "type entry_Prefisso = 39", "type entry_Telefono = 333-1234567", "tap Aggiungi"));
                // Numbers are stored as prefix and number joined without a plus: "39" and
                // "3331234567" give "393331234567".
                string s = t.Esegui("answer Ok", "type entry_Telefono = 3331234567", "tap Aggiungi", "type entry_Prefisso = 41", "type entry_Telefono = 791112233", "tap Aggiungi");
                Assert.Contains("+393331234567 · [Elimina]", s);
                Assert.Contains("+41791112233 · [Elimina]", s);
                Assert.Equal(new[] { "393331234567", "41791112233" }, Db(db => Salone.TelefoniBannati.ToArray()));
                // Deleting takes effect at once, with no confirmation.
                Assert.Contains("listView: 1 row", t.Esegui("tap +393331234567 > Elimina"));
                Assert.Equal(new[] { "41791112233" }, Db(db => Salone.TelefoniBannati.ToArray()));
            }
        }

        [Fact]
        public void B45_ProdottiVendutiAUnCliente_DalSuoProfilo()
        {
            using (var t = new Telefono())
            {
                // One served service, so Marco appears in the shop's client list.
                Servito(DateTime.Today.AddDays(-1), "mario_barbiere", "Taglio", 18);
                Apri(t, "Statistiche");
                string s = t.Esegui("tap Visualizza Clienti", "tap Marco Rossi", "tap Prodotti acquistati");
                Assert.Contains("── popup PopupAddStatisticaProdotti ──", s);
                Assert.Contains("listaProdotti: 3 rows", s);
                // Avanti with nothing chosen does nothing
                Assert.Contains("── popup PopupAddStatisticaProdotti ──", t.Esegui("tap Avanti"));
                t.Esegui("date pickerData = " + Data(DateTime.Today.AddDays(-1)), "tap Cera per capelli", "tap Olio da barba");
                // Two products bought yesterday are recorded as sales.
                Assert.Contains("I prodotti acquistati sono stati registrati.", t.Esegui("tap Avanti"));
                Assert.Contains("Cera per capelli 12€", t.Esegui("answer Ok", "tap Visualizza storico"));
                lock (Store.Lock)
                {
                    var venduti = Store.Db.Statistiche.Where(x => !x.Servizio).ToList();
                    Assert.Equal(new[] { "Cera per capelli", "Olio da barba" }, venduti.Select(x => x.NomeServizio).OrderBy(x => x));
                    // Each sale carries the chosen date and the client.
                    Assert.All(venduti, x => Assert.Equal((DateTime.Today.AddDays(-1), "marco_cliente"), (x.OraInizio.Date, x.UsernameCliente)));
                    // The sale takes one piece from Cera per capelli's stock.
                    Assert.Equal(9, Store.Db.Prodotti.Single(x => x.Nome == "Cera per capelli").PezziRestanti);
                }
            }
        }

        [Fact]
        public void B46_ServiziEPrezziDiUnaPrenotazione_DalDettaglio()
        {
            using (var t = new Telefono())
            {
                DateTime d = DueGiorniAperti();
                var slot = Prenotazione(d.AddHours(10), "mario_barbiere");
                t.Accedi("salone_esempio", "salone123");
                // The day is opened through the date label and its picker, then shown as a grid.
                t.Esegui("tap label_giorno", "date " + Data(d), "tap imageSlotGiorno");
                string s = t.Esegui("tap da 10:00 a 10:30", "tap Servizi");
                Assert.Contains("── popup PopupModificaServiziPrenotati ──", s);
                // Annulla puts back what was changed
                t.Esegui("tap Aggiungi servizio", "pick Barba", "tap Annulla");
                Assert.Contains("[Servizi: Taglio]", t.Esegui("show"));
                // Barba is added with its own price of 10, and Taglio's price is changed to 20.
                t.Esegui("tap Servizi", "tap Aggiungi servizio", "pick Barba", "type Taglio = 20");
                Assert.Contains("[Servizi: Taglio & Barba]", t.Esegui("tap Conferma"));
                lock (Store.Lock)
                    Assert.Equal("Taglio 20, Barba 10", string.Join(", ", slot.ServiziPrenotati.Select(x => x.Nome + " " + x.Prezzo)));
            }
        }

        [Fact]
        public void B47_GiornoComeGrigliaPerOperatore()
        {
            using (var t = new Telefono())
            {
                DateTime d = DueGiorniAperti();
                // The 11:00 booking is added before the 9:00 one, so the grid's order cannot come
                // from the order of insertion.
                Prenotazione(d.AddHours(11), "luigi_barbiere");
                Prenotazione(d.AddHours(9), "luigi_barbiere");
                t.Accedi("salone_esempio", "salone123");
                string s = t.Esegui("tap label_giorno", "date " + Data(d), "tap imageSlotGiorno");
                Assert.Contains("== ‹ " + d.ToString("dd/MM/yyyy") + " ==", s);
                Assert.Contains("Non ci sono slot prenotati", s);
                // The grid lists Luigi's bookings by start time.
                Assert.True(s.IndexOf("[da 09:00 a 09:30]") < s.IndexOf("[da 11:00 a 11:30]"));
                Assert.Contains("Orario inizio: 09:00  Orario fine: 09:30", t.Esegui("tap da 09:00 a 09:30"));
                // Riserva slot starts a booking from the grid and offers Prosegui.
                Assert.Contains("[Prosegui]", t.Esegui("back", "tap Riserva slot"));
            }
        }

        [Fact]
        public void B48_PostConFoto()
        {
            using (var t = new Telefono())
            {
                t.Accedi("salone_esempio", "salone123");
                Assert.Contains("!! gallery: Aggiungi per il post", t.Esegui("tap imageNuovoPost"));
                // Leaving the gallery without a photo creates no post.
                t.Esegui("back");
                Assert.Equal(0, Db(db => db.Posts.Count));
                // Picking a photo creates the post at once.
                Assert.Contains("Post creato con successo!", t.Esegui("tap imageNuovoPost", "photo " + Foto()));
                lock (Store.Lock)
                {
                    var post = Store.Db.Posts.Single();
                    Assert.Equal("salone_esempio", post.UsernameBottega);
                    // The post's content holds the uploaded image address.
                    Assert.Contains("/immagini/", post.Contenuto);
                }
            }
        }

        [Fact]
        public void B49_ClienteGestitoDalSuoProfilo()
        {
            using (var t = new Telefono())
            {
                Servito(DateTime.Today.AddDays(-1), "mario_barbiere", "Taglio", 18);
                // a client the shop registered itself, as RegistraCliente makes them
                lock (Store.Lock)
                    Store.Db.Cliente("marco_cliente").CreatoDalSalone = true;
                Apri(t, "Statistiche");
                string s = t.Esegui("tap Visualizza Clienti", "tap Marco Rossi");
                Assert.Contains("PUNTI FEDELTÀ 💥:", s);
                // Blocking asks for confirmation and warns that the client can no longer book.
                Assert.Contains("Non potrà più prenotare presso il tuo salone.", t.Esegui("tap Blocca"));
                Assert.Contains("Il cliente è stato bloccato", t.Esegui("answer Si"));
                Assert.Contains("[Sblocca]", t.Esegui("answer Ok"));
                // A blocked client's username is added to UtentiBannati.
                Assert.Contains("marco_cliente", Db(db => Salone.UtentiBannati.ToList()));
                // Unblocking takes effect at once and empties the list.
                Assert.Contains("Il cliente è stato sbloccato", t.Esegui("tap Sblocca"));
                Assert.Empty(Db(db => Salone.UtentiBannati.ToList()));
                // Resetting the password sends the client an e-mail with new credentials.
                Assert.Contains("La password è stata reimpostata e inviata al cliente.", t.Esegui("answer Ok", "tap Reimposta Password", "answer Si"));
                Assert.Contains("[E-MAIL] a marco@esempio.example | Nuove credenziali", t.Server);
                Assert.Contains("Storico Marco Rossi — " + DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy") + " Taglio 18€", t.Esegui("answer Ok", "tap Visualizza storico"));
                // a missed appointment, the points, the client's own time for Barba
                t.Esegui("answer Ok", "tap Aggiungi giorno saltato", "date " + Data(DateTime.Today.AddDays(-3)));
                Assert.Contains("Le modifiche sono state salvate.", t.Esegui("tap 💾 Salva modifiche#1"));
                // Points that are not a whole number are refused.
                Assert.Contains("Inserire un valore intero per i punti!", t.Esegui("answer Ok", "tap buttonModificaPuntiFedelta", "answer venti"));
                // The points are set to 20. Barba is added with the client's own time, and one tap
                // on + gives the 25 minutes checked below.
                t.Esegui("answer Ok", "tap buttonModificaPuntiFedelta", "answer 20", "tap Altri servizi", "answer Barba", "tap +");
                Assert.Contains("Le tempistiche del cliente sono state salvate.", t.Esegui("tap 💾 Salva modifiche#2"));
                lock (Store.Lock)
                {
                    var marco = Store.Db.Cliente("marco_cliente");
                    Assert.Equal(new[] { DateTime.Today.AddDays(-3) }, marco.DateAppuntamentiSaltati);
                    Assert.Equal(20, marco.PuntiFedelta);
                    Assert.Equal(new Dictionary<string, int> { { "Barba", 25 } }, marco.ServizioTempiMinuti);
                }
                // Deleting the client removes the account, so Utente returns null.
                Assert.Contains("Il cliente è stato eliminato.", t.Esegui("answer Ok", "tap Elimina", "answer Si"));
                t.Esegui("answer Ok");
                Assert.Null(Db(db => db.Utente("marco_cliente")));
            }
        }
    }
}

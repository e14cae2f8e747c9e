/*
 * Checks the validation behind the shop's settings pages on a simulated phone. It covers services,
 * bundles, products, holidays, periodic appointments and the crowding thresholds. Apri, Db,
 * Salone, Data and DueGiorniAperti are imported statically from JobsBottegaImpostazioniTests. Each
 * test opens a settings section and feeds it bad values one at a time, each time expecting the
 * matching alert and dismissing it. It then saves a valid value and reads the stored result from
 * the server under Store.Lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BarberBooking.Domain.Models;
using BarberBooking.Server;
using Xunit;
using static BarberBooking.Tests.JobsBottegaImpostazioniTests;

namespace BarberBooking.Tests
{
    // The rules the shop's settings jobs rest on: the service and product pages' checks, the holidays'
    // date checks, the periodic appointment's checks and the settings' thresholds.
    [Collection("Telefono")]
    public class RegoleBottegaImpostazioniTests
    {
        [Fact]
        public void Servizio_NomePrezzoStaccoENomeGiaUsato_PrezzoVisualizzatoUgualeScartato()
        {
            using (var t = new Telefono())
            {
                Apri(t, "Servizi");
                // Each missing or malformed field gives its own alert, checked in order: name,
                // then price.
                Assert.Contains("campo NOME", t.Esegui("tap Aggiungi Servizio", "tap Salva"));
                Assert.Contains("campo PREZZO del servizio", t.Esegui("answer Ok", "type Entry_Name = Taglio", "tap Salva"));
                Assert.Contains("campo PREZZO del servizio", t.Esegui("answer Ok", "type Entry_Prezzo = dodici", "tap Salva"));
                // a new service may not take an existing name: nothing reaches the server
                Assert.Contains("Esiste già un servizio con questo nome!", t.Esegui("answer Ok", "type Entry_Prezzo = 12,5", "tap Salva"));
                // The rejected duplicate left the existing Taglio untouched at 18.
                Assert.Equal(18f, Db(db => Salone.ServiziTempi["Taglio"].Prezzo));
                // a bundle needs its gap in whole minutes
                Assert.Contains("campo MINUTI STACCO", t.Esegui("answer Ok", "type Entry_Name = Piega", "check Checkbox_Bundle = on", "type Entry_MinutiStacco = dieci", "tap Salva"));
                // Entry_PrezzoString is filled in here, yet the assertions below expect that text
                // not to be stored.
                Assert.Contains("Prodotto aggiunto con successo.", t.Esegui("answer Ok", "check Checkbox_Bundle = off", "type Entry_PrezzoString = 12,5", "tap Salva"));
                lock (Store.Lock)
                {
                    var piega = Salone.ServiziTempi["Piega"];
                    Assert.Equal(12.5f, piega.Prezzo);
                    // The typed display price is dropped and stored as an empty string.
                    Assert.Equal("", piega.PrezzoString);
                    Assert.False(piega.IsBundle);
                    Assert.Empty(piega.NomeServiziBundle);
                    // Each operator gets a default of 30 minutes for the new service.
                    Assert.Equal(new Dictionary<string, int> { { "mario_barbiere", 30 }, { "luigi_barbiere", 30 } }, piega.BarbieriTempoMinuti);
                }
            }
        }

        [Fact]
        public void Bundle_QuattroFasiSenzaContareLeAttese_AtteseArrotondateA5_NiBundleNiExtraTraLeFasi()
        {
            using (var t = new Telefono())
            {
                lock (Store.Lock)
                {
                    // Marking these two as a bundle and as an extra keeps them out of the phase
                    // picker, which then offers only Taglio and Barba.
                    Salone.ServiziTempi["Taglio e barba"].IsBundle = true;
                    Salone.ServiziTempi["Shampoo"].IsServizioExtra = true;
                }
                Apri(t, "Servizi");
                t.Esegui("tap Aggiungi Servizio", "type Entry_Name = Trattamento", "type Entry_Prezzo = 40", "check Checkbox_Bundle = on", "type Entry_MinutiStacco = 15");
                string s = t.Esegui("tap ➕ Aggiungi fase");
                Assert.Contains("!! action sheet: Servizi  [Taglio] [Barba] [ Aggiungi attesa  ]", s);
                // The wait of 12 is kept but rounded up to 15, while -5 and "mezz'ora" are not
                // added. Then come Taglio, Barba and Taglio, a wait of 10, and Barba.
                t.Esegui("answer Aggiungi attesa", "answer 12",
                    "tap ➕ Aggiungi fase", "answer Aggiungi attesa", "answer -5",
                    "tap ➕ Aggiungi fase", "answer Aggiungi attesa", "answer mezz'ora",
                    "tap ➕ Aggiungi fase", "answer Taglio", "tap ➕ Aggiungi fase", "answer Barba", "tap ➕ Aggiungi fase", "answer Taglio",
                    "tap ➕ Aggiungi fase", "answer Aggiungi attesa", "answer 10", "tap ➕ Aggiungi fase", "answer Barba");
                // The four service phases reach the maximum. The two waits do not count towards
                // it.
                Assert.Contains("Hai raggiunto il massimo numero di fasi del servizio!", t.Esegui("tap ➕ Aggiungi fase"));
                s = t.Esegui("answer Ok");
                // The list holds 6 rows: two waits and four phases.
                Assert.Contains("listview_ServiziBundle: 6 rows", s);
                Assert.Contains("Prodotto aggiunto con successo.", t.Esegui("tap Salva"));
                lock (Store.Lock)
                {
                    var bundle = Salone.ServiziTempi["Trattamento"];
                    // Waits are stored with the %%Attesa%% prefix followed by their minutes, in
                    // the order they were added.
                    Assert.Equal(new[] { "%%Attesa%%15", "Taglio", "Barba", "Taglio", "%%Attesa%%10", "Barba" }, bundle.NomeServiziBundle);
                    Assert.Equal((15, AlgoritmoBundle.MinimizzaTempo), (bundle.MaxMinutiStacco, bundle.AlgoritmoBundle));
                }
            }
        }

        [Fact]
        public void Prodotto_PrezzoNumericoGiacenzaNonNegativaSogliaPositiva()
        {
            using (var t = new Telefono())
            {
                Apri(t, "Prodotti");
                Assert.Contains("campo NOME del prodotto", t.Esegui("tap Aggiungi Prodotto", "tap Salva"));
                Assert.Contains("campo PREZZO del prodotto", t.Esegui("answer Ok", "type Entry_Name = Lacca", "type Entry_Prezzo = nove", "tap Salva"));
                t.Esegui("answer Ok", "type Entry_Prezzo = 9,90", "check Switch_Limitato = on");
                // With stock limited, the stock must be a whole number of zero or more, so -1, 2,5
                // and empty are each refused.
                foreach (string giacenza in new[] { "-1", "2,5", "" })
                {
                    Assert.Contains("campo GIACENZA", t.Esegui("type Entry_Giacenza = " + giacenza, "tap Salva"));
                    t.Esegui("answer Ok");
                }
                t.Esegui("type Entry_Giacenza = 0");
                // The threshold must be a positive whole number, so 0, -3 and a word are refused.
                foreach (string soglia in new[] { "0", "-3", "tre" })
                {
                    Assert.Contains("campo SOGLIA", t.Esegui("type Entry_Soglia = " + soglia, "tap Salva"));
                    t.Esegui("answer Ok");
                }
                Assert.Contains("Prodotto aggiunto con successo.", t.Esegui("type Entry_Soglia = 1", "tap Salva"));
                lock (Store.Lock)
                {
                    var lacca = Store.Db.Prodotti.Single(x => x.Nome == "Lacca");
                    // The stored price is 9.9, the stock 0 and the threshold 1, and the product is
                    // marked as not unlimited.
                    Assert.Equal((9.9f, false, 0, 1), (lacca.Prezzo, lacca.Illimitato, lacca.PezziRestanti, lacca.Soglia));
                }
            }
        }

        [Fact]
        public void Ferie_FineNonPrimaDellInizio_AlPiuTreMesi_GiorniNonRipetuti()
        {
            using (var t = new Telefono())
            {
                DateTime inizio = DateTime.Today.AddDays(1);
                Apri(t, "Ferie");
                // An end date one day before the start must be refused.
                t.Esegui("tap mario_barbiere > Gestisci", "date datePicker_Inizio = " + Data(inizio), "date datePicker_Fine = " + Data(inizio.AddDays(-1)));
                Assert.Contains("La data di fine delle ferie deve essere uguale o successiva alla data iniziale!", t.Esegui("tap Aggiungi"));
                // the same day: exactly that day
                Assert.Contains("listView: 1 row", t.Esegui("answer Ok", "date datePicker_Fine = " + Data(inizio), "tap Aggiungi"));
                Assert.Contains("Per aggiungere più di 3 mesi di ferie, aggiungile in due passaggi",
                    t.Esegui("date datePicker_Fine = " + Data(inizio.AddMonths(3).AddDays(1)), "tap Aggiungi"));
                // three months to the day are allowed, and the day already there is not added twice
                int giorni = (inizio.AddMonths(3) - inizio).Days + 1;
                Assert.Contains("listView: " + giorni + " rows", t.Esegui("answer Ok", "date datePicker_Fine = " + Data(inizio.AddMonths(3)), "tap Aggiungi"));
                t.Esegui("tap SaveItem", "answer Si", "answer luigi_barbiere", "answer Ok");
                lock (Store.Lock)
                {
                    var ferie = Salone.Ferie["mario_barbiere"];
                    Assert.Equal(giorni, ferie.Count);
                    // The saved holidays run from the start up to three months later.
                    Assert.Equal((inizio, inizio.AddMonths(3)), (ferie.Min(), ferie.Max()));
                }
            }
        }

        [Fact]
        public void Periodico_DurataPositivaOperatoreEFrequenzaScelti_ClienteRegistratoAlPostoDelNome()
        {
            using (var t = new Telefono())
            {
                // one of an operator no longer in the shop, every 10 days (not a choice of the page)
                lock (Store.Lock)
                    Store.Db.AppuntamentiPeriodici.Add(new AppuntamentoPeriodico
                    {
                        Id = Store.NuovoId(), Attivo = true, UsernameBottega = "salone_esempio", UsernameBarbiere = "ex_operatore", ClienteNomeCompleto = "Anna Bruni",
                        DataInizio = DueGiorniAperti().AddHours(9), MinutiDurata = 30, FrequenzaDiRipetizione = 10, Servizi = new List<Servizio>(), AppuntamentiSpostati = new List<DateTime>()
                    });
                Apri(t, "Periodiche");
                string s = t.Esegui("tap Anna Bruni > Modifica");
                Assert.Contains("Picker_Frequenza: «»", s);
                Assert.Contains("Picker_Barbiere: «»", s);
                Assert.Contains("campo OPERATORE", t.Esegui("tap SaveItem"));
                Assert.Contains("campo FREQUENZA", t.Esegui("answer Ok", "pick Picker_Barbiere = mario_barbiere", "tap SaveItem"));
                t.Esegui("answer Ok", "pick Picker_Frequenza = Ogni 28 giorni");
                // Zero, negative, non-numeric and empty durations are each refused.
                foreach (string durata in new[] { "0", "-5", "mezz'ora", "" })
                {
                    Assert.Contains("campo DURATA", t.Esegui("type Entry_Durata = " + durata, "tap SaveItem"));
                    t.Esegui("answer Ok");
                }
                Assert.Contains("Appuntamento modificato con successo.", t.Esegui("type Entry_Durata = 45", "tap SaveItem"));
                lock (Store.Lock)
                {
                    var anna = Store.Db.AppuntamentiPeriodici.Single();
                    Assert.Equal(("mario_barbiere", 28, 45), (anna.UsernameBarbiere, anna.FrequenzaDiRipetizione, anna.MinutiDurata));
                }
                // a registered client stands for the name (typed or not); "Annulla" brings the typed name back
                t.Esegui("answer Ok", "tap Anna Bruni > Modifica", "type Entry_Name =", "tap Inserisci un cliente registrato", "type Searchbar = marco");
                // Waits for the search results to list marco_cliente before tapping it.
                t.Phone.WaitFor("marco_cliente");
                Assert.Contains("Appuntamento modificato con successo.", t.Esegui("tap Marco Rossi", "tap SaveItem"));
                // The registered client supplies both the username and the full name.
                lock (Store.Lock)
                    Assert.Equal(("marco_cliente", "Marco Rossi"), (Store.Db.AppuntamentiPeriodici.Single().ClienteUsername, Store.Db.AppuntamentiPeriodici.Single().ClienteNomeCompleto));
                // Annulla drops the registered client, so an empty name is refused again.
                Assert.Contains("campo NOME del cliente", t.Esegui("answer Ok", "tap Marco Rossi > Modifica", "tap Annulla", "type Entry_Name =", "tap SaveItem"));
                t.Esegui("answer Ok", "type Entry_Name = Marco (senza app)", "tap SaveItem", "answer Ok");
                lock (Store.Lock)
                    Assert.Equal((null, "Marco (senza app)"), (Store.Db.AppuntamentiPeriodici.Single().ClienteUsername, Store.Db.AppuntamentiPeriodici.Single().ClienteNomeCompleto));
            }
        }

        [Fact]
        public void Impostazioni_SoglieDiAffollamento_CampiNumericiVuotiTornanoAlPredefinito()
        {
            using (var t = new Telefono())
            {
                // Starting from 30 makes the later return to the default of 60 visible.
                lock (Store.Lock)
                    Salone.Settings.GiorniFuturiPrenotabili = 30;
                Apri(t, "Altro");
                // A negative value, a word and an empty field are each refused for the middle
                // threshold.
                foreach (string medio in new[] { "-1", "dieci", "" })
                {
                    Assert.Contains("'mediamente affollato' deve essere un numero non negativo!", t.Esegui("type 'Mediamente affollato' = " + medio, "tap save_black_48dp"));
                    t.Esegui("answer Ok");
                }
                t.Esegui("type 'Mediamente affollato' = 4");
                // the 'affollato' threshold may not exceed the other one
                foreach (string affollato in new[] { "5", "-1", "tre" })
                {
                    Assert.Contains("Il numero di slot per giorno 'affollato' deve essere", t.Esegui("type 'Affollato' = " + affollato, "tap save_black_48dp"));
                    t.Esegui("answer Ok");
                }
                // The failed saves wrote nothing, so the server still holds 10 and 3.
                Assert.Equal((10, 3), Db(db => (Salone.Settings.NSlotMediamenteAffollato, Salone.Settings.NSlotAffollato)));
                // Setting affollato equal to the middle threshold is allowed. The calendar-days
                // field is left empty.
                Assert.Contains("Impostazioni settate con successo.", t.Esegui("type 'Affollato' = 4", "type Giorni visibili nel calendario =", "tap save_black_48dp"));
                lock (Store.Lock)
                    Assert.Equal((4, 4, 60), (Salone.Settings.NSlotMediamenteAffollato, Salone.Settings.NSlotAffollato, Salone.Settings.GiorniFuturiPrenotabili));
            }
        }
    }
}

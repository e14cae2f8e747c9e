/*
 * Checks the rules behind the barber's jobs by driving a simulated phone while changing and
 * reading the server's data directly. SulServer, Accedi, VaiAlGiorno, E and GiornoAperto are
 * imported statically from JobsBarbiereTests. Each test seeds the server first, logs in as
 * mario_barbiere, then issues UI commands and asserts on the text they return. Where the screen
 * alone cannot show the result, the test also checks the server's records.
 */
using System;
using System.Linq;
using BarberBooking.Domain.Models;
using Xunit;
using static BarberBooking.Tests.JobsBarbiereTests;

namespace BarberBooking.Tests
{
    // The rules the barber's jobs rest on: the shop chosen for "+", periodic occurrences
    // served and cancelled on their own day, job offers shown only to a barber with no shop.
    [Collection("Telefono")]
    public class RegoleBarbiereTests
    {
        [Fact]
        public void Piu_SceltaDelSaloneSeIlBarbiereLavoraPerPiuBotteghe()
        {
            using (var t = new Telefono())
            {
                // A second shop on mario's list gives "+" more than one shop to choose from, so it
                // must open a picker instead of going straight to services.
                SulServer(db => db.Barbiere("mario_barbiere").Botteghe.Add("salone_due"));
                Accedi(t, "mario_barbiere", "mario123");
                VaiAlGiorno(t, GiornoAperto());
                string s = E(t, "tap +");
                Assert.Contains("Scegli salone", s);
                Assert.Contains("salone_esempio", s);
                Assert.Contains("salone_due", s);
                // cancelled: still the day
                Assert.Contains("== Home ==", E(t, "answer Annulla"));
                // chosen: that shop's services
                s = E(t, "tap +", "answer salone_esempio");
                // Once salone_esempio is picked, that shop's service list opens, starting at zero
                // minutes.
                Assert.Contains("[Taglio e barba]", s);
                Assert.Contains("Minuti: 0", s);
            }
        }

        [Fact]
        public void Periodico_ServitoEDisdettoSoloNelSuoGiorno()
        {
            using (var t = new Telefono())
            {
                DateTime giorno = GiornoAperto();
                // A fresh id lets the check at the end pick out this periodic appointment with
                // Single.
                string id = BarberBooking.Server.Store.NuovoId();
                // Occurrences fall at 15:00 on giorno, giorno+7, giorno+14 and so on, because the
                // frequency is 7 days. Each lasts 45 minutes and carries two services.
                SulServer(db => db.AppuntamentiPeriodici.Add(new AppuntamentoPeriodico
                {
                    Id = id, Attivo = true, UsernameBottega = "salone_esempio", UsernameBarbiere = "mario_barbiere", ClienteUsername = "marco_cliente",
                    ClienteNomeCompleto = "Marco Rossi", DataInizio = giorno.AddHours(15), MinutiDurata = 45, FrequenzaDiRipetizione = 7,
                    Servizi = { new Servizio { Nome = "Taglio", Prezzo = 18 }, new Servizio { Nome = "Barba", Prezzo = 10 } }
                }));
                Accedi(t, "mario_barbiere", "mario123");
                // served straight: this day's occurrence, each booked service credited to the booking's barber
                VaiAlGiorno(t, giorno);
                Assert.DoesNotContain("!! alert", E(t, "tap Marco Rossi > Servito", "answer Si"));
                // Assert.Equal on sequences compares in order, so the statistics must hold exactly
                // one served row per booked service, Taglio then Barba. Both are credited to mario
                // at 15:00.
                SulServer(db => Assert.Equal(new[] { ("Taglio", "mario_barbiere", giorno.AddHours(15)), ("Barba", "mario_barbiere", giorno.AddHours(15)) },
                    db.Statistiche.Where(x => x.Servizio).Select(x => (x.NomeServizio, x.UsernameBarbiere, x.OraInizio))));
                // Moving a day forward and back reloads giorno, which then lists nothing because
                // its occurrence was served.
                Assert.Contains("listView: (empty)", E(t, "tap >", "tap <"));
                // cancelled on the day shown: the next week's occurrence only
                Assert.Contains("[Marco Rossi] · Servizi: Taglio & Barba", VaiAlGiorno(t, giorno.AddDays(7)));
                // Cancelling with the reason "Malattia" empties only the day shown.
                Assert.Contains("listView: (empty)", E(t, "tap Marco Rossi > Disdici", "answer Si", "answer Malattia"));
                // The occurrence two weeks on is still listed, so the cancellation did not stop
                // the series.
                Assert.Contains("[Marco Rossi]", VaiAlGiorno(t, giorno.AddDays(14)));
                // The served day and the cancelled day are both recorded as moved dates. They are
                // stored as the days themselves, not their 15:00 start times.
                SulServer(db => Assert.Equal(new[] { giorno, giorno.AddDays(7) }, db.AppuntamentiPeriodici.Single(x => x.Id == id).AppuntamentiSpostati));
            }
        }

        [Fact]
        public void Proposte_MostrateSoloAUnBarbiereSenzaBottega()
        {
            using (var t = new Telefono())
            {
                // a proposal left from before mario was hired
                SulServer(db => db.Barbiere("mario_barbiere").ProposteBotteghe.Add("salone_esempio"));
                Accedi(t, "mario_barbiere", "mario123");
                string s = E(t, "tab Profilo");
                Assert.Contains("[salone_esempio]", s);
                Assert.DoesNotContain("Proposte dalle botteghe", s);
                // Mario leaves the shop through its page; the answers confirm and dismiss the
                // dialogs that follow.
                E(t, "tap salone_esempio", "tap Licenziati", "answer Si", "tap Ok", "answer Ok");
                s = E(t, "back");
                // With no shop left, the same pending proposal now appears with an Accetta button.
                Assert.Contains("Proposte dalle botteghe", s);
                Assert.Contains("[Accetta]", s);
            }
        }
    }
}

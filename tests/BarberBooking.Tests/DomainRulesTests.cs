/*
 * Checks the rules of the domain models, building every value from one fixed Monday at midnight.
 * It covers how a shop chooses a day's hours from closures, atypical days and the typical week,
 * and inclusive time ranges. It also covers slot identity, joined service names, turning a
 * periodic appointment into a slot on a given day, and which promotions reach which client on
 * which day. The last group covers the equality rules of work days and services. Orari and
 * BottegaConSettimana return fresh objects on each call, so no fact shares state with another.
 */
using System;
using System.Collections.Generic;
using BarberBooking.Domain.Models;
using Xunit;

namespace BarberBooking.Tests
{
    // The rules of the domain models (002) that booking, promotions and periodic appointments rest on.
    public class DomainRulesTests
    {
        /// <summary>
        /// Base for every time in the file: hours are added to it for ranges and days for the
        /// following weekdays.
        /// </summary>
        static readonly DateTime Lunedi = new DateTime(2026, 12, 14); // a Monday

        /// <summary>
        /// Builds a one-barber hour table with a single range on Lunedi from hour da to hour a; for
        /// example, ("mario", 9, 18) gives 09:00 to 18:00.
        /// </summary>
        static Dictionary<string, List<DateFromTo>> Orari(string barbiere, int da, int a) =>
            new Dictionary<string, List<DateFromTo>> { [barbiere] = new List<DateFromTo> { new DateFromTo { From = Lunedi.AddHours(da), To = Lunedi.AddHours(a) } } };

        /// <summary>
        /// The typical week is keyed by English weekday name. Monday is open 9 to 18 for mario,
        /// Tuesday is marked closed though it has hours, and Wednesday has no entry.
        /// </summary>
        static Bottega BottegaConSettimana() => new Bottega
        {
            Chiusure = new HashSet<DateTime>(),
            GiorniAtipici = new List<AtypicalDay>(),
            SettimanaTipica = new Dictionary<string, TypicalDayOfWeek>
            {
                ["Monday"] = new TypicalDayOfWeek { Aperto = true, Orari = Orari("mario", 9, 18) },
                ["Tuesday"] = new TypicalDayOfWeek { Aperto = false, Orari = Orari("mario", 9, 18) },
            },
        };

        [Fact]
        public void GetOrari_SettimanaTipicaGiornoAtipicoEChiusura()
        {
            var bottega = BottegaConSettimana();
            // the typical week, whatever the time of day asked
            Assert.Equal(9, bottega.GetOrari(Lunedi.AddHours(15))["mario"][0].From.Hour);
            // a closed weekday and a missing weekday give no hours
            Assert.Null(bottega.GetOrari(Lunedi.AddDays(1)));
            Assert.Null(bottega.GetOrari(Lunedi.AddDays(2)));
            // an atypical day replaces the typical week, even on a closed weekday
            bottega.GiorniAtipici.Add(new AtypicalDay { Giorno = Lunedi.AddDays(1), Orari = Orari("luigi", 14, 16) });
            var atipico = bottega.GetOrari(Lunedi.AddDays(1));
            // Only the atypical day's barbers are returned, so mario's typical hours are not
            // merged in.
            Assert.Equal(new[] { "luigi" }, atipico.Keys);
            // a closure wins over the atypical day and the typical week
            bottega.Chiusure.Add(Lunedi.AddDays(1));
            bottega.Chiusure.Add(Lunedi);
            Assert.Null(bottega.GetOrari(Lunedi.AddDays(1)));
            // A closure stored at midnight also closes the day when asked at 10:00, so the closure
            // check ignores the time of day.
            Assert.Null(bottega.GetOrari(Lunedi.AddHours(10)));
        }

        [Fact]
        public void DateFromTo_Compresa_EstremiInclusi()
        {
            // The range runs from 9 to 12. Both ends count as inside, while 12:01 and 8:00 are
            // outside.
            var fascia = Orari("mario", 9, 12)["mario"][0];
            Assert.True(fascia.Compresa(Lunedi.AddHours(9)));
            Assert.True(fascia.Compresa(Lunedi.AddHours(12)));
            Assert.False(fascia.Compresa(Lunedi.AddHours(12).AddMinutes(1)));
            Assert.False(fascia.Compresa(Lunedi.AddHours(8)));
        }

        [Fact]
        public void SlotPrenotazione_UgualeSoloPerId()
        {
            string id = "0123456789abcdef01234567";
            var a = new SlotPrenotazione { Id = id, Barbiere = "mario" };
            var b = new SlotPrenotazione { Id = id, Barbiere = "luigi" };
            // Slots with the same Id are equal and hash alike whatever else differs, which is why
            // List.Contains finds b through a.
            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.NotEqual(a, new SlotPrenotazione { Id = "0123456789abcdef01234568" });
            // without an id a slot equals only itself
            var senzaId = new SlotPrenotazione();
            Assert.Equal(senzaId, senzaId);
            Assert.NotEqual(senzaId, new SlotPrenotazione());
            Assert.Contains(b, new List<SlotPrenotazione> { a });
        }

        [Fact]
        public void ServiziPrenotatiString_UnisceINomi()
        {
            var slot = new SlotPrenotazione();
            // ServiziPrenotatiString gives an empty string both for a null list and an empty one,
            // and joins names with " & ". The periodic appointment's version reads its Servizi
            // list the same way.
            Assert.Equal("", slot.ServiziPrenotatiString);
            slot.ServiziPrenotati = new List<Servizio>();
            Assert.Equal("", slot.ServiziPrenotatiString);
            slot.ServiziPrenotati = new List<Servizio> { new Servizio { Nome = "Taglio" }, new Servizio { Nome = "Barba" } };
            Assert.Equal("Taglio & Barba", slot.ServiziPrenotatiString);
            var periodico = new AppuntamentoPeriodico { Servizi = new List<Servizio> { new Servizio { Nome = "Taglio" } } };
            Assert.Equal("Taglio", periodico.ServiziPrenotatiString);
        }

        [Fact]
        public void AppuntamentoPeriodico_ToSlotPrenotazione()
        {
            var periodico = new AppuntamentoPeriodico
            {
                Id = "0123456789abcdef01234567",
                UsernameBottega = "jalnera",
                UsernameBarbiere = "mario",
                DataInizio = new DateTime(2026, 1, 5, 9, 30, 45),
                MinutiDurata = 45,
            };
            var slot = periodico.ToSlotPrenotazione(new DateTime(2026, 3, 2, 17, 0, 0));
            // Only the date comes from the argument, and its 17:00 is ignored. The start takes
            // 09:30 from DataInizio with its 45 seconds dropped, and OraFine adds MinutiDurata:
            // 09:30 + 45 min = 10:15.
            Assert.Equal(new DateTime(2026, 3, 2, 9, 30, 0), slot.OraInizio);
            Assert.Equal(new DateTime(2026, 3, 2, 10, 15, 0), slot.OraFine);
            Assert.True(slot.Periodico);
            Assert.Equal(periodico.Id, slot.Id);
            // without a client the shop stands as the client
            Assert.Equal("jalnera", slot.ClienteUsername);
            periodico.ClienteUsername = "anna";
            Assert.Equal("anna", periodico.ToSlotPrenotazione(Lunedi).ClienteUsername);
        }

        [Fact]
        public void Promozione_GiorniEClientiDestinatari()
        {
            var perTutti = new Promozione { TipoTarget = Promozione.ClientiTarget.Tutti };
            perTutti.Giorni.Add(Lunedi);
            var perAlcuni = new Promozione { TipoTarget = Promozione.ClientiTarget.Alcuni };
            perAlcuni.Giorni.Add(Lunedi.AddDays(1));
            perAlcuni.UsernameClientiTarget.Add("anna");
            var promozioni = new List<Promozione> { perTutti, perAlcuni };

            // perTutti reaches any client on its day and is handed back through the out parameter.
            // On the following day bruno is not among perAlcuni's targets, so the result is false
            // with null, while anna matches.
            Assert.True(Promozione.isTherePromozione(promozioni, false, Lunedi, "bruno", out var trovata));
            Assert.Same(perTutti, trovata);
            Assert.False(Promozione.isTherePromozione(promozioni, false, Lunedi.AddDays(1), "bruno", out trovata));
            Assert.Null(trovata);
            Assert.True(Promozione.isTherePromozione(promozioni, false, Lunedi.AddDays(1), "anna", out trovata));
            // With the boolean set to true, bruno also matches perAlcuni, so the target list is
            // not checked in that case.
            Assert.True(Promozione.isTherePromozione(promozioni, true, Lunedi.AddDays(1), "bruno", out _));
            // the time of day counts: the days are stored at midnight
            Assert.False(Promozione.isTherePromozione(promozioni, true, Lunedi.AddHours(9), "anna", out _));

            // bruno gets only perTutti's day and anna gets both days. With the boolean true, bruno
            // gets both days as well.
            Assert.Single(Promozione.GetGiorniPromozione(promozioni, false, "bruno"));
            Assert.Equal(2, Promozione.GetGiorniPromozione(promozioni, false, "anna").Count);
            Assert.Equal(2, Promozione.GetGiorniPromozione(promozioni, true, "bruno").Count);

            // GiorniString is empty with no days and writes each day as two-digit day/month.
            Assert.Equal("", new Promozione().GiorniString);
            Assert.Equal("14/12", perTutti.GiorniString);
        }

        [Fact]
        public void Uguaglianze_GiornoLavoroPerDataServizioPerNome()
        {
            // GiornoLavoro compares only the date part of DataGiorno, so 10:00 equals midnight of
            // the same day. Servizio compares by Nome alone and case-sensitively, ignoring Prezzo.
            Assert.Equal(new GiornoLavoro { DataGiorno = Lunedi.AddHours(10) }, new GiornoLavoro { DataGiorno = Lunedi });
            Assert.NotEqual(new GiornoLavoro { DataGiorno = Lunedi.AddDays(1) }, new GiornoLavoro { DataGiorno = Lunedi });
            Assert.Contains(new Servizio { Nome = "Taglio", Prezzo = 20 }, new List<Servizio> { new Servizio { Nome = "Taglio", Prezzo = 15 } });
            Assert.DoesNotContain(new Servizio { Nome = "taglio" }, new List<Servizio> { new Servizio { Nome = "Taglio" } });
            // getRealPrezzoString gives Prezzo followed by € when PrezzoString is unset, and
            // PrezzoString itself when it is set.
            Assert.Equal("12€", new ServizioTempi { Prezzo = 12 }.getRealPrezzoString());
            Assert.Equal("da 10€", new ServizioTempi { Prezzo = 12, PrezzoString = "da 10€" }.getRealPrezzoString());
        }
    }
}
